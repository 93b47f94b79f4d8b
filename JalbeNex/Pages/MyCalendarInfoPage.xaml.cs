/*
 * Builds the detail page for one calendar event. The constructor first sets up the bottom menu for
 * the platform, then loads the event's picture for the platform, and last calls UIElements, which
 * fills the title and appends the date, description and optional detail rows to MoreInfoStack. On
 * platforms other than Windows Phone the home, map and menu entries are XAML stack layouts sharing
 * one tap handler, and only the camera is a toolbar item; on Windows Phone all four are toolbar
 * items. The map entry and the website, site and map buttons check connectivity before they open
 * anything, and the camera requires a stored user name.
 */
using Connectivity.Plugin;
using JalbeNex.Helpers;
using JalbeNex.Interfaces;
using JalbeNex.Models;
using JalbeNex.Resources;
using System;
using System.IO;
using Xamarin.Forms;


namespace JalbeNex.Pages
{
    public partial class MyCalendarInfoPage : ContentPage
    {

        /// <summary>
        /// CalendarEvent must not be null, since it is read below without a check. The order of
        /// steps matters: InitializeComponent comes first so the XAML-named views used afterwards
        /// exist, and UIElements comes last.
        /// </summary>
        public MyCalendarInfoPage(Event CalendarEvent)
        {
            // Creates the views declared in XAML, such as BottomMenuHomeButton, Eikona and
            // MoreInfoStack, which the rest of the constructor uses.
            InitializeComponent();

            // Outside Windows Phone, the camera is the only toolbar item; home, map and menu are
            // taps on the XAML stack layouts.
            if (Device.OS != TargetPlatform.WinPhone)
            {
                var BottomMenuCameraButton = new ToolbarItem();
                BottomMenuCameraButton.Clicked += MenuCameraButton_Clicked;
                // The icon path differs by platform: Android takes the bare file name, while iOS
                // and Windows Phone take the Assets/menu path. Device.OnPlatform runs only the
                // action for the current platform.
                Device.OnPlatform(iOS: () => { BottomMenuCameraButton.Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/camera.png"); },
                                Android: () => { BottomMenuCameraButton.Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("camera.png"); },
                                WinPhone: () => { BottomMenuCameraButton.Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/camera.png"); });
                ToolbarItems.Add(BottomMenuCameraButton);

                // One recognizer is shared by three layouts, and the handler tells them apart by
                // the text of their BindingContext. Each layout therefore needs a BindingContext
                // set to one of the three strings compared below. A layout with any other value
                // does nothing on tap.
                var BottomMenuHomeButtonClick = new TapGestureRecognizer();
                BottomMenuHomeButtonClick.Tapped += async (s, e) =>
                {
                    StackLayout st = (StackLayout)s;
                    if (st.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        // Returns to the first page of the navigation stack.
                        await Navigation.PopToRootAsync();
                    }
                    else if (st.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        // When offline, only the alert is shown and the map is not opened.
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                        }
                        else
                        {
                            // Resolves the platform's IPlatformMaps through DependencyService, so
                            // a platform implementation must be registered for this call to work.
                            DependencyService.Get<IPlatformMaps>().OpenMapPage();
                        }

                    }
                    else if (st.BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        await Navigation.PushAsync(new MenuNavigationPage());
                    }
                };
                BottomMenuHomeButton.GestureRecognizers.Add(BottomMenuHomeButtonClick);
                BottomMenuMapButton.GestureRecognizers.Add(BottomMenuHomeButtonClick);
                BottomMenuMenuButton.GestureRecognizers.Add(BottomMenuHomeButtonClick);
            }
            else
            {
                // From here to the end of this block, these locals hide the XAML fields of the
                // same names, so BottomMenuHomeButton and the others refer to new ToolbarItems,
                // not to the XAML stack layouts.
                var BottomMenuHomeButton = new ToolbarItem
                {
                    Text = AppResources.BottomMenuHome
                };
                BottomMenuHomeButton.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                };

                var BottomMenuMapButton = new ToolbarItem
                {
                    Text = AppResources.BottomMenuMap
                };
                // Does the same as the map tap handler above: an alert when offline, otherwise the
                // platform map page.
                BottomMenuMapButton.Clicked += async (s, e) =>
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

                var BottomMenuCameraButton = new ToolbarItem()
                {
                    Text = AppResources.MenuCameraButtonText
                };
                // Shares MenuCameraButton_Clicked with the camera item added on the other
                // platforms, so the user-name check applies everywhere.
                BottomMenuCameraButton.Clicked += MenuCameraButton_Clicked;

                var BottomMenuMenuButton = new ToolbarItem
                {
                    Text = AppResources.BottomMenuMenu
                };
                BottomMenuMenuButton.Clicked += async (s, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };

                // On this platform all four icons come from the Assets/menu folder.
                BottomMenuHomeButton.Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/home.png");
                BottomMenuMapButton.Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/map.png");
                BottomMenuCameraButton.Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/camera.png");
                BottomMenuMenuButton.Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/menu.png");

                // The order of these Add calls sets the toolbar order: home, map, camera, menu.
                ToolbarItems.Add(BottomMenuHomeButton);
                ToolbarItems.Add(BottomMenuMapButton);
                ToolbarItems.Add(BottomMenuCameraButton);
                ToolbarItems.Add(BottomMenuMenuButton);
            }



            // Only Android and Windows Phone set the picture here. On any other platform Eikona
            // keeps whatever its XAML sets.
            if (Device.OS == TargetPlatform.Android)
            {
                // A null UserID also passes this test, because null differs from "". A non-empty
                // UserID loads the bytes stored under ImageID with ".jpg" appended (an ImageID of
                // "42" reads "42.jpg"). An empty UserID passes ImageID itself as a file name.
                if (CalendarEvent.UserID != "")
                {
                    byte[] imagebyte = DependencyService.Get<IApplicationImages>().GetLocalImage(CalendarEvent.ImageID + ".jpg");

                    Device.OnPlatform(iOS: () =>
                    {
                        Eikona.Source = ImageSource.FromFile("");
                    },
                    Android: () =>
                    {
                        // The factory opens a new MemoryStream over the same byte array on each
                        // call, so the image can be loaded again without reusing a spent stream.
                        Eikona.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                    },
                    WinPhone: () =>
                    {
                        Eikona.Source = ImageSource.FromFile("Assets/" + CalendarEvent.MainImage);
                    });
                }
                else
                {
                    Device.OnPlatform(iOS: () =>
                    {
                        Eikona.Source = ImageSource.FromFile("");
                    },
                    Android: () =>
                    {
                        Eikona.Source = ImageSource.FromFile(CalendarEvent.ImageID);
                    },
                    WinPhone: () =>
                    {
                        Eikona.Source = ImageSource.FromFile("Assets/" + CalendarEvent.MainImage);
                    });
                }
            }
            else if (Device.OS == TargetPlatform.WinPhone)
            {
                // Reading the picture here is asynchronous, so the work is handed to
                // ReturnImage_WindowsPhone. The constructor does not wait for it, and UIElements
                // runs before the picture is set.
                if (CalendarEvent.UserID != "")
                {
                    ReturnImage_WindowsPhone(CalendarEvent);
                }
                else
                {
                    Device.OnPlatform(iOS: () =>
                    {
                        Eikona.Source = ImageSource.FromFile("");
                    },
                    Android: () =>
                    {
                        Eikona.Source = ImageSource.FromFile(CalendarEvent.ImageID);
                    },
                    WinPhone: () =>
                    {
                        // This path takes MainImage under Assets/SavedImages, while the Android
                        // branch uses ImageID as the file name.
                        Eikona.Source = ImageSource.FromFile("Assets/SavedImages/" + CalendarEvent.MainImage);
                    });
                }
            }

            UIElements(CalendarEvent);
        }

        /// <summary>
        /// Being async void, the constructor cannot await this method. Eikona.Source is set only
        /// after GetLocalImage_WindowsPhone returns the bytes for ImageID + ".jpg".
        /// </summary>
        public async void ReturnImage_WindowsPhone(Event CalendarEvent)
        {
            byte[] imagebyte = await DependencyService.Get<IApplicationImages>().GetLocalImage_WindowsPhone(CalendarEvent.ImageID + ".jpg");


            Device.OnPlatform(iOS: () =>
            {
                Eikona.Source = ImageSource.FromFile("");
            },
            Android: () =>
            {
                // Each load wraps the awaited bytes in a fresh MemoryStream, the same way as the
                // Android branch in the constructor.
                Eikona.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
            },
            WinPhone: () =>
            {
                Eikona.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
            });
        }

        /// <summary>
        /// Fills EventTitleLabel and adds three stacks to MoreInfoStack: dates, description, then
        /// more info. Because it appends and never clears, a second call would show every block
        /// twice.
        /// </summary>
        private void UIElements(Event CalendarEvent)
        {
            EventTitleLabel.Text = CalendarEvent.Title;

            var CalendarStack = new StackLayout();
            CalendarStack.BackgroundColor = Color.White;
            CalendarStack.Padding = 15;

            var CalendarEventDateLabel = new Label();
            CalendarEventDateLabel.HorizontalOptions = LayoutOptions.Start;
            CalendarEventDateLabel.VerticalOptions = LayoutOptions.End;
            // DateStart and DateEnd must match dd/MM/yyyy exactly, with a two-digit day and month
            // and a four-digit year; otherwise ParseExact throws a FormatException and the page is
            // not built. The output uses the abbreviated month name of the current culture,
            // because ToString is given no culture.
            CalendarEventDateLabel.Text = AppResources.FromWord + ": " +  DateTime.ParseExact(CalendarEvent.DateStart, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dd MMM yyyy") + " " + AppResources.ToWord + ":" + DateTime.ParseExact(CalendarEvent.DateEnd, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dd MMM yyyy");
            CalendarEventDateLabel.FontAttributes = FontAttributes.Bold;
            CalendarEventDateLabel.TextColor = Color.Black;
            CalendarStack.Children.Add(CalendarEventDateLabel);

            var CalendarDescriptionStack = new StackLayout();
            CalendarDescriptionStack.BackgroundColor = Color.White;
            CalendarDescriptionStack.Padding = 15;

            var CalendarDescriptionLabel = new Label();
            CalendarDescriptionLabel.HorizontalOptions = LayoutOptions.Start;
            CalendarDescriptionLabel.VerticalOptions = LayoutOptions.End;
            // The heading reuses the resource string of the destinations info page.
            CalendarDescriptionLabel.Text = AppResources.DestinationsInfoPageDescription;
            CalendarDescriptionLabel.FontAttributes = FontAttributes.Bold;
            CalendarDescriptionLabel.TextColor = Color.Black;

            var CalendarContentLabel = new Label();
            CalendarContentLabel.HorizontalOptions = LayoutOptions.Start;
            CalendarContentLabel.VerticalOptions = LayoutOptions.End;
            CalendarContentLabel.Text = CalendarEvent.Description;
            CalendarContentLabel.BackgroundColor = Color.White;
            CalendarContentLabel.TextColor = Color.Gray;

            // The heading is added before the description text, so it sits above it.
            CalendarDescriptionStack.Children.Add(CalendarDescriptionLabel);
            CalendarDescriptionStack.Children.Add(CalendarContentLabel);

            // Each of the website, site and map button blocks below gets a separator of its own,
            // since a view can stand in a layout only once.
            StackLayout CalendarSeperatorLine()
            {
                // A one-unit-high stack that fills the width and has the divider colour draws the
                // horizontal rule.
                var SeperatorLine = new StackLayout();
                SeperatorLine.HeightRequest = 1;
                SeperatorLine.HorizontalOptions = LayoutOptions.FillAndExpand;
                SeperatorLine.BackgroundColor = Styles.Colors.LightGrayDivider;
                return SeperatorLine;
            }

            // The date and description stacks go in first so they sit above the more-info block
            // added at the end.
            MoreInfoStack.Children.Add(CalendarStack);
            MoreInfoStack.Children.Add(CalendarDescriptionStack);

            var MoreInfoDestinationLabel = new StackLayout();
            MoreInfoDestinationLabel.BackgroundColor = Color.White;
            MoreInfoDestinationLabel.Padding = 15;

            var MoreInfoLabel = new Label();
            MoreInfoLabel.HorizontalOptions = LayoutOptions.Start;
            MoreInfoLabel.VerticalOptions = LayoutOptions.End;
            MoreInfoLabel.Text = AppResources.DestinationPageMoreInfoLabel;
            MoreInfoLabel.FontAttributes = FontAttributes.Bold;
            MoreInfoLabel.TextColor = Color.Black;

            // The "more info" heading is always added; the rows below it are added only when their
            // data is present.
            MoreInfoDestinationLabel.Children.Add(MoreInfoLabel);

            // Shown only when Destination is non-null and its text is non-empty. The resource
            // prefix and the value are joined with no space added.
            if (CalendarEvent.Destination != null && CalendarEvent.Destination.ToString() != "")
            {
                var CalendarEventDestination = new Label();
                CalendarEventDestination.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventDestination.VerticalOptions = LayoutOptions.FillAndExpand;
                CalendarEventDestination.Text = AppResources.DestinationsInfoPageDestination + CalendarEvent.Destination;
                CalendarEventDestination.TextColor = Color.Gray;

                // This divider is built inline but looks the same as CalendarSeperatorLine; each
                // optional row adds its own divider.
                var CalendarEventDestinationBorder = new StackLayout();
                CalendarEventDestinationBorder.HeightRequest = 1;
                CalendarEventDestinationBorder.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventDestinationBorder.BackgroundColor = Styles.Colors.LightGrayDivider;

                MoreInfoDestinationLabel.Children.Add(CalendarEventDestination);
                MoreInfoDestinationLabel.Children.Add(CalendarEventDestinationBorder);
            }
            // Type follows the same rule as Destination: it is shown only when non-null and its
            // text is non-empty.
            if (CalendarEvent.Type != null && CalendarEvent.Type.ToString() != "")
            {
                var CalendarEventType = new Label();
                CalendarEventType.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventType.VerticalOptions = LayoutOptions.FillAndExpand;
                CalendarEventType.Text = AppResources.DestinationsInfoPageType + CalendarEvent.Type;
                CalendarEventType.TextColor = Color.Gray;

                var CalendarEventTypeBorder = new StackLayout();
                CalendarEventTypeBorder.HeightRequest = 1;
                CalendarEventTypeBorder.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventTypeBorder.BackgroundColor = Styles.Colors.LightGrayDivider;

                MoreInfoDestinationLabel.Children.Add(CalendarEventType);
                MoreInfoDestinationLabel.Children.Add(CalendarEventTypeBorder);
            }

            // Only a value of exactly 1 shows this row; 0, 2 or any other value hides it. The row
            // shows only the resource text, not the value itself.
            if (CalendarEvent.Periodic == 1)
            {
                var CalendarEventPeriodic = new Label();
                CalendarEventPeriodic.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventPeriodic.VerticalOptions = LayoutOptions.FillAndExpand;
                CalendarEventPeriodic.Text = AppResources.DestinationsInfoPagePeriodic;
                CalendarEventPeriodic.TextColor = Color.Gray;

                var CalendarEventPeriodicBorder = new StackLayout();
                CalendarEventPeriodicBorder.HeightRequest = 1;
                CalendarEventPeriodicBorder.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventPeriodicBorder.BackgroundColor = Styles.Colors.LightGrayDivider;

                MoreInfoDestinationLabel.Children.Add(CalendarEventPeriodic);
                MoreInfoDestinationLabel.Children.Add(CalendarEventPeriodicBorder);
            }

            // Organiser is shown under the same non-null, non-empty rule, with its resource prefix
            // joined directly.
            if (CalendarEvent.Organiser != null && CalendarEvent.Organiser.ToString() != "")
            {
                var CalendarEventOrganizer = new Label();
                CalendarEventOrganizer.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventOrganizer.VerticalOptions = LayoutOptions.FillAndExpand;
                CalendarEventOrganizer.Text = AppResources.DestinationsInfoPageOrganizer + CalendarEvent.Organiser;
                CalendarEventOrganizer.TextColor = Color.Gray;

                var CalendarEventOrganizerBorder = new StackLayout();
                CalendarEventOrganizerBorder.HeightRequest = 1;
                CalendarEventOrganizerBorder.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventOrganizerBorder.BackgroundColor = Styles.Colors.LightGrayDivider;

                MoreInfoDestinationLabel.Children.Add(CalendarEventOrganizer);
                MoreInfoDestinationLabel.Children.Add(CalendarEventOrganizerBorder);
            }

            // OrganiserWebsite goes to DestinationsPage as it stands, unlike URL below, which has
            // ServiceUris.PortalURL put in front of it.
            if (CalendarEvent.OrganiserWebsite != null && CalendarEvent.OrganiserWebsite.ToString() != "")
            {
                var CalendarEventOrganizerWebsite = new Button();
                CalendarEventOrganizerWebsite.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventOrganizerWebsite.VerticalOptions = LayoutOptions.FillAndExpand;
                CalendarEventOrganizerWebsite.Text = AppResources.DestinationsInfoPageOrganizerURL;
                CalendarEventOrganizerWebsite.TextColor = Color.White;
                CalendarEventOrganizerWebsite.BackgroundColor = Styles.Colors.BluePurpleButton;
                // The handler captures CalendarEvent, so the values it passes are read when the
                // button is clicked.
                CalendarEventOrganizerWebsite.Clicked += async (s, e) =>
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        await Navigation.PushAsync(new DestinationsPage(CalendarEvent.OrganiserWebsite, CalendarEvent.Title));
                    }
                };

                MoreInfoDestinationLabel.Children.Add(CalendarEventOrganizerWebsite);
                MoreInfoDestinationLabel.Children.Add(CalendarSeperatorLine());
            }

            // URL is appended to ServiceUris.PortalURL, so it has to hold the part that follows
            // the portal address.
            if (CalendarEvent.URL != null && CalendarEvent.URL.ToString() != "")
            {
                var CalendarEventURL = new Button();
                CalendarEventURL.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventURL.VerticalOptions = LayoutOptions.FillAndExpand;
                CalendarEventURL.Text = AppResources.DestinationsInfoPageShowSite;
                CalendarEventURL.TextColor = Color.White;
                CalendarEventURL.BackgroundColor = Styles.Colors.GreenButton;
                CalendarEventURL.Clicked += async (s, e) =>
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        await Navigation.PushAsync(new DestinationsPage(ServiceUris.PortalURL + CalendarEvent.URL, CalendarEvent.Title));
                    }
                };

                MoreInfoDestinationLabel.Children.Add(CalendarEventURL);
                MoreInfoDestinationLabel.Children.Add(CalendarSeperatorLine());
            }

            // The map button needs both Latitude and Longtitude to be non-null and non-empty as
            // text; if either is missing, no button is added.
            if (CalendarEvent.Latitude != null && (CalendarEvent.Latitude).ToString() != "" && CalendarEvent.Longtitude != null && (CalendarEvent.Longtitude).ToString() != "")
            {
                var CalendarEventMap = new Button();
                CalendarEventMap.HorizontalOptions = LayoutOptions.FillAndExpand;
                CalendarEventMap.VerticalOptions = LayoutOptions.FillAndExpand;
                CalendarEventMap.Text = AppResources.DestinationsInfoPageShowMap;
                CalendarEventMap.TextColor = Color.White;
                CalendarEventMap.BackgroundColor = Styles.Colors.BlueButton;
                CalendarEventMap.Clicked += async (s, e) =>
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        // The coordinates go to PlaceMap as they are, with no parsing or range
                        // check here.
                        await Navigation.PushAsync(new PlaceMap(CalendarEvent.Latitude, CalendarEvent.Longtitude, CalendarEvent.Title));
                    }
                };

                MoreInfoDestinationLabel.Children.Add(CalendarEventMap);
                MoreInfoDestinationLabel.Children.Add(CalendarSeperatorLine());
            }

            // Added last, even when no optional row qualified; in that case only the "more info"
            // heading shows.
            MoreInfoStack.Children.Add(MoreInfoDestinationLabel);
        }
        /// <summary>
        /// Only defers to the base class and returns its result, so back navigation works as it
        /// does by default.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        /// <summary>
        /// Pushes a new SettingsPage onto this page's navigation stack.
        /// </summary>
        private async void MenuSettingsButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingsPage());
        }

        /// <summary>
        /// Pushes a new LoginPage onto this page's navigation stack.
        /// </summary>
        private async void MenuLoginButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginPage());
        }

        /// <summary>
        /// A stored "UserName" setting that is not empty opens the camera; an empty one shows the
        /// anonymous-user alert. GetApplicationSetting must return a record whose Description is
        /// not null, or ToString throws before the check is reached.
        /// </summary>
        private async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            string CurrentUser = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();

            if (CurrentUser != string.Empty)
            {
                // The call is not awaited, and nothing it returns is used here.
                DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
            else
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
            }
        }


        /// <summary>
        /// Does the same as the other home handlers: returns to the root page.
        /// </summary>
        private async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
    }
}
