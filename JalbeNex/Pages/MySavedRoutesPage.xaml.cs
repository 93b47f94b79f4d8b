/*
 * Shows a list of tours: suggested tours when the constructor gets no user ID, or that user's own
 * tours with a sync button when it does. The constructor builds navigation suited to the platform,
 * adds a hidden overlay with a spinner, loads tours from SQLite through GetTours, and sets up the
 * cells and their tap handling. Syncing shows the overlay and downloads the user's itineraries as
 * JSON. It then writes saved points and tours to the database, stores each distinct image locally,
 * and reloads the list from the database. The fields TourList, stack and activityIndicator are
 * shared between the constructor and the sync path.
 */
using JalbeNex.Data;
using JalbeNex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.ComponentModel;
using JalbeNex.Helpers;
using JalbeNex.Resources;
using JalbeNex.Converters;
using JalbeNex.Interfaces;
using Connectivity.Plugin;
using JalbeNex.Styles;

namespace JalbeNex.Pages
{
    public partial class MySavedRoutesPage : ContentPage
    {
        /// <summary>
        /// Replaced when the page loads, again by the deserialized download, and again by the
        /// reload from the database; the list view only shows the instance last assigned to
        /// ItemsSource.
        /// </summary>
        ObservableCollection<Tour> TourList;
        /// <summary>
        /// Half-transparent black overlay shown only while a sync runs.
        /// </summary>
        Grid stack;
        /// <summary>
        /// Stays null until GetActivityStack creates it.
        /// </summary>
        ActivityIndicator activityIndicator;

        /// <summary>
        /// A null UserID means suggested tours with no sync button. A non-null one shows that
        /// user's tours, changes the header title and keeps the sync button.
        /// </summary>
        public MySavedRoutesPage(string UserID = null)
		{
            InitializeComponent();

            if (UserID != null)
            {
                HeaderTitle.Text = AppResources.MyRoutesPageTitle;
            }

            // Every platform except WinPhone gets a camera toolbar item and tap handlers on the
            // XAML bottom-menu layouts. WinPhone instead gets four toolbar items and no handlers
            // on those layouts.
            if (Device.OS != TargetPlatform.WinPhone)
            {
                ToolbarItem toolbaritemCamera = new ToolbarItem();
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

                // Android loads the icon by bare file name, while iOS uses the Assets/menu path.
                Device.OnPlatform(
                    Android: () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png"); },
                    iOS: () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"); },
                    WinPhone: () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"); }
                );

                ToolbarItems.Add(toolbaritemCamera);

                var tapGestureRecognizer = new TapGestureRecognizer();
                // One recognizer serves all three layouts, and the sender's BindingContext string
                // picks the action. Each layout therefore needs its own BindingContext set to its
                // name, because a value inherited from the page ("" or the no-elements message)
                // matches no branch.
                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    var stp = (StackLayout)s;
                    if (stp.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        // menu HOME
                        await Navigation.PopToRootAsync();
                    }
                    else if (stp.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        // menu MAP
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            // The map opens only with a network connection; without one, only this
                            // alert appears.
                            await DisplayAlert(AppResources.NoConnectivityAlertTitle,
                                                AppResources.NoConnectivityAlertMessage,
                                                AppResources.NoConnectivityAlertOK
                            );
                        }
                        else
                        {
                            // Gets plaform specific implementation
                            DependencyService.Get<IPlatformMaps>().OpenMapPage();
                        }
                    }
                    else if (stp.BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        // menu SHORTCUT
                        await Navigation.PushAsync(new MenuNavigationPage());
                    }
                };
                // The same recognizer instance is attached to all three layouts.
                BottomMenuHomeButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMapButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMenuButton.GestureRecognizers.Add(tapGestureRecognizer);
            }
            else
            {
                // These WinPhone toolbar items repeat the bottom-menu actions: home, map with the
                // connectivity check, camera and menu.
                ToolbarItem HomeItem = new ToolbarItem
                {
                    Text = AppResources.BottomMenuHome
                };
                HomeItem.Clicked += async (sender, e) =>
                {
                    // home
                    await Navigation.PopToRootAsync();
                };

                ToolbarItem MapItem = new ToolbarItem
                {
                    Text = AppResources.BottomMenuMap
                };
                MapItem.Clicked += async (sender, e) =>
                {
                    // menu MAP
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle,
                                            AppResources.NoConnectivityAlertMessage,
                                            AppResources.NoConnectivityAlertOK
                        );
                    }
                    else
                    {
                        // Gets plaform specific implementation
                        DependencyService.Get<IPlatformMaps>().OpenMapPage();
                    }
                };

                ToolbarItem CameraItem = new ToolbarItem
                {
                    Text = AppResources.MenuCameraButtonText
                };
                // Shares the camera handler with the toolbar item of the other platforms.
                CameraItem.Clicked += MenuCameraButton_Clicked;

                ToolbarItem MenuItem = new ToolbarItem
                {
                    Text = AppResources.BottomMenuMenu
                };
                MenuItem.Clicked += async (sender, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };

                HomeItem.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
                MapItem.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
                CameraItem.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                MenuItem.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");

                // The order of these calls sets the order of the items in the toolbar.
                ToolbarItems.Add(HomeItem);
                ToolbarItems.Add(MapItem);
                ToolbarItems.Add(CameraItem);
                ToolbarItems.Add(MenuItem);
            }

            // Wired in every case; the button is only hidden below when there is no user.
            SyncButn.Clicked += SyncButton_Clicked;

            // GetActivityStack creates activityIndicator as a side effect, so it must run before
            // the next line adds the indicator.
            stack = GetActivityStack();
            stack.Children.Add(activityIndicator);
            // The overlay sits in row 1 of MainGrid, set inside GetActivityStack.
            MainGrid.Children.Add(stack);
            // hide sync
            if (UserID == null)
            {
                SyncButn.IsVisible = false;
            }

            // Loaded synchronously from the local database during construction.
            TourList = GetTours(UserID);

            DataTemplate dataTemplate;

            // ImageCell derives from TextCell, so the TextCell properties below apply to it.
            dataTemplate = new DataTemplate(typeof(ImageCell));
            dataTemplate.SetValue(TextCell.TextColorProperty, Color.Black);
            dataTemplate.SetValue(TextCell.DetailColorProperty, Colors.LabelGrey);
            dataTemplate.SetBinding(TextCell.TextProperty, "Title");
            dataTemplate.SetBinding(TextCell.DetailProperty, "Destination");
            // user logged in?
            if (UserID == null)
            {
                // Suggested tours on Android bind ImageID, while WinPhone and iOS bind ThumbId_WP.
                // Any other platform gets no image binding.
                if (Device.OS == TargetPlatform.Android)
                {
                    dataTemplate.SetBinding(ImageCell.ImageSourceProperty, "ImageID");
                }
                else if (Device.OS == TargetPlatform.WinPhone || Device.OS == TargetPlatform.iOS)
                {
                    dataTemplate.SetBinding(ImageCell.ImageSourceProperty, "ThumbId_WP");
                }
            }
            else
            {
                // User tours carry the thumbnail as bytes in ThumbId, turned into an image by the
                // converter.
                dataTemplate.SetBinding(ImageCell.ImageSourceProperty, new Binding("ThumbId", BindingMode.OneWay, new ByteArrayToImageConverter()));
            }

            Listoula.ItemTemplate = dataTemplate;
            Listoula.ItemTapped += async (sender, e) =>
            {
                // The selection is read and then cleared, so the row does not stay highlighted and
                // the same row can be tapped again.
                Tour SelectedTour = (Tour)((ListView)sender).SelectedItem;
                ((ListView)sender).SelectedItem = null;

                // suggested route, redirect to the read only page
                if (SelectedTour.SuggestedRoute == 1 || SelectedTour.UserID == "")
                {
                    // A tour with an empty UserID also opens the read-only page, even when
                    // SuggestedRoute is not 1.
                    await Navigation.PushAsync(new MySavedRoutesInfoPage(SelectedTour));
                }
                else // user route
                {
                    await Navigation.PushAsync(new MySavedRoutesUserPage(SelectedTour));
                }
            };

            // With tours, the page BindingContext becomes "". With none, it becomes the
            // no-elements message, which the footer shows through its "." binding to the inherited
            // context.
            if (TourList.Count > 0)
            {
                try
                {
                    BindingContext = "";
                    Listoula.ItemsSource = TourList;
                    Listoula.SeparatorVisibility = SeparatorVisibility.Default;
                    Listoula.SeparatorColor = Color.White;
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // no points in list
                BindingContext = AppResources.ListviewNoElementsMessageTour;
                // "." binds the footer to the whole BindingContext, here the message string.
                Listoula.SetBinding(ListView.FooterProperty, ".");
            }
        }

        /// <summary>
        /// Builds the hidden overlay and also assigns the activityIndicator field, without adding
        /// it to the grid; the caller must add it.
        /// </summary>
        Grid GetActivityStack()
        {
            var mainStack = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black,
                Opacity = 0.5,
                IsVisible = false
            };
            mainStack.SetValue(Grid.RowProperty, 1);

            this.activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                Color = Color.White,
                HeightRequest = 50
            };

            return mainStack;
        }

        /// <summary>
        /// Takes the user from the CurrentUserID application setting, not from the constructor
        /// argument. Task.Yield lets the overlay render before the download starts.
        /// </summary>
        async private void SyncButton_Clicked(object sender, EventArgs e)
        {
            // show stack
            stack.IsVisible = true;
            // this next line is important - it lets the UI update first
            await Task.Yield();

            // Download the user's dat
            await DownloadUserItineraries(App.SQLiteDatabase.GetApplicationSetting("CurrentUserID").Description);

            // hide stack
            stack.IsVisible = false;
        }
        /// <summary>
        /// Downloads the user itineraries and inserts them into the database
        /// </summary>
        /// <param name="UserID"></param>
        async private Task DownloadUserItineraries(string UserID)
        {
            // A null UserID also leads to the no-connectivity alert in the else branch.
            if (CrossConnectivity.Current.IsConnected && UserID != null)
            {
                // Web service credentials.
                var credentialsDownload = App.SQLiteDatabase.GetApplicationSetting("Credentials").Description;

                // Passed to UserItinerariesServiceUri in this order: user ID first, then language
                // code.
                var serviceParametersDownload = new string[]
                {
                    // User ID
                    UserID,
                    // Language code
                    AppResources.LanguageCode
                };

                // Get the user itineraries from the service
                string jsontext = string.Empty;

                jsontext = await DependencyService.Get<IRestWebService>().GetJsonString(credentialsDownload, ServiceUris.UserItinerariesServiceUri(serviceParametersDownload));
                // Overwrites the page's TourList with the downloaded rows before any of them are
                // stored.
                TourList = new ObservableCollection<Tour>(
                    DeserializeJson.DeserializeUserRoutes(jsontext, UserID, AppResources.LanguageCode)
                );
                // create a SavedPoint for each point in the routes
                // and update the database
                List<UserSavedPoints> list = new List<UserSavedPoints>();

                // Builds one UserSavedPoints per downloaded row, keyed by its composite ID and
                // marked Unknown. The insert below runs even when the download is empty, passing
                // an empty list.
                foreach(Tour tour in TourList)
                {
                    var userSavedPoint = new UserSavedPoints
                    {
                        ID = tour.TourIDLaguageCodeDayIDPointID,
                        HasPassed = UserSavedPoints.Unknown
                    };
                    list.Add(userSavedPoint);
                }
                // insert list
                App.SQLiteDatabase.InsertUserSavedPoints(list);

                // recycle
                list = null;


                // Load the images from disk (download it if it doesn't exist, or it has another date)
                if (TourList.Count > 0)
                {
                    // save the tours, replacing the exising ones with the same tour id
                    // (ignoring the images, these are saved/managed by the operating system)
                    App.SQLiteDatabase.DeleteUserTours(UserID, AppResources.LanguageCode);
                    // Stored tours for this user and language are deleted first, so the insert
                    // replaces them rather than adding beside them. This block only runs with at
                    // least one downloaded tour; an empty download leaves the stored tours and the
                    // list as they were.
                    App.SQLiteDatabase.InsertTours(TourList);


                    // Get unique tour images into an IEnumerable object.
                    IEnumerable<Tour> UniqueTours =
                        from t in TourList
                        group t by t.ImageID into mygroup
                        select mygroup.First();

                    // Grouping keeps one tour per distinct ImageID. For example, five rows with
                    // ImageIDs A, A, A, B, B give two saves: A's first row and B's first row.
                    foreach (Tour t in UniqueTours)
                    {
                        // download and insert / update file into user folder.
                        if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        {
                            DependencyService.Get<IApplicationImages>().SaveLocalImage(t.MainImage, t.ImageID, ".jpg");
                        }
                        else if (Device.OS == TargetPlatform.WinPhone)
                        {
                            // On WinPhone each save is awaited before the next one starts.
                            await DependencyService.Get<IApplicationImages>().SaveLocalImage_WindowsPhone(t.MainImage, t.ImageID, ".jpg");
                        }
                    }

                    // Get unique tour point images into an IEnumerable object.
                    IEnumerable<Tour> UniqueTourPoints =
                        from t in TourList
                        group t by t.PointImageID into mygroup
                        select mygroup.First();

                    // Save tour favourite points
                    foreach (Tour tp in UniqueTourPoints)
                    {
                        // download and insert / update file into user folder.
                        if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                        {
                            // Same pattern keyed by PointImageID, storing one file per distinct
                            // point image.
                            DependencyService.Get<IApplicationImages>().SaveLocalImage(tp.PointImage, tp.PointImageID, ".jpg");
                        }
                        else if (Device.OS == TargetPlatform.WinPhone)
                        {
                            await DependencyService.Get<IApplicationImages>().SaveLocalImage_WindowsPhone(tp.PointImage, tp.PointImageID, ".jpg");
                        }
                    }

                    // Reloads from the database so the list shows stored rows, including the
                    // ThumbId bytes the user binding expects, not the raw deserialized objects.
                    TourList = GetTours(UserID);

                    // Check tour list has elements
                    if (TourList.Count > 0)
                    {
                        BindingContext = "";
                        // Rebinding with BindingContext "" replaces any no-elements message the
                        // footer showed before the sync.
                        Listoula.SetBinding(ListView.FooterProperty, ".");
                        Listoula.ItemsSource = TourList;
                    }
                    else
                    {
                        // no points in list
                        BindingContext = AppResources.ListviewNoElementsMessageTour;
                        Listoula.SetBinding(ListView.FooterProperty, ".");
                    }
                }
            }
            else
            {
                // no connection, use the already in-memory variables
                await DisplayAlert(AppResources.NoConnectivityAlertTitle,
                                    AppResources.NoConnectivityAlertSyncMessage,
                                    AppResources.NoConnectivityAlertOK
                );
            }
        }

        /// <summary>
        /// Returns a new collection on each call: the user's tours in the current language for a
        /// non-null UserID, otherwise the suggested tours in that language.
        /// </summary>
        protected ObservableCollection<Tour> GetTours(string UserID = null)
        {
            if (UserID != null)
            {
                return new ObservableCollection<Tour>(App.SQLiteDatabase.GetUserTours(UserID, AppResources.LanguageCode));
            }
            else
            {
                var languageCode = AppResources.LanguageCode;
                return new ObservableCollection<Tour>(App.SQLiteDatabase.GetSuggestedTours(languageCode));
            }
        }

        /// <summary>
        /// Keeps the default back-button behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        async void MenuSettingsButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingsPage());
        }
        async void MenuLoginButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginPage());
        }
        /// <summary>
        /// Only a non-empty UserName setting opens the platform camera; otherwise the
        /// anonymous-user alert is shown.
        /// </summary>
        async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            // check anonymous user
            var UserName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();

            if (UserName != "")
            {
                // Gets plaform specific implementation
                DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
            else
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle,
                    AppResources.MainPageAnonymousUserAlertMessage,
                    AppResources.MainPageAnonymousUserAlertOK
                );
            }
        }

        /// <summary>
        /// Does the same as the home actions in the constructor: it returns to the root page of the
        /// navigation stack.
        /// </summary>
        async private void  MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
    }
}
