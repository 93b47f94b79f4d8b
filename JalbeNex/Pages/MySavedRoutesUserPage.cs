/*
 * Shows a saved tour's days as a tappable list and opens the points page for the day the user
 * taps. Navigation is built per platform: outside WinPhone, a camera toolbar item is added and one
 * tap recognizer is shared by three bottom-menu layouts. On WinPhone, four toolbar items carry the
 * same home, map, camera and menu actions instead. The day count comes from the highest DayID
 * among the user's saved entries for this tour. Opening the map first checks connectivity, and the
 * camera needs a stored user name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using JalbeNex.Resources;
using JalbeNex.Models;
using JalbeNex.Interfaces;

namespace JalbeNex.Pages
{
    public partial class MySavedRoutesUserPage : ContentPage
    {
        /// <summary>
        /// Keeps the constructor's tour so Instructions_Clicked, which runs later, can pass it to
        /// the instructions page.
        /// </summary>
        public Tour SelectedTourN;

        /// <summary>
        /// One list row: Day is the text shown, and DayID is the 1-based day number handed on when
        /// the row is tapped.
        /// </summary>
        public class TourDay
        {
            public string Day { get; set; }
            public int DayID { get; set; }
        }
        #region "Constructors"
        public MySavedRoutesUserPage (
            Tour SelectedTour
            )
		{
            InitializeComponent();
            SelectedTourN = SelectedTour;
            if (Device.OS != TargetPlatform.WinPhone)
            {

                //! MENU - KEZDÉS !//
                ToolbarItem toolbaritemCamera = new ToolbarItem();
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
                    // Picks the icon path per platform; Android gets a bare file name, the others
                    // a path under Assets/menu.
                    Device.OnPlatform(
                        iOS: () => toolbaritemCamera.Icon = "Assets/menu/camera.png",
                        Android: () => toolbaritemCamera.Icon = "camera.png",
                        WinPhone: () => toolbaritemCamera.Icon = "Assets/menu/camera.png"
                        );
                ToolbarItems.Add(toolbaritemCamera);
                ////// MENU - GOMBOK KEZELÉSE - KEZDÉS ////////
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

                // A single handler serves all three layouts. The sender is cast to StackLayout and
                // its BindingContext string selects the action, so any other value does nothing.
                tapGestureRecognizer.Tapped += async (s, e) => {
                    StackLayout stackLayout = (StackLayout)s;

                    if (stackLayout.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        await Navigation.PopToRootAsync();
                    }
                    else if (stackLayout.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        // Checks connectivity before opening the map; after the alert the return
                        // stops the map page from opening offline.
                        var current = Connectivity.Plugin.CrossConnectivity.Current;
                        if (!current.IsConnected)
                        {
                            await DisplayAlert(
                                AppResources.NoConnectivityAlertTitle,
                                AppResources.NoConnectivityAlertMessage,
                                AppResources.NoConnectivityAlertOK
                                );
                            return;
                        }
                        DependencyService.Get<IPlatformMaps>().OpenMapPage();
                    }
                    else if (stackLayout.BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        await Navigation.PushAsync(new MenuNavigationPage());
                    }
                };

                BottomMenuHomeButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMapButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMenuButton.GestureRecognizers.Add(tapGestureRecognizer);
                ////// MENU - GOMBOK KEZELÉSE - VÉGE ////////

                //! MENU - VÉGE !//
            }
            else
            {
                // On WinPhone no gesture recognizers are attached; each bottom-menu action becomes
                // its own toolbar item.
                var menuHomeButton = new ToolbarItem();
                menuHomeButton.Text = AppResources.BottomMenuHome;
                menuHomeButton.Clicked += async (s, e) => {
                    await Navigation.PopToRootAsync();
                };
                
                var menuMapButton = new ToolbarItem();
                menuMapButton.Text = AppResources.BottomMenuMap;
                menuMapButton.Clicked += async (s, e) => {
                    var current = Connectivity.Plugin.CrossConnectivity.Current;
                    if (!current.IsConnected)
                    {
                        await DisplayAlert(
                            AppResources.NoConnectivityAlertTitle,
                            AppResources.NoConnectivityAlertMessage,
                            AppResources.NoConnectivityAlertOK
                            );
                        return;
                    }
                    DependencyService.Get<IPlatformMaps>().OpenMapPage();
                };
                
                var menuCameraButton = new ToolbarItem();
                menuCameraButton.Text = AppResources.MenuCameraButtonText;
                menuCameraButton.Clicked += MenuCameraButton_Clicked;

                var menuMenuButton = new ToolbarItem();
                menuMenuButton.Text = AppResources.BottomMenuMenu;
                menuMenuButton.Clicked += async (s, e) => {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };

                // Icons here use the fixed Assets/menu paths for every item, since this branch
                // runs only on WinPhone.
                menuHomeButton.Icon = "Assets/menu/home.png";
                menuMapButton.Icon = "Assets/menu/map.png";
                menuCameraButton.Icon = "Assets/menu/camera.png";
                menuMenuButton.Icon = "Assets/menu/menu.png";

                ToolbarItems.Add(menuHomeButton);
                ToolbarItems.Add(menuMapButton);
                ToolbarItems.Add(menuCameraButton);
                ToolbarItems.Add(menuMenuButton);
            }


            TitleLabel.Text = SelectedTour.Title;

            // Loads the user's saved entries for this tour in the tour's language; only their
            // DayID values are used below.
            var UserToursByTourID = App.SQLiteDatabase.GetUserToursByTourID(
                SelectedTour.UserID,
                SelectedTour.LaguageCode,
                SelectedTour.TourID
                ).ToList();
            // DayIDs are converted to integers before ordering, so they compare as numbers rather
            // than text. If the query returns no rows, First throws InvalidOperationException.
            var TourHighestDayID = UserToursByTourID.OrderByDescending(t => Convert.ToInt32(t.DayID)).First();
            List<TourDay> tourDayList = new List<TourDay>();
            // Makes one row per day from 1 to the highest DayID. For example, a highest DayID of 3
            // gives three rows numbered 1, 2 and 3, including days that have no entries of their
            // own.
            for (int i = 1; i <= Convert.ToInt32(TourHighestDayID.DayID); i++)
            {
                var OneTourDay = new TourDay();
                OneTourDay.Day  = AppResources.SavedRoutesDay + " " + i.ToString();
                OneTourDay.DayID = i;
                tourDayList.Add(OneTourDay);
            }
            Listoula.ItemsSource = tourDayList;
            Listoula.HasUnevenRows = false;
            Listoula.SeparatorVisibility = SeparatorVisibility.Default;
            Listoula.SeparatorColor = Color.White;
            Listoula.ItemTapped += async (sender, e) => {
                
                // Reads the tapped row and then clears the selection, so the highlight goes away
                // and the same row can be tapped again. The day number is passed on as a string.
                TourDay SelectedTourDay = (TourDay)((ListView)sender).SelectedItem;
                ((ListView)sender).SelectedItem = null;
                await Navigation.PushAsync(new MySavedRoutesUserPageDayPoints(
                    SelectedTour.UserID, 
                    SelectedTour,
                    SelectedTourDay.DayID.ToString()
                    ));

            };

            

        }
        #endregion

        #region "event handlers"
        async void Instructions_Clicked(object sender, EventArgs e)
        {
            // The button's BindingContext string is used as the day, and the current user id comes
            // from the CurrentUserID application setting.
            string DayStr = ((Button)sender).BindingContext.ToString();
            await Navigation.PushAsync(new MySavedRoutesMapInstructionsPage(SelectedTourN, DayStr, App.SQLiteDatabase.GetApplicationSetting("CurrentUserID").Description.ToString()));
		
        }
        #endregion
        /// <summary>
        /// Only defers to the base implementation, so the back button keeps its default behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            return base.OnBackButtonPressed();
        }

        #region MENU KINYITÁS
        /// <summary>
        /// Pushes a new LoginPage onto the navigation stack.
        /// </summary>
        async void MenuLoginButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginPage());
        }

        async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            // Only users with a non-empty stored user name may open the camera; anyone else gets
            // the anonymous-user alert instead.
            string userN = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();
            if (userN != "")
            {
                DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
            else
            {
                await DisplayAlert(
                    AppResources.MainPageAnonymousUserAlertTitle,
                    AppResources.MainPageAnonymousUserAlertMessage,
                    AppResources.MainPageAnonymousUserAlertOK
                );
            }
        }
        /// <summary>
        /// Returns to the root page, removing every page pushed above it.
        /// </summary>
        async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }


        #endregion
    }
}
