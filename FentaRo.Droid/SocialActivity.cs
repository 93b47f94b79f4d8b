/*
 * Signs a user in through Google or Facebook with Xamarin.Auth and then links that identity to a
 * portal account. OnCreate reads the requested provider and starts the matching OAuth flow. When
 * the flow completes, the provider's profile endpoint is queried for the user's details. Those
 * details are passed to a save method. The save method looks up the portal user by email, creates
 * the user if the lookup reports none, and stores the resulting session values in the local SQLite
 * settings. It then returns the Forms navigation stack to its root and closes this activity, and
 * any failure on that path shows a toast and closes it as well.
 */
using System;
using Android.App;
using JalbeNex.Helpers;
using Xamarin.Auth;
using Android.OS;
using JalbeNex;
using Xamarin.Forms;
using JalbeNex.Interfaces;
using System.Threading.Tasks;
using JalbeNex.Models;
using Android.Graphics.Drawables;
using Android.Graphics;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Json;
using System.Collections.Generic;
using Color = Android.Graphics.Color;

namespace FentaRo.Droid
{
    /// <summary>
    /// Class that is responsible for Google and Facebook authentication.
    /// This will also create the portal account
    /// when the portal credentials do not exist during login.
    /// </summary>
    [Activity(Label = "SocialActivity")]
    public class SocialActivity : Activity
    {
        /// <summary>
        /// Declared but never assigned here; the Google profile is deserialized into a local
        /// variable instead.
        /// </summary>
        protected GoogleUserInfo GoogleInfo;
        /// <summary>
        /// Shared by both Google download methods, which store either the response body or the
        /// literal "Exception" when the download throws.
        /// </summary>
        private string strResult;
        /// <summary>
        /// Captured from the synchronization context that is current when the static fields are
        /// initialized; the Facebook continuation runs on it so it can build and show an
        /// AlertDialog.
        /// </summary>
        private static readonly TaskScheduler UIScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        /// <summary>
        /// On create, we check to see if it is Google or Facebook then proceed
        /// </summary>
        /// <param name="bundle">Bundle.</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ActionBar.Title = JalbeNex.Resources.AppResources.SocialLogin;
            ActionBar.SetHomeButtonEnabled(true);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            ActionBar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#2d7ccf")));

            // Any value other than "Google" or "Facebook", including a missing extra (null),
            // starts no login, and the activity stays open showing only its action bar.
            var account = Intent.GetStringExtra("AccountType");
            if (account == "Google")
            {
                LoginToGoogle();
                return;
            }

            if (account == "Facebook")
                LoginToFacebook(true);
        }

        /// <summary>
        /// We call this part if we will be handling the Facebook authentication
        /// </summary>
        /// <param name="allowCancel">If set to <c>true</c> we are allowing users to cancel.</param>
        void LoginToFacebook(bool allowCancel)
        {
            // The redirect URL is built from the portal base address, so the completion event
            // fires when the provider redirects to that address.
            var auth = new OAuth2Authenticator(
                clientId: Constants.FacebookAppID,
                scope: "email",
                authorizeUrl: new Uri("https://m.facebook.com/dialog/oauth/"),
                redirectUrl: new Uri(Constants.PortalBaseURI + "/c/login/facebook_connect_oauth"));

            auth.AllowCancel = allowCancel;

            // Raised after the login UI started below finishes; a cancelled or failed login closes
            // this activity straight away.
            auth.Completed += (s, ee) =>
            {
                if (!ee.IsAuthenticated)
                {
                    this.Finish();
                    return;
                }

                var parameters = new Dictionary<string, string>();
                // Graph API fields are requested explicitly; "gender" and "email" are not in this
                // list, although both are read from the response below.
                parameters.Add("fields", "id,first_name,last_name ");
                var request = new OAuth2Request("GET", new Uri("https://graph.facebook.com/me"), parameters, ee.Account);
                // The continuation runs on UIScheduler whether the request succeeded, faulted or
                // was cancelled, so each outcome is handled inside it.
                request.GetResponseAsync().ContinueWith(t =>
                {
                    var builder = new Android.App.AlertDialog.Builder(this);
                    if (t.IsFaulted)
                    {
                        builder.SetTitle("Error");
                        // Flatten collapses nested AggregateExceptions so that InnerException is
                        // the first underlying error rather than another wrapper.
                        builder.SetMessage(t.Exception.Flatten().InnerException.ToString());
                    }
                    else if (t.IsCanceled)
                        builder.SetTitle("Task Canceled");
                    else
                    {
                        var obj = JsonValue.Parse(t.Result.GetResponseText());

                        builder.SetTitle("Logged in");
                        builder.SetMessage("Name: " + obj["id"]);
                        var gender = string.Empty;

                        // Reduces gender to bool.ToString text: "male" gives "True", and any other
                        // value gives "False".
                        if ((string)obj["gender"] == "male")
                            gender = true.ToString();
                        else
                            gender = false.ToString();

                        // SaveToDatabase is async void, so this call returns at its first await
                        // and Finish runs before the portal lookup completes.
                        SaveToDatabase((string)obj["first_name"], (string)obj["last_name"], (string)obj["email"], (string)obj["id"], gender);
                        this.Finish();
                    }

                    // The dialog is built and shown after the branch in every case, including the
                    // success case that has already called Finish.
                    builder.SetPositiveButton("Ok", (o, e) => { return; });
                    builder.Create().Show();

                }, UIScheduler);
            };

            // GetUI returns an Intent for the provider's login page; the Completed handler
            // registered above fires after that activity returns.
            var intent = auth.GetUI(this);
            StartActivity(intent);
        }

        /// <summary>
        /// We call this part if we will be using Google Auth
        /// </summary>
        void LoginToGoogle()
        {
            try
            {
                OAuth2Authenticator auth;
                auth = new OAuth2Authenticator(
                          clientId: Constants.ClientId,
                          scope: "https://www.googleapis.com/auth/userinfo.email",
                          authorizeUrl: new Uri("https://accounts.google.com/o/oauth2/auth"),
                          redirectUrl: new Uri(Constants.PortalBaseURI + "/c/portal/google_login?cmd=token"));

                string access_token;
                auth.Completed += (sender, e) => {
                    // Unlike the Facebook flow, an unauthenticated result just returns and leaves
                    // this activity open.
                    if (!e.IsAuthenticated)
                        return;

                    System.Console.WriteLine(e.IsAuthenticated);
                    // If the account has no "access_token" property, TryGetValue leaves
                    // access_token null and getInfo builds the URL with an empty token value.
                    e.Account.Properties.TryGetValue("access_token", out access_token);
                    getInfo(access_token);
                };

                var intent = auth.GetUI(this);
                StartActivity(intent);
            }
            catch (Exception)
            {
                this.Finish();
            }
        }

        /// <summary>
        /// Get the info from Google authentication
        /// </summary>
        /// <returns>The info.</returns>
        /// <param name="access_token">Access token.</param>
        async void getInfo(string access_token)
        {
            // The token travels as a query-string parameter of the Google userinfo v1 endpoint.
            string strPath = "https://www.googleapis.com/oauth2/v1/userinfo?access_token=" + access_token;
            try
            {
                using (WebClient client = new WebClient())
                {
                    strResult = await client.DownloadStringTaskAsync(new Uri(strPath));
                    System.Console.WriteLine("downloaded");
                }
            }
            catch (Exception)
            {
                strResult = "Exception";
            }
            // Compares against the sentinel set in the catch block, so a thrown download leads to
            // the else branch rather than to deserialization.
            if (strResult != "Exception")
            {
                var gUserInfo = JsonConvert.DeserializeObject<GoogleUserInfo>(strResult);
                // Passes Google's given_name, family_name, email, id and gender fields in the
                // parameter order SaveToDatabaseGoogle expects.
                SaveToDatabaseGoogle(gUserInfo.given_name, gUserInfo.family_name, gUserInfo.email, gUserInfo.id, gUserInfo.gender);
            }
            else
            {
                // A failed download ends the flow with the shared social-login error message and
                // closes the activity.
                Android.Widget.Toast.MakeText(this, JalbeNex.Resources.AppResources.SocialMediaLoginError, Android.Widget.ToastLength.Long).Show();
                this.Finish();
            }
        }

        /// <summary>
        /// this will get the result from the Google API.
        /// </summary>
        /// <returns></returns>
        private async Task<string> GetDataFromGoogle(string accessTokenValue)
        {
            string strPath = "https://www.googleapis.com/oauth2/v1/userinfo?access_token=" + accessTokenValue;
            try
            {
                using (WebClient client = new WebClient())
                {
                    strResult = await client.DownloadStringTaskAsync(new Uri(strPath));
                    System.Console.WriteLine("downloaded");
                }
            }
            catch (Exception)
            {
                strResult = "Exception";
            }


            return strResult;
        }

        /// <summary>
        /// this will check if the users exist in the portal
        /// if not, it will create the account.
        /// if exist it will save the credentials in the phone
        /// </summary>
        /// <returns>The to database google.</returns>
        /// <param name="FirstName">First name.</param>
        /// <param name="LastName">Last name.</param>
        /// <param name="Email">Email.</param>
        /// <param name="Google">Google.</param>
        /// <param name="Gender">Gender.</param>
        private async void SaveToDatabaseGoogle(string FirstName, string LastName, string Email, string Google, string Gender)
        {
            try
            {
                var authToken = Constants.AuthToken;
                // The lookup is keyed by company ID and email, so the same email always resolves
                // to the same portal user.
                var parameters = new[] { Constants.CompanyID, Email };
                string logins = "";
                JToken token;

                logins = await DependencyService.Get<IRestWebService>().GetJsonString(authToken, ServiceUris.UserUri(parameters));
                token = JObject.Parse(logins);

                // The portal reports an unknown user through an "exception" text field rather than
                // a failed request; only that specific message triggers account creation.
                if (((string)token.SelectToken("exception") != null) && ((string)token.SelectToken("exception")).Contains("No User exists"))
                {
                    // "0" fills the slot that the Facebook path uses for the Facebook ID. The
                    // email is URL-encoded because it goes into a service URI.
                    var userUrlParams = new[] { WebUtility.UrlEncode(Email), "0", FirstName, LastName, Gender };
                    logins = await DependencyService.Get<IRestWebService>().GetJsonString(authToken, ServiceUris.CreateUserAccountServiceUri(userUrlParams, JalbeNex.Helpers.Enums.CreateAccountType.Google));
                    // The creation response replaces the lookup response, so the check and the
                    // userId read below use whichever call ran last.
                    token = JObject.Parse(logins);

                }

                // Only an absent or empty "exception" leads to saving. For example, lookup returns
                // an exception of "No User exists…", creation then returns userId "123" with no
                // exception, and CurrentUserID is saved as "123". Any other exception text saves
                // nothing, shows no toast and leaves the activity open.
                if (((string)token.SelectToken("exception") == null) || ((string)token.SelectToken("exception") == ""))
                {
                    var appSettings = new List<ApplicationSettings>();
                    // The stored credential is the app-wide AuthToken constant, not the Google
                    // token; the password is stored empty.
                    appSettings.Add(new ApplicationSettings { ID = "Credentials", Description = authToken });
                    appSettings.Add(new ApplicationSettings { ID = "UserName", Description = FirstName + " " + LastName });
                    appSettings.Add(new ApplicationSettings { ID = "Password", Description = "" });
                    appSettings.Add(new ApplicationSettings { ID = "UserEmail", Description = Email });
                    appSettings.Add(new ApplicationSettings { ID = "CurrentUserID", Description = (string)token.SelectToken("userId") });
                    appSettings.Add(new ApplicationSettings { ID = "PortraitID", Description = "" });
                    appSettings.Add(new ApplicationSettings { ID = "PortraitImage", Description = "" });
                    appSettings.Add(new ApplicationSettings { ID = "IsGoogleLogin", Description = "true" });
                    // If the settings update reports false, navigation is not reset and the
                    // activity stays open.
                    var updateResult = App.SQLiteDatabase.UpdateApplicationSettings(appSettings);

                    if (updateResult)
                    {
                        var homeApp = Xamarin.Forms.Application.Current as App;
                        // Navigation is popped to the Forms root before Finish, so the user lands
                        // on the root page once this activity closes.
                        await homeApp.MainPage.Navigation.PopToRootAsync();
                        this.Finish();
                    }
                }
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(this, JalbeNex.Resources.AppResources.SocialMediaLoginError, Android.Widget.ToastLength.Long).Show();
                this.Finish();
            }
        }

        /// <summary>
        /// this will save the portal user based on what we have gotten on the Facebook login
        /// </summary>
        /// <returns>The to database.</returns>
        /// <param name="FirstName">First name.</param>
        /// <param name="LastName">Last name.</param>
        /// <param name="Email">Email.</param>
        /// <param name="FacebookID">Facebook ID.</param>
        /// <param name="Gender">Gender.</param>
        private async void SaveToDatabase(string FirstName, string LastName, string Email, string FacebookID, string Gender)
        {
            try
            {
                var authToken = Constants.AuthToken;
                var parameters = new[] { Constants.CompanyID, Email };
                string logins = "";
                JToken token;

                logins = await DependencyService.Get<IRestWebService>().GetJsonString(authToken, ServiceUris.UserUri(parameters));
                token = JObject.Parse(logins);

                if (((string)token.SelectToken("exception") != null) && ((string)token.SelectToken("exception")).Contains("No User exists"))
                {
                    // The Facebook ID takes the slot that the Google path fills with "0".
                    var userUrlParams = new[] { WebUtility.UrlEncode(Email), FacebookID, FirstName, LastName, Gender };
                    logins = await DependencyService.Get<IRestWebService>().GetJsonString(authToken, ServiceUris.CreateUserAccountServiceUri(userUrlParams, JalbeNex.Helpers.Enums.CreateAccountType.Facebook));
                    token = JObject.Parse(logins);
                }

                // The rule is the same as in the Google path: only a missing or empty "exception"
                // field leads to saving the settings below.
                if (((string)token.SelectToken("exception") == null) || ((string)token.SelectToken("exception") == ""))
                {
                    var appSettings = new List<ApplicationSettings>();
                    appSettings.Add(new ApplicationSettings { ID = "Credentials", Description = authToken });
                    appSettings.Add(new ApplicationSettings { ID = "UserName", Description = FirstName + " " + LastName });
                    appSettings.Add(new ApplicationSettings { ID = "Password", Description = "" });
                    appSettings.Add(new ApplicationSettings { ID = "UserEmail", Description = Email });
                    appSettings.Add(new ApplicationSettings { ID = "CurrentUserID", Description = (string)token.SelectToken("userId") });
                    appSettings.Add(new ApplicationSettings { ID = "PortraitID", Description = "" });
                    appSettings.Add(new ApplicationSettings { ID = "PortraitImage", Description = "" });
                    // IsFacebookLogin and the FacebookID are stored in addition to the keys that
                    // the Google path saves.
                    appSettings.Add(new ApplicationSettings { ID = "IsFacebookLogin", Description = "true" });
                    appSettings.Add(new ApplicationSettings { ID = "FacebookID", Description = FacebookID });

                    var updateResult = App.SQLiteDatabase.UpdateApplicationSettings(appSettings);

                    if (updateResult)
                    {
                        var homeApp = Xamarin.Forms.Application.Current as App;
                        await homeApp.MainPage.Navigation.PopToRootAsync();
                        this.Finish();
                    }
                }
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(this, JalbeNex.Resources.AppResources.SocialMediaLoginError, Android.Widget.ToastLength.Long).Show();
                this.Finish();
            }
        }

        /// <summary>
        /// just finish the activity on back pressed
        /// </summary>
        public override void OnBackPressed()
        {
            // The activity is closed without calling the base implementation.
            Finish();
            Finish();
        }
    }
}
