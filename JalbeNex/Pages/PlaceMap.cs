/*
 * Shows one place on a map page: the constructor parses the latitude and longitude strings,
 * centres a map on that point, drops a labelled pin there and sets the page title. It also wires
 * up navigation. On Windows Phone four toolbar items are built in code; on other platforms only a
 * camera toolbar item is added, and the Home, Map and Menu entries are StackLayouts from the page
 * markup that share one tap handler. Both paths lead to the same actions: pop to the root page,
 * open the platform map when online, push the menu page, or start the camera for a user with a
 * stored name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using JalbeNex.Interfaces;
using System;
using JalbeNex.Helpers;

namespace JalbeNex.Pages
{
    public partial class PlaceMap : ContentPage
    {
        /// <summary>
        /// Created in the constructor after the navigation setup and kept in this field so the pin
        /// can be added once the map is in its container.
        /// </summary>
        private Map map;

        public PlaceMap(string Latitude, string Longitude, string Title)
        {
            InitializeComponent();

            //Toolbar did NOT work on Windows Phone so menus are defined in code for each platform and only the menus(!!) fired for each platform
            if (Device.OS == TargetPlatform.WinPhone)
            {
                //Toolbar did NOT work on Windows Phone so menus are defined in code for each platform and only the menus(!!) fired for each platform
                ToolbarItem toolbaritemHome = new ToolbarItem { Text = JalbeNex.Resources.AppResources.BottomMenuHome };
                // Home returns to the first page of the navigation stack, dropping every page
                // pushed above it.
                toolbaritemHome.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                };
                ToolbarItem toolbaritemMap = new ToolbarItem { Text = JalbeNex.Resources.AppResources.BottomMenuMap };
                toolbaritemMap.Clicked += async (s, e) =>
                {
                    // Opening the platform map needs a network connection; without one only an
                    // alert is shown and nothing is opened.
                    if (!Connectivity.Plugin.CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert(JalbeNex.Resources.AppResources.NoConnectivityAlertTitle, JalbeNex.Resources.AppResources.NoConnectivityAlertMessage, JalbeNex.Resources.AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        DependencyService.Get<JalbeNex.Interfaces.IPlatformMaps>().OpenMapPage();
                    }
                };
                ToolbarItem toolbaritemCamera = new ToolbarItem { Text = JalbeNex.Resources.AppResources.MenuCameraButtonText };
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
                ToolbarItem toolbaritemMenu = new ToolbarItem { Text = JalbeNex.Resources.AppResources.BottomMenuMenu };
                toolbaritemMenu.Clicked += async (s, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };

                toolbaritemHome.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
                toolbaritemMap.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
                toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                toolbaritemMenu.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");
                
                ToolbarItems.Add(toolbaritemHome);
                ToolbarItems.Add(toolbaritemMap);
                ToolbarItems.Add(toolbaritemCamera);
                ToolbarItems.Add(toolbaritemMenu);
            }
            else
            {
                // Outside Windows Phone the camera is the only toolbar item and has no text, so
                // only its icon shows; Android loads the icon by bare file name while iOS uses the
                // Assets/menu path.
                ToolbarItem toolbaritemCamera = new ToolbarItem();
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
                Device.OnPlatform(
                    iOS: () =>
                    {
                        toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                    },
                    Android: () =>
                    {
                        toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png");
                    },
                    WinPhone: () =>
                    {
                        toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                    });
                ToolbarItems.Add(toolbaritemCamera);
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

                // One handler serves all three bottom buttons: it casts the sender to StackLayout
                // and picks the action by the text of its BindingContext, and a value matching
                // none of the three names does nothing.
                tapGestureRecognizer.Tapped +=
                async (s, e) =>
                {
                    if (((StackLayout)s).BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        await Navigation.PopToRootAsync();
                    }
                    else if (((StackLayout)s).BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        if (!Connectivity.Plugin.CrossConnectivity.Current.IsConnected)
                        {
                            await DisplayAlert(JalbeNex.Resources.AppResources.NoConnectivityAlertTitle, JalbeNex.Resources.AppResources.NoConnectivityAlertMessage, JalbeNex.Resources.AppResources.NoConnectivityAlertOK);
                        }
                        else
                        {
                            DependencyService.Get<JalbeNex.Interfaces.IPlatformMaps>().OpenMapPage();
                        }
                    }
                    else if (((StackLayout)s).BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        await Navigation.PushAsync(new MenuNavigationPage());
                    }
                };

                // The same recognizer instance is attached to each button, which is why the
                // handler tells them apart by the sender.
                BottomMenuHomeButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMapButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMenuButton.GestureRecognizers.Add(tapGestureRecognizer);
            }


            TitleLabel.Text = Title;

            // Coordinates are parsed with the invariant culture, so a dot is the decimal separator
            // whatever the device language: "48.85" gives 48.85. The map opens centred on that
            // point showing a 10 km radius, with the user's own location also drawn.
            map = new Map(MapSpan.FromCenterAndRadius(new Position(Convert.ToDouble(Latitude, System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(Longitude, System.Globalization.CultureInfo.InvariantCulture)), Distance.FromKilometers(10)))
            {
                IsShowingUser = true
            };

            MyMapContainer.Children.Add(map);

            // The pin sits at the same parsed point as the map centre and carries the place title
            // as its label.
            Pin pin = new Pin()
            {
                Type = PinType.Generic,
                Position = new Position(Convert.ToDouble(Latitude, System.Globalization.CultureInfo.InvariantCulture.NumberFormat), Convert.ToDouble(Longitude, System.Globalization.CultureInfo.InvariantCulture.NumberFormat)),
                Label = Title
            };
            map.Pins.Add(pin);
        }
        /// <summary>
        /// An empty stored UserName setting means an anonymous user, who only gets an alert; any
        /// non-empty name lets the platform camera service take a picture.
        /// </summary>
        private async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            string UserName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();
            if (UserName == "")
            {
                await DisplayAlert(JalbeNex.Resources.AppResources.MainPageAnonymousUserAlertTitle, JalbeNex.Resources.AppResources.MainPageAnonymousUserAlertMessage, JalbeNex.Resources.AppResources.MainPageAnonymousUserAlertOK);
            }
            else
            {
                DependencyService.Get<JalbeNex.Interfaces.IMediaCamera>().GetCameraImage();
            }
        }
        /// <summary>
        /// Returns to the root page, the same action as the Home entries above.
        /// </summary>
        private async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
    }
}
