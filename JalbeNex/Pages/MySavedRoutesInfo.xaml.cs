/*
 * Shows a saved tour's image, title and description, and lists the articles named in its
 * comma-separated Points field; tapping an article opens its details page. The constructor first
 * builds navigation. Windows Phone gets four toolbar items. Other platforms get a camera toolbar
 * item plus one shared tap handler for the three bottom-menu layouts, told apart by their
 * BindingContext text. The map and site actions check connectivity first and show an alert when
 * offline. The tour is kept in a field so that ShowSite_Clicked can build its address later.
 */
using Connectivity.Plugin;
using JalbeNex.Data;
using JalbeNex.Helpers;
using JalbeNex.Interfaces;
using JalbeNex.Models;
using JalbeNex.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JalbeNex.Pages
{
    public partial class MySavedRoutesInfoPage : ContentPage
    {
        /// <summary>
        /// Holds the tour passed to the constructor so that ShowSite_Clicked can read its Url and
        /// Title afterwards; it stays null until the constructor assigns it.
        /// </summary>
        Tour LittleTour;

        /// <summary>
        /// An observable collection of articles that also carries image, description and duration
        /// strings alongside its items.
        /// </summary>
        public class GroupItems : System.Collections.ObjectModel.ObservableCollection<Articles>
        {
            public string Image { get; set; }
            public string Description { get; set; }
            public string Duration { get; set; }
        }

        public MySavedRoutesInfoPage(Tour SelectedTour)
        {
            InitializeComponent();

            // Windows Phone receives all navigation as toolbar items, while other platforms use
            // the bottom-menu layouts and add only a camera toolbar item.
            if (Device.OS != TargetPlatform.WinPhone)
            {
                // Add a toolbar Item
                ToolbarItem toolbaritemCamera = new ToolbarItem();
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

                // The icon path differs by platform: Android loads camera.png by its bare name,
                // while iOS loads it from the Assets/menu folder.
                Device.OnPlatform(iOS: () =>
                {
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                }, Android: () =>
                {
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png");// (Android)
                }, WinPhone: () =>
                {
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                });

                this.ToolbarItems.Add(toolbaritemCamera);

                // Bottom Menu
                var tap = new TapGestureRecognizer();
                // One recognizer is shared by all three layouts. The sender is cast to
                // StackLayout, and the text of its BindingContext chooses the action, so a tap
                // does nothing unless that text matches one of the three names.
                tap.Tapped += async (s, e) =>
                {
                    StackLayout stackLayout = (StackLayout)s;
                    if (stackLayout.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        await Navigation.PopToRootAsync();
                    }

                    if (stackLayout.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        // The map needs a connection; when offline the user sees an alert and the
                        // map is not opened.
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                        }
                        else
                        {
                            // The map page is opened by the platform implementation of
                            // IPlatformMaps, which is resolved through DependencyService.
                            DependencyService.Get<IPlatformMaps>().OpenMapPage();
                        }
                    }

                    if (stackLayout.BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        await Navigation.PushAsync(new MenuNavigationPage());
                    }
                };
                BottomMenuHomeButton.GestureRecognizers.Add(tap);
                BottomMenuMapButton.GestureRecognizers.Add(tap);
                BottomMenuMenuButton.GestureRecognizers.Add(tap);
            }
            else
            {
                #region MenuWindowsPhone
                //Home Menu Item
                var toolbaritemHomeButton = new ToolbarItem
                {
                    Text = AppResources.BottomMenuHome
                };
                // The Windows Phone toolbar items repeat the bottom-menu actions: home pops to the
                // root page, map checks connectivity first, and menu pushes the navigation menu.
                toolbaritemHomeButton.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                };

                //Map Menu Item
                var toolbaritemMap = new ToolbarItem
                {
                    Text = AppResources.BottomMenuMap
                };
                toolbaritemMap.Clicked += async (s, e) =>
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        DependencyService.Get<IPlatformMaps>().OpenMapPage();
                    }
                };

                //Camera Menu Item
                var toolbaritemCamera = new ToolbarItem
                {
                    Text = AppResources.MenuCameraButtonText
                };
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

                //Menu Menu Item
                var toolbaritemMenu = new ToolbarItem
                {
                    Text = AppResources.BottomMenuMenu
                };
                toolbaritemMenu.Clicked += async (s, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };


                toolbaritemHomeButton.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
                toolbaritemMap.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
                toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                toolbaritemMenu.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");

                this.ToolbarItems.Add(toolbaritemHomeButton);
                this.ToolbarItems.Add(toolbaritemMap);
                this.ToolbarItems.Add(toolbaritemCamera);
                this.ToolbarItems.Add(toolbaritemMenu);
                #endregion
            }

            // Stored here because ShowSite_Clicked runs after the constructor and needs the tour's
            // Url and Title.
            LittleTour = SelectedTour;

            //Main Image
            if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.iOS)
            {
                // Windows Phone and iOS load the image named by ImageID_WP, and every other
                // platform loads ImageID.
                MainImage.Source = ImageSource.FromFile(SelectedTour.ImageID_WP);
            }
            else
            {
                MainImage.Source = ImageSource.FromFile(SelectedTour.ImageID);
            }

            //Main Description           
            MainDescription.Text = SelectedTour.Description;
            MainDescription.IsVisible = true;

            // Title
            TitleLabel.Text = SelectedTour.Title;

            //Set List
            string[] Points = SelectedTour.Points.Split(',');
            // Each comma-separated id is looked up in the local database in its original order;
            // for example, Points "3,7" gives lookups for "3" and "7". Ids are not trimmed, so "3,
            // 7" would look up " 7".
            var MyList = Points.Select(item => App.SQLiteDatabase.GetArticlesByID(item)).ToList();
            Listoula.ItemsSource = MyList;
            Listoula.SeparatorVisibility = SeparatorVisibility.Default;
            Listoula.SeparatorColor = Color.White;

            // The tapped row is read from SelectedItem and then cleared, so the row does not stay
            // selected and can be tapped again. The article is then opened with false as the
            // second argument.
            Listoula.ItemTapped += async (sender, e) =>
            {
                var item = (Articles)((ListView)sender).SelectedItem;
                ((ListView)sender).SelectedItem = null;
                await Navigation.PushAsync(new MySavedDestinationsInfoPage(item,false));
            };
        }

        /// <summary>
        /// Builds the page address by appending the tour's Url to ServiceUris.PortalURL; when
        /// offline it shows the sync alert message instead.
        /// </summary>
        async void ShowSite_Clicked(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                await Navigation.PushAsync(new DestinationsPage(ServiceUris.PortalURL + LittleTour.Url, LittleTour.Title));
            }
            else
            {                
                await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertSyncMessage, AppResources.NoConnectivityAlertOK);                
            }
        }

        /// <summary>
        /// Fetches the user's calendar events as JSON using the stored credentials, deserializes
        /// them, and replaces every local event for that user with the new list. If the fetch
        /// throws, the delete is never reached. Being async void, it cannot be awaited by a caller.
        /// </summary>
        async void DownloadUserArticles(string UserID)
        {
            string credentials = App.SQLiteDatabase.GetApplicationSetting("Credentials").Description;
            string MyJsonString = "";
            MyJsonString = await DependencyService.Get<IRestWebService>().GetJsonString(credentials, ServiceUris.UserCalendarEventsServiceUri(UserID));
            var list = DeserializeJson.DeserializeCalendarEvents(MyJsonString, UserID);


            // Local storage
            App.SQLiteDatabase.DeleteAllEvents(UserID);
            App.SQLiteDatabase.InsertEvents(list);
            // Each event's image is saved locally as a .jpg file named by its ImageID.
            foreach (var item in list)
            {
                // Save images
                DependencyService.Get<IApplicationImages>().SaveLocalImage(item.MainImage, item.ImageID, ".jpg");
            }
        }

        /// <summary>
        /// Adds no behaviour of its own and returns whatever the base page decides.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }


        /// <summary>
        /// Pushes the login page onto the navigation stack.
        /// </summary>
        async void MenuLoginButton_Clicked(object sender, EventArgs e)
        {
            // Push Login page
            await Navigation.PushAsync(new LoginPage());
        }
        /// <summary>
        /// The camera opens only when the stored UserName setting is non-empty; an empty name shows
        /// the anonymous-user alert instead.
        /// </summary>
        async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            //check user
            var username = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();
            if (username != "")
            {
                //Camera
                DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
            else
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
            }
        }

        /// <summary>
        /// Returns to the root page by popping everything above it.
        /// </summary>
        async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            //Back to homepage
            await Navigation.PopToRootAsync();
        }
    }
}
