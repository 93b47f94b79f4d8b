using JalbeNex.Helpers;

namespace JalbeNex.Pages
{
    /// <summary>
    /// The portal offers no password reset service to the app, so this shows the portal's web
    /// site, where a user resets the password.
    /// </summary>
    public class ResetPasswordPage : DestinationsPage
    {
        public ResetPasswordPage() : base(ServiceUris.PortalURL, "Reset password")
        {
        }
    }
}
