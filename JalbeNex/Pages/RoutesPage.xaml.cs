/*
 * Code-behind for a page that shows its web view once created and handles menu taps: settings and
 * login push new pages onto the navigation stack, while home pops back to the root page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;

using JalbeNex.Models;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

namespace JalbeNex.Pages
{
    public partial class RoutesPage : ContentPage
    {
        public RoutesPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates the XAML-named control this line uses.
            WebViewControl.IsVisible = true;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        private async void MenuSettingsButton_Clicked(object sender, EventArgs e)
        {
            // Each tap pushes a fresh instance, so repeated taps stack several pages.
            await Navigation.PushAsync(new SettingsPage());
        }
        private async void MenuLoginButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginPage());
        }
        private async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
        }
        private async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            // Removes every pushed page, leaving the navigation root shown.
            await Navigation.PopToRootAsync();
        }

    }
}
