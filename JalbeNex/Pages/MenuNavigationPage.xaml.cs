using System;
using Xamarin.Forms;
using JalbeNex.Resources;
using Connectivity.Plugin;

namespace JalbeNex.Pages
{
    /// <summary>
    /// The bottom menu's target: signing in and the settings.
    /// </summary>
    public partial class MenuNavigationPage : ContentPage
    {
        public MenuNavigationPage()
        {
            InitializeComponent();
        }

        async void MenuLoginButton_Clicked(object sender, EventArgs e)
        {
            // Login needs a network connection, as on the home page.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
            }
            else
            {
                await Navigation.PushAsync(new LoginPage());
            }
        }

        async void MenuSettingsButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingsPage());
        }
    }
}
