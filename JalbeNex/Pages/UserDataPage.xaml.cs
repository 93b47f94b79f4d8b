/*
 * Serves as a hub for the current user's saved data. The constructor builds platform-specific
 * navigation: Windows Phone gets four toolbar items, and other platforms get a camera toolbar item
 * plus a static bottom menu driven by one shared tap recognizer. The current user id is read once
 * from the SQLite application settings and passed to the calendar, saved-destinations and
 * saved-routes pages that the buttons push. Opening the map requires connectivity, and the camera
 * requires a non-empty stored user name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using JalbeNex.Models;
using Xamarin.Forms.Maps;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Diagnostics.Contracts;

using JalbeNex.Resources;
using JalbeNex.Interfaces;

namespace JalbeNex.Pages
{
    public partial class UserDataPage : ContentPage
    {
        /// <summary>
        /// Set only in the constructor, so every page pushed later receives the id as it was when
        /// this page was built, even if the setting changes afterwards.
        /// </summary>
        public string CurrentUserID;

        public UserDataPage()
        {
            // Must run before the rest of the constructor, because the bottom menu layouts and
            // buttons used below are XAML-generated fields that are only assigned here.
            InitializeComponent();

            //Configure menus

            //Add common menu items to both iOS and Android
            //If Platform is not Windows Phone, use tap gesture against static bottom menu
            if (Device.OS != TargetPlatform.WinPhone)
            {
                //Camera item only exists in the android image, add it separately
                var toolbaritemCamera = new ToolbarItem();
                // Shares the camera handler with the Windows Phone branch, so the user-name check
                // applies on every platform.
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

                // Android takes the bare file name, while the other platforms use the Assets/menu
                // path.
                Device.OnPlatform(
                iOS: () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"); },
                Android: () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png"); },
                WinPhone: () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"); });

                this.ToolbarItems.Add(toolbaritemCamera);

                //Tap gestures
                var recognizer = new TapGestureRecognizer();
                // One recognizer serves all three layouts and dispatches on the sender's
                // BindingContext text. Each layout must therefore be a StackLayout whose
                // BindingContext string matches one of the cases below. Any other string falls to
                // the default case and does nothing.
                recognizer.Tapped += async (s, e) =>
                {
                    var senderObject = (StackLayout)s;

                    switch (senderObject.BindingContext.ToString())
                    {
                        case "BottomMenuHomeButton":
                            await Navigation.PopToRootAsync();
                            break;
                        case "BottomMenuMapButton":
                            // While offline, the alert is shown and no map page is opened.
                            if (!Connectivity.Plugin.CrossConnectivity.Current.IsConnected)
                            {
                                await DisplayAlert(AppResources.NoConnectivityAlertTitle,
                                    AppResources.NoConnectivityAlertMessage,
                                    AppResources.NoConnectivityAlertOK);
                            }
                            else
                            {
                                // Resolved through DependencyService on each tap, so each platform
                                // project must register an IPlatformMaps implementation.
                                DependencyService.Get<IPlatformMaps>().OpenMapPage();
                            }
                            break;
                        case "BottomMenuMenuButton":
                            await Navigation.PushAsync(new MenuNavigationPage());
                            break;
                        default:
                            break;
                    }
                };

                // The same recognizer instance is attached to each layout, and the switch above
                // tells the senders apart.
                BottomMenuHomeButton.GestureRecognizers.Add(recognizer);
                BottomMenuMapButton.GestureRecognizers.Add(recognizer);
                BottomMenuMenuButton.GestureRecognizers.Add(recognizer);

            }
            else
            {
                // These four toolbar items mirror the bottom menu actions plus the camera. The
                // order of the Add calls below sets their toolbar order: home, map, camera, menu.
                var toolbaritemHome = new ToolbarItem();
                toolbaritemHome.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                };

                var toolbaritemMap = new ToolbarItem();
                toolbaritemMap.Clicked += async (s, e) =>
                {
                    if (!Connectivity.Plugin.CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle,
                            AppResources.NoConnectivityAlertMessage,
                            AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        DependencyService.Get<IPlatformMaps>().OpenMapPage();
                    }
                };

                var toolbaritemCamera = new ToolbarItem();
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
                
                var toolbaritemMenu = new ToolbarItem();
                toolbaritemMenu.Clicked += async (s, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };

                toolbaritemHome.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
                toolbaritemMap.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
                toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                toolbaritemMenu.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");

                this.ToolbarItems.Add(toolbaritemHome);
                this.ToolbarItems.Add(toolbaritemMap);
                this.ToolbarItems.Add(toolbaritemCamera);
                this.ToolbarItems.Add(toolbaritemMenu);
            }
            
            // Takes the Description of the stored "CurrentUserID" setting as the id.
            CurrentUserID = App.SQLiteDatabase.GetApplicationSetting("CurrentUserID").Description;

            //Event handlers            
            MyCalendarButton.Clicked += MyCalendarButton_Clicked;
            SavedDestinationsButton.Clicked += SavedDestinationsButton_Clicked;
            SavedRoutesButton.Clicked += SavedRoutesButton_Clicked;
        }
        /// <summary>
        /// Only delegates to the base class, so the default back-button behaviour is kept.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        // Button events	
        private async void SavedRoutesButton_Clicked(object sender, EventArgs e)
        {
            // The handlers read CurrentUserID at click time, so each pushed page gets the id
            // stored by the constructor.
            await Navigation.PushAsync(new MySavedRoutesPage(CurrentUserID));
        }
        private async void SavedDestinationsButton_Clicked(object sender, EventArgs e)
        {
            // Passes "All" together with the user id to MySavedDestinationsPage.
            await Navigation.PushAsync(new MySavedDestinationsPage("All", CurrentUserID));
        }
        private async void MyCalendarButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MyCalendarPage(CurrentUserID));
        }
        private async void MenuSettingsButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingsPage());
        }
        private async void MenuLoginButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginPage());
        }
        private async void MenuCameraButton_Clicked(Object sender, EventArgs e)
        {
            // Reads the stored user name to decide whether the camera is allowed.
            var user = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();
            // An empty name counts as an anonymous user. For example, a stored "" skips the camera
            // and shows the anonymous-user alert, while any non-empty name opens the native
            // camera.
            if (user != "")
            {
                //Using native camera
                DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
            else
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle,
                    AppResources.MainPageAnonymousUserAlertMessage,
                    AppResources.MainPageAnonymousUserAlertOK);
            }
        }
        private async void RoutesButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RoutesPage());
        }

        private async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            // Returns to the root page of the navigation stack, which is the same action as the
            // home bottom-menu and toolbar items.
            await Navigation.PopToRootAsync();
        }
    }
}
