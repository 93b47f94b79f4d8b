/*
 * Checks the sign-up form, asks the portal through the REST service to create a normal account,
 * and shows what comes back. All four fields must be filled and the e-mail must pass validation
 * before any call is made. A JSON reply whose exception token is missing or empty counts as
 * success and closes the page. Any other reply, including text that is not JSON, is shown as the
 * error.
 */
using System;
using System.Net;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using JalbeNex.Helpers;
using JalbeNex.Interfaces;
using JalbeNex.Resources;

namespace JalbeNex.Pages
{
    /// <summary>
    /// Creates a portal account from an e-mail address, a name and a gender.
    /// </summary>
    public partial class CreateAccountPage : ContentPage
    {
        public CreateAccountPage()
        {
            InitializeComponent();
        }

        async void CreateAccountButton_Clicked(object sender, EventArgs e)
        {
            // The picker's SelectedIndex is -1 until a gender is chosen, so this also blocks a
            // form with no gender picked.
            if (string.IsNullOrWhiteSpace(EmailEntry.Text) || string.IsNullOrWhiteSpace(FirstNameEntry.Text) || string.IsNullOrWhiteSpace(LastNameEntry.Text) || GenderPicker.SelectedIndex < 0)
            {
                await DisplayAlert(AppResources.LoginPageEmptyEntryAlertTitle, AppResources.CreateAccountEmptyEntryAlertMessage, AppResources.LoginPageEmptyEntryAlertOK);
                return;
            }

            if (!Validation.MailIsValid(EmailEntry.Text))
            {
                await DisplayAlert(AppResources.LoginPageInvalidMailAlertTitle, AppResources.LoginPageInvalidMailAlertMessage, AppResources.LoginPageInvalidMailAlertOK);
                return;
            }

            // The same account fields as a Facebook sign-up, with no Facebook id.
            var parameters = new[] { WebUtility.UrlEncode(EmailEntry.Text), "0", FirstNameEntry.Text, LastNameEntry.Text, (GenderPicker.SelectedIndex == 1).ToString() };
            string result = await DependencyService.Get<IRestWebService>().GetJsonString(Constants.AuthToken, ServiceUris.CreateUserAccountServiceUri(parameters, Enums.CreateAccountType.Normal));

            string error;
            try
            {
                // SelectToken gives null when the reply has no exception key, and the string cast
                // keeps that null, so such a reply counts as success below.
                error = (string)JObject.Parse(result).SelectToken("exception");
            }
            catch (Exception)
            {
                // Not a portal answer: the call itself failed and the text says why.
                error = result;
            }

            if (string.IsNullOrEmpty(error))
            {
                await DisplayAlert(AppResources.Success, AppResources.CreateAccountSuccess, AppResources.NoConnectivityAlertOK);
                // The page pops only after the success alert is dismissed, because that alert is
                // awaited first.
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(AppResources.ErrorTitle, error, AppResources.NoConnectivityAlertOK);
            }
        }
    }
}
