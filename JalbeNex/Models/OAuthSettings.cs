namespace JalbeNex.Models
{
    /// <summary>
    /// What an OAuth sign-in page needs to start the provider's flow.
    /// </summary>
    public class OAuthSettings
    {
        public string ClientId { get; set; }
        public string Scope { get; set; }
        public string AuthorizeUrl { get; set; }
        public string RedirectUrl { get; set; }
    }
}
