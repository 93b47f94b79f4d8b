/*
 * Starts an OAuth2 sign-in when its page's element is set. It builds an authenticator from the
 * client id, scope and URLs in LoginPage.OAuthSetting, then launches that authenticator's login UI
 * as a new activity.
 */
using Android.App;
using Android.Content;
using JalbeNex.Pages;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace FentaRo.Droid.Renderers
{
    public class SocialAuthPageRenderer: PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // The renderer's Context is cast to the hosting Activity, which is needed both to
            // build the login UI and to start it.
            var activity = this.Context as Activity;
            var auth = new OAuth2Authenticator(
                clientId: LoginPage.OAuthSetting.ClientId,
                scope: LoginPage.OAuthSetting.Scope,
                authorizeUrl: new System.Uri(LoginPage.OAuthSetting.AuthorizeUrl),
                redirectUrl: new System.Uri(LoginPage.OAuthSetting.RedirectUrl),
                getUsernameAsync: null
            );

            auth.Completed += (sender, eventArgs) => {
            };

            activity.StartActivity(auth.GetUI(activity));
        }
    }
}
