// Part of the stand-in device: the Xamarin.Auth members the app calls. GetUI gives an intent for
// the device's sign-in screen; the device's user (a test) completes it with an account and that
// account's profile, or cancels it; OAuth2Request answers from the account's profile.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Content;
using Handheld;

namespace Xamarin.Auth
{
    public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

    public class Account
    {
        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = new Dictionary<string, string>(properties);
        }

        public string Username { get; }

        public Dictionary<string, string> Properties { get; }

        /// <summary>
        /// What the account's provider tells about its user.
        /// </summary>
        internal IDictionary<string, string> Profile;
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public bool IsAuthenticated => Account != null;

        public Account Account { get; }
    }

    public class OAuth2Authenticator
    {
        internal const string ActionSignIn = "xamarin.auth.action.SIGN_IN";

        readonly GetUsernameAsyncFunc getUsernameAsync;

        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl, GetUsernameAsyncFunc getUsernameAsync = null)
        {
            ClientId = clientId;
            Scope = scope;
            AuthorizeUrl = authorizeUrl;
            RedirectUrl = redirectUrl;
            this.getUsernameAsync = getUsernameAsync;
        }

        public string ClientId { get; }

        public string Scope { get; }

        public Uri AuthorizeUrl { get; }

        public Uri RedirectUrl { get; }

        public bool AllowCancel { get; set; } = true;

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        /// <summary>
        /// The intent that opens the device's sign-in screen for this authenticator.
        /// </summary>
        public Intent GetUI(Context context)
        {
            var intent = new Intent(ActionSignIn).SetData(Android.Net.Uri.Parse(AuthorizeUrl.ToString()));
            Phone.Authenticators[intent] = this;
            return intent;
        }

        internal async void Complete(IDictionary<string, string> properties, IDictionary<string, string> profile)
        {
            string username = getUsernameAsync == null ? null : await getUsernameAsync(properties);
            var account = new Account(username, properties) { Profile = profile };
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        }

        internal void Cancel()
        {
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));
        }
    }

    public class OAuth2Request
    {
        readonly Account account;

        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
        {
            Method = method;
            Url = url;
            Parameters = parameters;
            this.account = account;
        }

        public string Method { get; }

        public Uri Url { get; }

        public IDictionary<string, string> Parameters { get; }

        /// <summary>
        /// The provider's answer: the account's profile as a JSON object.
        /// </summary>
        public Task<Response> GetResponseAsync()
        {
            if (account == null || account.Profile == null)
            {
                return Task.FromException<Response>(new InvalidOperationException("The request has no signed-in account."));
            }
            return Task.FromResult(new Response(JsonSerializer.Serialize(account.Profile)));
        }
    }

    public class Response
    {
        readonly string text;

        internal Response(string text)
        {
            this.text = text;
        }

        public string GetResponseText()
        {
            return text;
        }
    }
}
