using System;
using System.Text;

namespace JalbeNex.Helpers
{
    /// <summary>
    /// Fixed values of the app's portal and of the sign-in providers.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The portal's address, for example "http://127.0.0.1:5080", read at start from the
        /// PORTAL_BASE_URI environment variable; null when it is not set.
        /// </summary>
        public static readonly string PortalBaseURI = Environment.GetEnvironmentVariable("PORTAL_BASE_URI");

        public const string CompanyID = "10154";

        /// <summary>
        /// The portal's service account, used for the calls made on behalf of no signed-in user.
        /// </summary>
        public const string AdminEmail = "mobile@portal.local";
        public const string AdminPass = "mobile";

        /// <summary>
        /// Basic credentials of the service account.
        /// </summary>
        public static readonly string AuthToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(AdminEmail + ":" + AdminPass));

        /// <summary>
        /// The app's registrations with Facebook and Google sign-in.
        /// </summary>
        public const string FacebookAppID = "religiousgreece";
        public const string ClientId = "religiousgreece";

        /// <summary>
        /// The portal's article type ids, as Articles.TypeId holds them.
        /// </summary>
        public enum ReligiousTypes
        {
            Monastery = 11201,
            Church = 11212,
            Mosque = 11288
        }
    }
}
