/*
 * Shows the saved stops for one day of a user's tour and sends each tapped stop to a detail page.
 * The constructor first builds navigation controls that differ by platform. It then loads that
 * day's tour rows from the local SQLite store, swaps in the article title for rows that are
 * articles, and binds the rows to the list. The camera action is only allowed when a stored user
 * name is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using JalbeNex.Interfaces;
using JalbeNex.Models;
using JalbeNex.Resources;

using Connectivity.Plugin;

namespace JalbeNex.Pages
{
    public partial class MySavedRoutesUserPageDayPoints : ContentPage
    {
        public MySavedRoutesUserPageDayPoints(string UserID, Tour UserTour, string DayID)
        {
            // This call must run first, because it creates the named XAML elements used below (the
            // bottom menu layouts, TitleLabel and Listoula).
            InitializeComponent();

            // On Windows Phone, home, map, camera and menu all become toolbar items. On other
            // platforms only the camera goes in the toolbar, and the other three actions come from
            // the bottom menu layouts.
            if (Device.OS != TargetPlatform.WinPhone)
            {
                var toolbaritemCamera = new ToolbarItem();
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
                // The callbacks are in iOS, Android, Windows Phone order, so only Android loads
                // the icon by bare file name.
                Device.OnPlatform(
                    () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"); },
                    () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png"); },
                    () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"); }
                );
                ToolbarItems.Add(toolbaritemCamera);

                var tgrMenu = new TapGestureRecognizer();
                // One handler serves three layouts and tells them apart by the string form of
                // their binding context. A layout whose context matches none of the three names
                // does nothing when tapped.
                tgrMenu.Tapped += async (s, e) =>
                {
                    StackLayout selectedItem = (StackLayout)s;
                    if (selectedItem.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        await Navigation.PopToRootAsync();
                    }
                    else if (selectedItem.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        // The map opens only while a connection is reported; otherwise an alert is
                        // shown and no page is opened.
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            DependencyService.Get<IPlatformMaps>().OpenMapPage();
                        }
                        else
                        {
                            await DisplayAlert(AppResources.NoConnectivityAlertTitle,
                            AppResources.NoConnectivityAlertMessage,
                            AppResources.NoConnectivityAlertOK);
                        }
                    }
                    else if (selectedItem.BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        await Navigation.PushAsync(new MenuNavigationPage());
                    }
                };
                // The same recognizer instance is attached to all three layouts, which is why the
                // handler must inspect the sender.
                BottomMenuHomeButton.GestureRecognizers.Add(tgrMenu);
                BottomMenuMapButton.GestureRecognizers.Add(tgrMenu);
                BottomMenuMenuButton.GestureRecognizers.Add(tgrMenu);
            }
            else
            {
                var toolbaritemHomePage = new ToolbarItem { Text = AppResources.BottomMenuHome };
                toolbaritemHomePage.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                };
                var toolbaritemMapPage = new ToolbarItem { Text = AppResources.BottomMenuMap };
                toolbaritemMapPage.Clicked += async (s, e) =>
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        DependencyService.Get<IPlatformMaps>().OpenMapPage();
                    }
                    else
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle,
                        AppResources.NoConnectivityAlertMessage,
                        AppResources.NoConnectivityAlertOK);
                    }
                };
                var toolbaritemCameraPage = new ToolbarItem();
                toolbaritemCameraPage.Clicked += MenuCameraButton_Clicked;
                toolbaritemCameraPage.Text = AppResources.MenuCameraButtonText;
                var toolbaritemMenuPage = new ToolbarItem { Text = AppResources.BottomMenuMenu };
                toolbaritemMenuPage.Clicked += async (s, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };

                toolbaritemHomePage.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
                toolbaritemMapPage.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
                toolbaritemCameraPage.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                toolbaritemMenuPage.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");

                ToolbarItems.Add(toolbaritemHomePage);
                ToolbarItems.Add(toolbaritemMapPage);
                ToolbarItems.Add(toolbaritemCameraPage);
                ToolbarItems.Add(toolbaritemMenuPage);

            }

            // For a DayID of "2", the title becomes the localized day label followed by " 2".
            TitleLabel.Text = AppResources.SavedRoutesDay + " " + DayID;

            List<Tour> _UserTours = new List<Tour>();
            // Rows are filtered by user, current language code, day and tour, and this result
            // replaces the empty list created above.
            _UserTours = App.SQLiteDatabase.GetUserToursDayByTourID(UserID, AppResources.LanguageCode, DayID, UserTour.TourID).ToList();
            foreach (var item in _UserTours)
            {
                // Article rows get their title from the article table. Any exception from that
                // lookup is swallowed, so the row keeps the title it already had.
                if (item.IsArticle == 1)
                {
                    try
                    {
                        item.PointTitle = App.SQLiteDatabase.GetArticlesByID(item.PointID).Title;
                    }
                    catch (Exception){ }
                }
            }
            // The list is bound to the rows after their titles are adjusted, so it shows the
            // article titles.
            Listoula.ItemsSource = _UserTours;
            Listoula.HasUnevenRows = false;
            Listoula.SeparatorVisibility = SeparatorVisibility.Default;
            Listoula.SeparatorColor = Color.White;
            Listoula.ItemTapped += async (sender, e) =>
            {
                // The row is read from SelectedItem and the selection is then cleared, so the row
                // does not stay highlighted and can be tapped again.
                Tour item = (Tour)((ListView)sender).SelectedItem;
                ((ListView)sender).SelectedItem = null; //  Deselect the item

                // Check if the point is a route or an article
                if (item.IsArticle == 1)
                {
                    // Open articleinfo
                    await Navigation.PushAsync(new MySavedRoutesUserPageDayPointsInfo(App.SQLiteDatabase.GetArticlesByID(item.PointID), item, DayID));
                }
                else
                {  
                    // Route rows open the route info page with the row itself, while article rows
                    // also fetch the article record and pass the day along.
                    await Navigation.PushAsync(new MySavedRoutesInfoPage(item));
                }
            };
        }
        /*
         * 
         * Button and menu actions
         * 
         */
        private async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            // An empty Description for the "UserName" setting marks an anonymous user, who gets an
            // alert instead of the camera.
            string username = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();

            if (username != "")
            {
                DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
            else
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle,
                    AppResources.MainPageAnonymousUserAlertMessage,
                    AppResources.MainPageAnonymousUserAlertOK);
            }
        }
        /// <summary>
        /// Pops back to the root page, the same way the home actions above do.
        /// </summary>
        private async void MenuHomeButton_Clicked(object sender, EventArgs e) { await Navigation.PopToRootAsync(); }
    }
}
