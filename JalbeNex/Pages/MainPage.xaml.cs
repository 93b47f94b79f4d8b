/*
 * Builds the app's main page by wiring platform-specific toolbar items and tap handlers, then
 * adding a hidden dimmed overlay with a spinner to MainGrid. Taps on the bottom menu, the four
 * menu-icon grids and the toolbar end up in handlers that push a page onto Navigation, pop to the
 * root, or call a platform service fetched through DependencyService. Map and login actions first
 * check CrossConnectivity and show a no-connectivity alert instead when offline. Camera and
 * user-data actions first read the stored UserName setting from App.SQLiteDatabase and show an
 * anonymous-user alert when it is empty. The overlay created in the constructor is shared with
 * MapDestinationButton_Clicked, which shows it around the map call on iOS and Android.
 */
using Connectivity.Plugin;
using JalbeNex.Interfaces;
using JalbeNex.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JalbeNex.Pages
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Semi-transparent black overlay laid over MainGrid while a map page is opening; it is
        /// created hidden in the constructor and toggled only by MapDestinationButton_Clicked.
        /// </summary>
        Grid stack;
        /// <summary>
        /// Spinner inside the overlay; IsRunning is set once and never cleared, so it shows exactly
        /// when the overlay is visible.
        /// </summary>
        ActivityIndicator activityIndicator;

        public MainPage()
        {
            InitializeComponent();
#region Device OS Init
            // Outside Windows Phone only a camera toolbar item is added and navigation comes from
            // the bottom-menu layouts; on Windows Phone those layouts get no tap handler and
            // toolbar items with text and icons are built instead.
            if (Device.OS != TargetPlatform.WinPhone)
            {
              // Init Toolbar Icons for iOS and Android
              ToolbarItem toolbaritemCamera = new ToolbarItem();
              toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

              Device.OnPlatform(
                  iOS: () =>
                  {
                    toolbaritemCamera.Icon = "camera.png";
                  },
                  Android: () =>
                  {
                    toolbaritemCamera.Icon = "camera.png";
                  },
                  WinPhone: () =>
                  {
                    toolbaritemCamera.Icon = "Assets/menu/camera.png";
                  }
              );

              ToolbarItems.Add(toolbaritemCamera);

              // Attach TapGestureRecognizer to BottomMenu´s buttons
              TapGestureRecognizer tapgesturerecognizer = new TapGestureRecognizer();
              // One recognizer serves all three bottom-menu StackLayouts and tells them apart by
              // the sender's BindingContext string, so each layout's BindingContext must be its
              // own name, e.g. "BottomMenuMapButton", or the tap matches no branch and does
              // nothing.
              tapgesturerecognizer.Tapped += async (s, e) =>
              {
                var tmpsl = (StackLayout)s;
                if (tmpsl.BindingContext.ToString() == "BottomMenuHomeButton")
                {
                  await Navigation.PopToRootAsync();
                }
                if (tmpsl.BindingContext.ToString() == "BottomMenuMapButton")
                {
                  // Opening the map needs a connection; offline, the user gets the localized alert
                  // and OpenMapPage is not called.
                  if(!CrossConnectivity.Current.IsConnected)
                  {
                    await DisplayAlert(AppResources.NoConnectivityAlertTitle,AppResources.NoConnectivityAlertMessage,AppResources.NoConnectivityAlertOK);
                  }
                  else{
                    DependencyService.Get<IPlatformMaps>().OpenMapPage();
                  }
                }
                if (tmpsl.BindingContext.ToString() == "BottomMenuMenuButton")
                {
                  await Navigation.PushAsync(new MenuNavigationPage());
                }
              };
              // Each of these must be a StackLayout, because the handler casts its sender to
              // StackLayout before reading BindingContext.
              BottomMenuHomeButton.GestureRecognizers.Add(tapgesturerecognizer);
              BottomMenuMapButton.GestureRecognizers.Add(tapgesturerecognizer);
              BottomMenuMenuButton.GestureRecognizers.Add(tapgesturerecognizer);
            }
            else 
            {
              // Init Toolbar Icons for wP8.1 
              ToolbarItem toolbaritemHome = new ToolbarItem();
                toolbaritemHome.Text = AppResources.BottomMenuHome;
              toolbaritemHome.Clicked += async (s, e) => { await Navigation.PopToRootAsync(); };

              ToolbarItem toolbaritemMap = new ToolbarItem();
                toolbaritemMap.Text = AppResources.BottomMenuMap;
              toolbaritemMap.Clicked += async (s, e) =>
              {
                if(!CrossConnectivity.Current.IsConnected)
                {
                  await DisplayAlert(AppResources.NoConnectivityAlertTitle,AppResources.NoConnectivityAlertMessage,AppResources.NoConnectivityAlertOK);
                }
                else{
                  DependencyService.Get<IPlatformMaps>().OpenMapPage();
                }
              };

              ToolbarItem toolbaritemCamera = new ToolbarItem();
                toolbaritemCamera.Text = AppResources.MenuCameraButtonText;
              toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

              ToolbarItem toolbaritemMenu = new ToolbarItem();
                toolbaritemMenu.Text = AppResources.BottomMenuMenu;
              // Menu, like the bottom-menu Menu button, pushes a fresh MenuNavigationPage on every
              // tap.
              toolbaritemMenu.Clicked += async (s, e) => { await Navigation.PushAsync(new MenuNavigationPage()); ; };

              toolbaritemHome.Icon = "Assets/menu/web.png";
              toolbaritemMap.Icon = "Assets/menu/map.png";
              toolbaritemCamera.Icon = "Assets/menu/camera.png"; 
              toolbaritemMenu.Icon = "Assets/menu/menu.png";

              ToolbarItems.Add(toolbaritemMap);
              ToolbarItems.Add(toolbaritemCamera);
              ToolbarItems.Add(toolbaritemMenu);
            }
            // Sets the page's own Icon, which is the same file name on every platform.
            Device.OnPlatform(
                iOS: () => 
                {
                  Icon = "menuicon.png";
                },
                Android: () => 
                {
                  Icon = "menuicon.png";
                },
                WinPhone: () => 
                {
                  Icon = "menuicon.png";
                }
            );
#endregion

#region Attach TapGestureRecognizer to MenuIconGrids
            // A second shared recognizer for the four menu-icon grids; the casts need each sender
            // to be a Grid whose BindingContext is a string, and a name not listed in the switch
            // is ignored.
            TapGestureRecognizer tapgesturerecognizer2 = new TapGestureRecognizer();
            tapgesturerecognizer2.Tapped += async (s,e)=> {
                Grid tmpg = (Grid)s;

                var gridname = (string)tmpg.BindingContext;
                switch(gridname)
                {
                case "DestinationGrid":
                  // The click handlers are reused directly with a throwaway sender and empty
                  // EventArgs, which none of them reads; being async void, they are started and
                  // not awaited.
                  DestinationButton_Clicked(new Object(), new EventArgs());
                  break;
                case "MapDestinationGrid":
                  MapDestinationButton_Clicked(new Object(), new EventArgs());
                  break;
                case "RoutesGrid":
                  RoutesButton_Clicked(new Object(), new EventArgs());
                  break;
                case "CalendarGrid":
                  CalendarButton_Clicked(new Object(), new EventArgs());
                  break;
                }
            };
            DestinationGrid.GestureRecognizers.Add(tapgesturerecognizer2);
            MapDestinationGrid.GestureRecognizers.Add(tapgesturerecognizer2);
            RoutesGrid.GestureRecognizers.Add(tapgesturerecognizer2);
            CalendarGrid.GestureRecognizers.Add(tapgesturerecognizer2);
            #endregion

            // AspectFill scales the background to cover the whole area, cropping instead of
            // leaving bars.
            BGImage.Aspect = Aspect.AspectFill;

            UserDataButton.Clicked += UserDataButton_Clicked;

            // Full-size black grid at half opacity that dims the content beneath it while the
            // spinner runs.
            stack = new Grid
            {
              VerticalOptions = LayoutOptions.FillAndExpand,
              HorizontalOptions = LayoutOptions.FillAndExpand,
              BackgroundColor = Color.Black,
              Opacity = 0.5,
              IsVisible = false,
            };

            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                Color = Color.White,
                HeightRequest = 50
            };
            stack.Children.Add(activityIndicator);
            // Added after the XAML children, so it is drawn above them; with no row or column set
            // it sits in MainGrid's first row and column.
            MainGrid.Children.Add (stack);

            MainPageTitleLabel.Text = AppResources.AppTitle;
        }

        /// <summary>
        /// OnAppearing Method. Invokes SetLocale in Platform-specific Code
        /// </summary>
        protected override void OnAppearing ()
        {
            base.OnAppearing ();
            // Runs on every appearance, not only the first, so the platform locale is set again
            // each time the user comes back to this page.
            DependencyService.Get<ILocalize>().SetLocale();
        }

        /// <summary>
        /// Handler for the map-destination grid; the same connectivity check as the bottom-menu map
        /// button comes before any overlay is shown.
        /// </summary>
        async void MapDestinationButton_Clicked(object sender, EventArgs e)
        {
          if(!CrossConnectivity.Current.IsConnected)
          {
            await DisplayAlert(AppResources.NoConnectivityAlertTitle,AppResources.NoConnectivityAlertMessage,AppResources.NoConnectivityAlertOK);
          }
          else{
            // Map page with activity indicator
            if(Device.OS == TargetPlatform.iOS)
            {
              // Yielding lets the overlay be drawn before OpenMapPage runs; it is hidden once that
              // call returns.
              stack.IsVisible = true;
              await Task.Yield();
              // Open Page
              DependencyService.Get<IPlatformMaps>().OpenMapPage();
              // Turn off
              stack.IsVisible = false;
            }
            else if(Device.OS == TargetPlatform.Android)
            {
              // Same sequence as iOS: show the overlay, yield so it can render, open the map, then
              // hide it.
              stack.IsVisible = true;
              await Task.Yield();
              // Open Page
              DependencyService.Get<IPlatformMaps>().OpenMapPage();
              // Turn off
              stack.IsVisible = false;
            }
            else if(Device.OS == TargetPlatform.WinPhone)
            {
              // On Windows Phone the map opens without showing the overlay.
              DependencyService.Get<IPlatformMaps>().OpenMapPage();
            }
          }
        }

        /// <summary>
        /// Pushes a fresh MyCalendarPage on each tap; reached from the CalendarGrid tap.
        /// </summary>
        async void CalendarButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MyCalendarPage());
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        async void UserDataButton_Clicked (object sender, EventArgs e)
        {
            // The UserName setting's Description holds the stored user name; an empty value is
            // treated as an anonymous user, who is shown an alert instead of the user-data page.
            var UserName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();

            if (UserName == "")
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
            }
            else
            {
                await Navigation.PushAsync(new UserDataPage());
            }
        }

        /// <summary>
        /// Opens the same MySavedRoutesPage that RoutesButton_Clicked opens from the RoutesGrid
        /// tap.
        /// </summary>
        async void SavedRoutesButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MySavedRoutesPage());
        }

        async void MenuSettingsButton_Clicked (object sender, EventArgs e)
        {
            await Navigation.PushAsync (new SettingsPage());
        }

        /// <summary>
        /// Handle tap on Login Navigation Button. Redirect to LoginPage
        /// </summary>
        async void MenuLoginButton_Clicked (object sender, EventArgs e)
        {
            // Login needs a connection, so offline users get the alert instead of the LoginPage.
            if(!CrossConnectivity.Current.IsConnected)
            {
              await DisplayAlert(AppResources.NoConnectivityAlertTitle,AppResources.NoConnectivityAlertMessage,AppResources.NoConnectivityAlertOK);
            }
            else{
            if (Device.OS == TargetPlatform.iOS)
            {
              await Navigation.PushAsync(new LoginPage());
            }
            else
            {
              await Navigation.PushAsync(new LoginPage());
            }
            }
        }

        /// <summary>
        /// Handle tap on Camera Navigation Button. Invokes GetCameraImage in Platform-specific Code
        /// </summary>
        async void MenuCameraButton_Clicked (object sender, EventArgs e)
        {
            // Same anonymous-user check as UserDataButton_Clicked: the camera is only offered once
            // a user name is stored.
            var UserName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();

            if (UserName == "")
            {
              await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
            }
            else
            {
                
                // Not awaited; the platform camera service is started and nothing it returns is
                // used here.
                DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
        }

        /// <summary>
        /// Handle tap on Home Navigation Button
        /// </summary>
        async void MenuHomeButton_Clicked (object sender, EventArgs e)
        {
            // Pops every pushed page, returning to the navigation root.
            await Navigation.PopToRootAsync();
        }

        async void RoutesButton_Clicked(object sender, EventArgs e)
        {
          // Reached from the RoutesGrid tap; pushes a new MySavedRoutesPage each time.
          await Navigation.PushAsync(new MySavedRoutesPage());
        }

        async void DestinationButton_Clicked(object sender, EventArgs e)
        {
          // Reached from the DestinationGrid tap; opens the saved destination categories as a new
          // page each time.
          await Navigation.PushAsync(new MySavedDestinationsCategoriesPage());
        }
    }
}
