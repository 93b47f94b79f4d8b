/*
 * Builds relative JSON web service paths for the portal by filling the numbered placeholders of
 * fixed path templates with String.Format. Each public method pairs with a private template
 * property and inserts its arguments in order, so the arguments must cover every placeholder in
 * that template or String.Format throws FormatException. Values are inserted as given, with no
 * escaping, so a value containing a slash adds path segments. Several templates hard-code group
 * and company ids, and MainJsonApiUri gives an absolute prefix built from Constants.PortalBaseURI.
 */
using JalbeNex.Helpers;
using System;

namespace JalbeNex.Helpers
{
    public static class ServiceUris
    {
        /// <summary>
        /// If Constants.PortalBaseURI is null, string concatenation treats it as empty and the
        /// result is just "/api/jsonws/".
        /// </summary>
        public static string MainJsonApiUri
        {
            get { return Constants.PortalBaseURI  + "/api/jsonws/"; }
        }

        /// <summary>
        /// Returns the user's religious attractions
        /// </summary>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static string ArticleUri(string UserID)
        {
            return String.Format(ArticleParamUri, UserID);
        }

        private static string ArticleParamUri
        {
            get { return "mobile-services-portlet.mobiles/get-user-religious-attractions/user-id/{0}"; }
        }

        /// <summary>
        /// Returns User By Email
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string UserUri(string[] parameters)
        {
            // The string array is passed as String.Format's params object array, so element 0
            // fills company-id and element 1 fills email-address; for example { "5", "x" } gives
            // user/get-user-by-email-address/company-id/5/email-address/x.
            return String.Format(UserParamUri, parameters);
        }

        /// <summary>
        /// Returns User Portrait
        /// </summary>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static string UserPortraitUri(string UserID)
        {
            return String.Format(UserPortraitParamUri, UserID);
        }

        private static string UserParamUri
        {
            get { return "user/get-user-by-email-address/company-id/{0}/email-address/{1}"; }
        }

        private static string UserPortraitParamUri
        {
            get { return "mobile-services-portlet.mobiles/get-user-portrait/user-id/{0}"; }
        }

        #region FileEntry
        /// <summary>
        /// End point for images uploads
        /// </summary>
        private static string AddFileEntryUri { get { return "dlapp/add-file-entry/"; } }
        #endregion

        #region NEW API
        private static string CheckNewContentUri
        {
            get { return "mobile-services-portlet.mobiles/check-new-content/group-id/10181/str-name/{0}/timestamp/{1}"; }
        }

        public static string CheckNewContentServiceUri(string ContentArgument, string Timestamp)
        {
            // ContentArgument fills str-name and Timestamp fills timestamp, both inserted exactly
            // as passed.
            return String.Format(CheckNewContentUri, ContentArgument, Timestamp);
        }

        private static string CalendarEventsUri
        {
            get { return "mobile-services-portlet.mobiles/get-new-content/page_num/0/str-name/Event/group-id/10181/timestamp/{0}"; }
        }

        public static string CalendarEventsServiceUri(string Timestamp)
        {
            // The content name is fixed to Event and the page number to 0 in this template, so the
            // timestamp is the only value that varies.
            return String.Format(CalendarEventsUri, Timestamp);
        }

        private static string UserCalendarEventsUri
        {
            get { return "mobile-services-portlet.mobiles/get-user-calendar-events/company-id/10154/group-id/10181/user-id/{0}"; }
        }

        public static string UserCalendarEventsServiceUri(string UserID)
        {
            return String.Format(UserCalendarEventsUri, UserID);
        }

        /// <summary>
        /// Tours
        /// </summary>
        private static string UserItinerariesUri
        {
            get { return "mobile-services-portlet.mobiles/get-user-itineraries/group-id/10181/user-id/{0}/lang_id/{1}"; }
        }

        public static string UserItinerariesServiceUri(string[] Parameters)
        {
            // Parameters[0] becomes user-id and Parameters[1] becomes lang_id; an array with fewer
            // than two elements makes String.Format throw FormatException.
            return String.Format(UserItinerariesUri, Parameters);
        }


        /// <summary>
        /// End point for images uploads
        /// </summary>
        private static string AddFileEntryUriUser { get { return "mobile-services-portlet.mobiles/upload-image/"; } }

        #endregion 
        /// <summary>
        /// Add itinerary Note
        /// </summary>
        public static string AddNoteuri { get { return "/mobile-services-portlet.mobiles/add-itinerary-note/itinerary-id/{0}/day/{1}/point-id/{2}/note/{3}"; } }
        /// <summary>
        /// Unlike MainJsonApiUri, a null base becomes an empty string here through the
        /// null-coalescing operator.
        /// </summary>
        public static string PortalURL { get { return  Constants.PortalBaseURI ?? ""; } }

        public static string AddItineraryNoteuri(string[] Params)
        {
            // Params fill itinerary-id, day, point-id and note in that order, and the note text
            // goes into the path unescaped.
            return String.Format(AddNoteuri, Params);
        }

        #region USER 
        /// <summary>
        /// The birthday of 1/1/1900 and send-email false are fixed in the path, so only the five
        /// numbered slots change between calls.
        /// </summary>
        private static string CreateFBUserAccountUri { get { return "user/add-user/company-id/10154/auto-password/false/password1/PASSWORD_PLACEHOLDER/password2/PASSWORD_PLACEHOLDER/auto-screen-name/true/-screen-name/email-address/{0}/facebook-id/{1}/-open-id/-locale/first-name/{2}/-middle-name/last-name/{3}/prefix-id/0/suffix-id/0/male/{4}/birthday-month/1/birthday-day/1/birthday-year/1900/-job-title/-group-ids/-organization-ids/-role-ids/-user-group-ids/send-email/false"; } }

        private static string CreateGoogleUserAccountUri_WP { get { return "user/add-user/company-id/10154/auto-password/false/password1/PASSWORD_PLACEHOLDER/password2/PASSWORD_PLACEHOLDER/auto-screen-name/true/-screen-name/email-address/{0}/facebook-id/0/-open-id/-locale/first-name/{1}/-middle-name/last-name/{2}/prefix-id/0/suffix-id/0/male/false/birthday-month/1/birthday-day/1/birthday-year/1900/-job-title/-group-ids/-organization-ids/-role-ids/-user-group-ids/send-email/false"; } }

        private static string CreateUserAccountUri { get { return "user/add-user/company-id/10154/auto-password/false/password1/PASSWORD_PLACEHOLDER/password2/PASSWORD_PLACEHOLDER/auto-screen-name/true/-screen-name/email-address/{0}/facebook-id/{1}/-open-id/-locale/first-name/{2}/-middle-name/last-name/{3}/prefix-id/0/suffix-id/0/male/{4}/birthday-month/1/birthday-day/1/birthday-year/1900/-job-title/-group-ids/-organization-ids/-role-ids/-user-group-ids/send-email/false"; } }

        /// <summary>
        /// Picks a template by account type and formats parameters into it. Facebook, Normal and
        /// Google each take five values: email, facebook id, first name, last name and the male
        /// flag. Google_WP takes three: email, first name and last name, with facebook-id fixed at
        /// 0 and male at false.
        /// </summary>
        public static string CreateUserAccountServiceUri(string[] parameters, Enums.CreateAccountType AccountType)
        {
            if (AccountType == Enums.CreateAccountType.Facebook)
            {
                return string.Format(CreateFBUserAccountUri, parameters);
            }
            else if (AccountType == Enums.CreateAccountType.Normal)
            {
                return string.Format(CreateUserAccountUri, parameters);
            }
            else if (AccountType == Enums.CreateAccountType.Google)
            {
                // Google accounts are formatted with the Facebook template, so they take the same
                // five values and the second one fills facebook-id.
                return string.Format(CreateFBUserAccountUri, parameters);
            }
            else if (AccountType == Enums.CreateAccountType.Google_WP)
            {
                return string.Format(CreateGoogleUserAccountUri_WP, parameters);
            }

            // Any other account type returns an empty string, so the caller gets no usable path.
            return "";
        }

        /// <summary>
        /// Has no placeholders, so it is returned as written, with the repository id fixed in the
        /// path.
        /// </summary>
        public static string ImagePostUri
        {
            get { return "mobile-services-portlet.mobiles/upload-image/repository-id/10181/folder-id/0/-mime-type/change-log/v1/"; }
        }
        #endregion
    }
}
