/*
 * Holds the app's shared colour palette as public static Color fields, each built from a hex
 * string when the class is first used; the constructor does nothing, so callers read the fields
 * through the type name.
 */
using Xamarin.Forms;

namespace JalbeNex.Styles
{
    public class Colors
    {
        /// <summary>
        /// Empty constructor; an instance adds nothing, since every member is static.
        /// </summary>
        public Colors()
        {
        }

        /// <summary>
        /// These fields are static but not readonly, so assigning one changes the colour for every
        /// later reader in the app.
        /// </summary>
        public static Color HeaderBlue = Color.FromHex("283238");
        public static Color AppBackgroundColor = Color.FromHex("d0d8db");
        public static Color MainButtonBlue = Color.FromHex("61bcfc");
        public static Color MenuBackgroundGrayBlue = Color.FromHex("2d7ccf");
        public static Color MenuIconsTextGrayBlue = Color.FromHex("a6a8b1");
        public static Color WhiteButton = Color.FromHex("ffffff");
        public static Color WhiteButtonText = Color.FromHex("8c8c8c");
        public static Color LabelGrey = Color.FromHex("6b6b6b");
        public static Color LightGrayDivider = Color.FromHex("d3d3d3");
        public static Color SearchBarColor = Color.FromHex("c1c7cb");

        // Calendar colors
        public static Color BlueButton = Color.FromHex("2e85fb");
        public static Color OrangeButton = Color.FromHex("ea5635");
        public static Color DarkGreenButton = Color.FromHex("78993b");
        public static Color BluePurpleButton = Color.FromHex("5a73be");
        public static Color GreenButton = Color.FromHex("62be52");
        public static Color PinkButton = Color.FromHex("9e335c");
        public static Color YelloButton = Color.FromHex("f29b33");
        public static Color PurpleButton = Color.FromHex("5d3798");
        public static Color CalendarBox = Color.FromHex("#2E3344");
    }
}
