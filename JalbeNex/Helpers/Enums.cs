namespace JalbeNex.Helpers
{
    public static class Enums
    {
        /// <summary>
        /// How a portal account is created and signed in.
        /// </summary>
        public enum CreateAccountType
        {
            Normal,
            Facebook,
            Google,
            Google_WP
        }

        /// <summary>
        /// Distance filter of the map; None shows every pin.
        /// </summary>
        public enum MapKMIndex
        {
            None
        }
    }
}
