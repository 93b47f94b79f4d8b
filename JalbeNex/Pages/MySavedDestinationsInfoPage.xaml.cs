/*
 * Shows the details of one saved Articles item: its image, title and description, and then a list
 * of whichever optional fields are filled in, plus buttons that open the item's web page or map.
 * The constructor first builds platform-dependent navigation. Windows Phone gets four toolbar
 * items, and every other platform gets a camera toolbar item plus tap handlers on the bottom-menu
 * layouts. It then fills the XAML-named views and calls UIElements to append the second section. A
 * flag passed at construction sets whether the hardware back button reopens the platform map page
 * instead of the default pop. Map, web-page and map-button actions check connectivity first and
 * show an alert when offline.
 */
using Connectivity.Plugin;
using JalbeNex.Helpers;
using JalbeNex.Interfaces;
using JalbeNex.Models;
using JalbeNex.Resources;
using JalbeNex.Styles;
using System;
using Xamarin.Forms;

namespace JalbeNex.Pages
{
    public partial class MySavedDestinationsInfoPage : ContentPage
    {
        /// <summary>
        /// Copied from the constructor's BackToMaps argument. OnBackButtonPressed reads it to
        /// choose between custom map navigation and the default back behaviour.
        /// </summary>
        bool backToMaps = false;

        /// <summary>
        /// Holds item.ImageID. In this class it is read only by the Android image branch.
        /// </summary>
        string img = "";

        /// <summary>
        /// BackToMaps defaults to false, so callers that omit it get normal back navigation.
        /// </summary>
        public MySavedDestinationsInfoPage(Articles item, bool BackToMaps = false)
        {
            // Must run before anything else here, because Eikona, FrameLabel, MoreInfoStack and
            // the bottom-menu layouts are created by the XAML and would be null until then.
            InitializeComponent();

            // The two branches give the same actions in different forms. Windows Phone gets home,
            // map, camera and menu as toolbar items, while other platforms get only the camera in
            // the toolbar and rely on tappable bottom-menu layouts for the rest.
            if (Device.OS != TargetPlatform.WinPhone)
            {
                var toolbaritemCamera = new ToolbarItem();
                // Both branches wire the camera to the same handler, so the login check in
                // MenuCameraButton_Clicked applies on every platform.
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

                // The three positional actions of Device.OnPlatform are iOS, Android and WinPhone
                // in that order. Android uses a bare file name and iOS uses the Assets/menu path.
                Device.OnPlatform(() =>
                {
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                },
                () =>
                {
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png");
                },
                () =>
                {
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                });

                ToolbarItems.Add(toolbaritemCamera);

                // One recognizer is shared by all three bottom-menu layouts. The handler tells
                // them apart by the text of the tapped layout's BindingContext rather than by the
                // sender's identity.
                TapGestureRecognizer gesture = new TapGestureRecognizer();
                gesture.Tapped += async (s, e) =>
                {
                    // The sender is cast to StackLayout, so this handler is only suited to the
                    // StackLayout elements it is attached to below.
                    StackLayout stackLayout = (StackLayout)s;

                    // The BindingContext is turned into a string and compared against three fixed
                    // names. Any other value falls through all branches and the tap does nothing.
                    if (stackLayout.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        await Navigation.PopToRootAsync();
                    }
                    else if (stackLayout.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        // Opening the map needs a connection. When offline, an alert is shown and
                        // no map is opened.
                        if (CrossConnectivity.Current.IsConnected == false)
                        {
                            await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                        }
                        else
                        {
                            // The map is opened through the platform IPlatformMaps service rather
                            // than pushed onto this page's Navigation stack.
                            DependencyService.Get<IPlatformMaps>().OpenMapPage();
                        }
                    }
                    else if (stackLayout.BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        // Pushes a new MenuNavigationPage on top of this page, so back returns
                        // here.
                        await Navigation.PushAsync(new MenuNavigationPage());
                    }
                };

                BottomMenuHomeButton.GestureRecognizers.Add(gesture);
                BottomMenuMapButton.GestureRecognizers.Add(gesture);
                BottomMenuMenuButton.GestureRecognizers.Add(gesture);
            }
            else
            {
                // On Windows Phone each toolbar item gets both a localized Text and, further down,
                // an icon from Assets/menu.
                var toolbaritemHome = new ToolbarItem { Text = AppResources.BottomMenuHome, };
                toolbaritemHome.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                };

                var toolbaritemMap = new ToolbarItem { Text = AppResources.BottomMenuMap, };
                // Mirrors the bottom-menu map tap: check the connection first, then open the
                // platform map page.
                toolbaritemMap.Clicked += async (s, e) =>
                {
                    if (CrossConnectivity.Current.IsConnected == false)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        DependencyService.Get<IPlatformMaps>().OpenMapPage();
                    }
                };

                var toolbaritemCamera = new ToolbarItem { Text = AppResources.MenuCameraButtonText, };
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

                var toolbaritemMenu = new ToolbarItem { Text = AppResources.BottomMenuMenu, };
                toolbaritemMenu.Clicked += async (s, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };

                toolbaritemHome.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
                toolbaritemMap.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
                toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                toolbaritemMenu.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");

                // Toolbar order follows the Add order: home, map, camera, menu.
                ToolbarItems.Add(toolbaritemHome);
                ToolbarItems.Add(toolbaritemMap);
                ToolbarItems.Add(toolbaritemCamera);
                ToolbarItems.Add(toolbaritemMenu);
            }

            // Stored after the navigation setup. The back-button handler reads it only later, when
            // the user presses back.
            backToMaps = BackToMaps;
            img = item.ImageID;

            // Keeps the image at least 480 units wide and scales it to fit without cropping.
            Eikona.MinimumWidthRequest = 480;
            Eikona.Aspect = Aspect.AspectFit;

            // iOS and WinPhone load the image from item.ImageID_WP, while Android loads it from
            // item.ImageID through img.
            Device.OnPlatform(iOS: () =>
            {
                Eikona.Source = ImageSource.FromFile(item.ImageID_WP);             
            },
            Android: () =>
            {
                Eikona.Source = ImageSource.FromFile(img);
            },
            WinPhone: () =>
            {
                Eikona.Source = ImageSource.FromFile(item.ImageID_WP);
            });
            // FrameLabel shows the item's title, and the description is built below it in code.
            FrameLabel.Text = item.Title;

            // The description section is added to MoreInfoStack before UIElements runs, so it
            // always appears above the more-info section.
            StackLayout moreInfoTitleStack = new StackLayout()
            {
                BackgroundColor = Color.White,
                Padding = 15
            };

            // The heading is a trimmed localized string in bold black. The description text below
            // it is gray on white.
            Label labelMoreInfoTitle = new Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Text = AppResources.DestinationsInfoPageDescription.Trim(),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black
            };

            // item.Description is shown as is, with no empty check, unlike the optional fields in
            // UIElements.
            Label labelMoreInfo = new Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Text = item.Description,
                BackgroundColor = Color.White,
                TextColor = Color.Gray
            };

            moreInfoTitleStack.Children.Add(labelMoreInfoTitle);
            moreInfoTitleStack.Children.Add(labelMoreInfo);

            MoreInfoStack.Children.Add(moreInfoTitleStack);

            // Appends the second, field-by-field section to the same MoreInfoStack.
            UIElements(item);
        }

        /// <summary>
        /// Builds one white, padded StackLayout with a bold heading ending in a colon, then adds a
        /// label and a 1-unit gray divider for each filled field, in a fixed order. It finishes
        /// with optional site and map buttons and adds the whole block to MoreInfoStack. For
        /// example, Parking "Free", City null and every other field empty give the heading, the
        /// Parking label and one divider.
        /// </summary>
        protected void UIElements(Articles item)
        {
            StackLayout moreInfoStack = new StackLayout()
            {
                BackgroundColor = Color.White,
                Padding = 15
            };

            Label labelMoreInfoTitle = new Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Text = AppResources.DestinationPageMoreInfoLabel+":",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black
            };

            moreInfoStack.Children.Add(labelMoreInfoTitle);

            // Each string-like field is skipped when null or when its ToString() is empty. A value
            // of only spaces is not empty here, so it still produces a label.
            if (item.Parking != null && item.Parking.ToString() != "")
            {
                Label labelMoreInfoParking = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageParking + item.Parking,
                    TextColor = Color.Gray
                };

                // A StackLayout with HeightRequest 1 and a divider colour serves as a horizontal
                // rule after each shown entry.
                StackLayout moreInfoNewLine1 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };

                moreInfoStack.Children.Add(labelMoreInfoParking);
                moreInfoStack.Children.Add(moreInfoNewLine1);
            }

            if (item.City != null && item.City.ToString() != "")
            {
                Label labelMoreInfoCity = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageCity + item.City,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine2 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(labelMoreInfoCity);
                moreInfoStack.Children.Add(moreInfoNewLine2);
            }

            if (item.Access != null && item.Access.ToString() != "")
            {
                Label labelMoreInfoAccess = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageAccess + item.Access,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine3 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };

                moreInfoStack.Children.Add(labelMoreInfoAccess);
                moreInfoStack.Children.Add(moreInfoNewLine3);
            }

            if (item.OpeningHours != null && item.OpeningHours.ToString() != "")
            {
                Label labelMoreInfoOpeningHours = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageOpeningHours + item.OpeningHours,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine4 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(labelMoreInfoOpeningHours);
                moreInfoStack.Children.Add(moreInfoNewLine4);
            }

            // UnescoMonument is an integer flag. Only the value 1 shows the entry, and the label
            // then combines two fixed resource strings instead of any field value.
            if (item.UnescoMonument == 1)
            {
                Label labelMoreInfoUnesco = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageUnescoMonument+" "+AppResources.CameraActivityNoNetworkYes,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine5 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };

                moreInfoStack.Children.Add(labelMoreInfoUnesco);
                moreInfoStack.Children.Add(moreInfoNewLine5);
            }

            // Unlike most fields, Type is joined to its prefix with a single space. For example, a
            // prefix P and a Type T give "P T".
            if (item.Type != null && item.Type.ToString() != "")
            {
                Label labelMoreInfoType = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageType+" "+item.Type,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine6 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(labelMoreInfoType);
                moreInfoStack.Children.Add(moreInfoNewLine6);
            }

            if (item.OtherNames != null && item.OtherNames.ToString() != "")
            {
                Label labelMoreInfoOther = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageOtherNames + item.OtherNames,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine7 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };

                moreInfoStack.Children.Add(labelMoreInfoOther);
                moreInfoStack.Children.Add(moreInfoNewLine7);
            }

            // XronologiaKataskeyhs follows the same null and empty rule and is appended to the
            // DestinationsInfoPageBuilt prefix.
            if (item.XronologiaKataskeyhs != null && item.XronologiaKataskeyhs.ToString() != "")
            {
                Label labelMoreInfoBuilt = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageBuilt + item.XronologiaKataskeyhs,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine8 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(labelMoreInfoBuilt);
                moreInfoStack.Children.Add(moreInfoNewLine8);
            }

            if (item.ProtectedBy != null && item.ProtectedBy.ToString() != "")
            {
                Label labelMoreInfoProtected = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageProtected + item.ProtectedBy,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine9 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(labelMoreInfoProtected);
                moreInfoStack.Children.Add(moreInfoNewLine9);
            }

            if (item.Metropolis != null && item.Metropolis.ToString() != "")
            {
                Label labelMoreInfoMetro = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageMetropolis + item.Metropolis,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine10 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(labelMoreInfoMetro);
                moreInfoStack.Children.Add(moreInfoNewLine10);
            }

            if (item.Destination != null && item.Destination.ToString() != "")
            {
                Label labelMoreInfoDestination = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageDestination + item.Destination,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine11 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(labelMoreInfoDestination);
                moreInfoStack.Children.Add(moreInfoNewLine11);
            }

            if (item.CelebratedOn != null && item.CelebratedOn.ToString() != "")
            {
                Label labelMoreInfoCelebrated = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageCelebratedOn + item.CelebratedOn,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine12 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(labelMoreInfoCelebrated);
                moreInfoStack.Children.Add(moreInfoNewLine12);
            }

            // Proskynhma works like UnescoMonument: only the value 1 shows the entry, and the text
            // is the resource string alone.
            if (item.Proskynhma == 1)
            {
                Label labelMoreInfoProskynhma = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageProskynhma,
                    TextColor = Color.Gray
                };

                StackLayout moreInfoNewLine13 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(labelMoreInfoProskynhma);
                moreInfoStack.Children.Add(moreInfoNewLine13);
            }

            // The site button is added only when URL has text. Its colour differs from the map
            // button below.
            if (item.URL != null && item.URL.ToString() != "")
            {
                Button moreInfoShowOnlyButton = new Button()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageShowSite,
                    TextColor = Color.White,
                    BackgroundColor = Colors.BluePurpleButton
                };

                // Connectivity is checked when the button is clicked, not when it is built. Going
                // offline after the page opens therefore gives the alert instead of navigation.
                moreInfoShowOnlyButton.Clicked += async (s, e) =>
                {
                    if (CrossConnectivity.Current.IsConnected == false)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        // The address is ServiceUris.PortalURL joined directly to item.URL with no
                        // separator, so item.URL is taken as relative to that portal. The title is
                        // passed along for the new page.
                        await Navigation.PushAsync(new DestinationsPage(ServiceUris.PortalURL + item.URL, item.Title));
                    }
                };

                StackLayout moreInfoNewLine14 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(moreInfoShowOnlyButton);
                moreInfoStack.Children.Add(moreInfoNewLine14);
            }

            // Both Latitude and Longtitude must be non-null and non-empty. If either is missing,
            // no map button is shown.
            if (item.Latitude != null && item.Latitude.ToString() != "" && item.Longtitude != null && item.Longtitude.ToString() != "")
            {
                Button moreInfoShowMapButton = new Button()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = AppResources.DestinationsInfoPageShowMap,
                    TextColor = Color.White,
                    BackgroundColor = Colors.BlueButton
                };

                moreInfoShowMapButton.Clicked += async (s, e) =>
                {
                    if (CrossConnectivity.Current.IsConnected == false)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        // The coordinates and title are passed to PlaceMap unchanged, with no
                        // parsing or range check here.
                        await Navigation.PushAsync(new PlaceMap(item.Latitude, item.Longtitude, item.Title));
                    }
                };

                StackLayout moreInfoNewLine15 = new StackLayout()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.LightGrayDivider
                };


                moreInfoStack.Children.Add(moreInfoShowMapButton);
                moreInfoStack.Children.Add(moreInfoNewLine15);
            }

            // Added even when no optional field is set, in which case the block holds only the
            // heading.
            MoreInfoStack.Children.Add(moreInfoStack);
        }

        /// <summary>
        /// When backToMaps is set, returning true marks the back press as handled, so the framework
        /// does not pop the page itself. NavigateToPage decides what happens instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (backToMaps)
            {
                // NavigateToPage is async void and is not awaited. This method returns true before
                // the map opens or the pop completes.
                NavigateToPage();

                return true;
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Opens the platform map page first and then pops this page, so the map is shown and this
        /// page is gone from the stack. Only Android and WinPhone have branches. On any other
        /// platform nothing happens after the back press was already reported as handled.
        /// </summary>
        async void NavigateToPage()
        {
            if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
            {
                DependencyService.Get<IPlatformMaps>().OpenMapPage();
                // The pop comes after OpenMapPage. Without it, this page would remain on the
                // Navigation stack underneath the map.
                await Navigation.PopAsync();
            }
            else if (Xamarin.Forms.Device.OS == TargetPlatform.WinPhone)
            {
                DependencyService.Get<IPlatformMaps>().OpenMapPage();
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Pushes a new SettingsPage onto this page's navigation stack.
        /// </summary>
        async void MenuSettingsButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingsPage());
        }

        /// <summary>
        /// Pushes a new LoginPage onto this page's navigation stack.
        /// </summary>
        async void MenuLoginButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginPage());
        }

        /// <summary>
        /// Used by the camera toolbar item on every platform. The camera opens only for a user with
        /// a stored name.
        /// </summary>
        async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {                       
            // Reads the "UserName" application setting from the app's SQLite database and takes
            // the string form of its Description.
            var UserName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();

            // An empty name is handled as not logged in: an alert is shown and the camera is not
            // opened.
            if (UserName != "")
            {
                // The camera is started through the platform IMediaCamera service, and this page
                // does not receive the resulting image here.
                DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
            else
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
            }
        }

        /// <summary>
        /// Pops every page above the root, returning straight to the first page of the stack.
        /// </summary>
        async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
    }
}
