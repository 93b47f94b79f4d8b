/*
 * Shows the detail page for one point of a saved tour day. It displays the point's image, title
 * and description, a block of optional facts, and actions to comment, mark the point as visited,
 * and open its web page or map. The constructor does all setup in one pass. It builds navigation
 * that differs by platform, fills the views declared in XAML from the Articles item, calls
 * UIElements to append the facts block, and wires the visited toggle to App.SQLiteDatabase. The
 * visited state is read and written with the same combined key taken from the tour. Actions that
 * need the network check CrossConnectivity first and show an alert when offline.
 */
using JalbeNex.Helpers;
using JalbeNex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeNex.Interfaces;
using JalbeNex.Resources;
using JalbeNex.Styles;
using Connectivity.Plugin;

namespace JalbeNex.Pages
{
    public partial class MySavedRoutesUserPageDayPointsInfo : ContentPage
    {

        /// <summary>
        /// Holds the article's ImageID. The constructor sets it and only the Android image source
        /// reads it; iOS and Windows Phone load ImageID_WP instead.
        /// </summary>
        string img = "";

        /// <summary>
        /// item and tour are dereferenced without null checks, so both must be non-null. DayID is
        /// only passed on to the comment upload page. InitializeComponent must run first so that
        /// named XAML views such as Eikona, MoreInfoStack and BeenHereButton exist before they are
        /// touched.
        /// </summary>
        public MySavedRoutesUserPageDayPointsInfo(Articles item, Tour tour, string DayID)
        {

            InitializeComponent();

            // Windows Phone gets every navigation action as a toolbar item. Other platforms get
            // only a camera toolbar item and use the XAML bottom-menu stacks for home, map and
            // menu.
            if (Device.OS != TargetPlatform.WinPhone)
            {

                // Created without text, so only the icon shows. Android loads the icon by bare
                // file name, while iOS uses the Assets/menu path.
                var toolbaritemCamera = new ToolbarItem
                {
                };

                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

                Device.OnPlatform(
                   iOS: () => { toolbaritemCamera.Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/camera.png"); },
                   Android: () => { toolbaritemCamera.Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("camera.png"); },
                   WinPhone: () => { toolbaritemCamera.Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/camera.png"); }
                   );

                ToolbarItems.Add(toolbaritemCamera);

                // One recognizer is shared by all three bottom-menu stacks, so the handler tells
                // them apart by the text of the tapped stack's BindingContext. A BindingContext
                // text matching none of the three names falls through and does nothing.
                var tapGestureRecognizer = new TapGestureRecognizer();

                tapGestureRecognizer.Tapped += async (s, e) => {

                    // The cast relies on the recognizer being attached only to StackLayouts, which
                    // holds for the three stacks registered below.
                    var clickedStack = (StackLayout)s;

                    if (clickedStack.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        await Navigation.PopToRootAsync();
                        return;
                    }

                    if (clickedStack.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        // Opening the map page needs a connection. An offline tap shows the
                        // localized no-connectivity alert and opens nothing.
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                        }
                        else
                        {
                            // Resolves the platform's IPlatformMaps implementation at tap time and
                            // lets it open the native map page.
                            DependencyService.Get<IPlatformMaps>().OpenMapPage();
                        }

                        return;
                    }


                    if (clickedStack.BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        // Pushes the menu onto the current navigation stack, so going back returns
                        // here. Home instead pops everything down to the root page.
                        await Navigation.PushAsync(new MenuNavigationPage());
                        return;
                    }

                };

                // A stack that is not registered here ignores taps.
                this.BottomMenuHomeButton.GestureRecognizers.Add(tapGestureRecognizer);
                this.BottomMenuMapButton.GestureRecognizers.Add(tapGestureRecognizer);
                this.BottomMenuMenuButton.GestureRecognizers.Add(tapGestureRecognizer);

            }
            else
            {
                // Four toolbar items with text and icon take over the bottom menu's roles. They
                // are added further down in home, map, camera, menu order.
                var toolbaritemHome = new ToolbarItem
                {
                    Text = AppResources.BottomMenuHome,
                    Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/home.png")
                };

                toolbaritemHome.Clicked += async (s, e) => {

                    await Navigation.PopToRootAsync();

                };

                var toolbaritemMaps = new ToolbarItem
                {
                    Text = AppResources.BottomMenuMap,
                    Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/map.png")
                };

                toolbaritemMaps.Clicked += async (s, e) => {

                    // Same offline guard as the bottom-menu map button: alert when disconnected,
                    // otherwise open the platform map page.
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        DependencyService.Get<IPlatformMaps>().OpenMapPage();
                    }

                };

                var toolbaritemCamera = new ToolbarItem
                {
                    Text = AppResources.MenuCameraButtonText,
                    Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/camera.png")
                };
                // Uses the same MenuCameraButton_Clicked handler as the other branch, so the
                // anonymous-user check applies on every platform.
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;


                var toolbaritemMenu = new ToolbarItem
                {
                    Text = AppResources.BottomMenuMenu,
                    Icon = (FileImageSource)Xamarin.Forms.ImageSource.FromFile("Assets/menu/menu.png")
                };

                toolbaritemMenu.Clicked += async (s, e) => {

                    await Navigation.PushAsync(new MenuNavigationPage());

                };

                ToolbarItems.Add(toolbaritemHome);
                ToolbarItems.Add(toolbaritemMaps);
                ToolbarItems.Add(toolbaritemCamera);
                ToolbarItems.Add(toolbaritemMenu);

            }

            img = item.ImageID;

            // A minimum width of 480 with AspectFit scales the image to fit its area without
            // cropping it.
            this.Eikona.MinimumWidthRequest = 480;
            this.Eikona.Aspect = Aspect.AspectFit;

            // Each platform reads a different field of the article. Android uses ImageID through
            // img, while iOS and Windows Phone use ImageID_WP.
            Device.OnPlatform(
                iOS: () => { Eikona.Source = ImageSource.FromFile(item.ImageID_WP); },
                Android: () => { Eikona.Source = ImageSource.FromFile(img); },
                WinPhone: () => { Eikona.Source = ImageSource.FromFile(item.ImageID_WP); }
                );

            this.FrameLabel.Text = item.Title;

            // Builds the white description block in code and adds it to MoreInfoStack before
            // UIElements runs. This sets their on-screen order: description first, then the facts
            // block.
            var infoStack = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = 15
            };

            // Trim removes leading and trailing whitespace from the localized heading text.
            var Heading = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Text = AppResources.DestinationsInfoPageDescription.Trim(),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,

            };

            var Description = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Text = item.Description,
                BackgroundColor = Color.White,
                TextColor = Color.Gray,

            };

            infoStack.Children.Add(Heading);
            infoStack.Children.Add(Description);

            // Adding the block here, before the UIElements call, places the description above the
            // facts.
            this.MoreInfoStack.Children.Add(infoStack);

            UIElements(item);

            // The comment page receives the article, tour and day identifiers, so an upload can be
            // tied to this point of this day.
            this.AddComment.Clicked += async (sender, e) =>
            {

                await Navigation.PushAsync(new CommentUploadPage(item.ArticleID, tour.TourID, DayID));

            };

            // A local captured by the click handler below. The handler overwrites it on each
            // toggle and then reloads the button image from it.
            string BeenHereImage = "";

            // Any exception from the lookup or from reading HasPassed is treated as not visited,
            // which gives the grey background and notbeenhere.png.
            try
            {
                // Reads HasPassed for the key stored on the tour. The click handler uses the same
                // key both to read and to write.
                int intval = App.SQLiteDatabase.GetUserSavedPoint(tour.TourIDLaguageCodeDayIDPointID).HasPassed;

                // A HasPassed value matching neither constant leaves the button color as it was
                // and BeenHereImage unchanged.
                if (intval == UserSavedPoints.Unknown)
                {
                    this.BeenHereButton.BackgroundColor = Colors.LabelGrey;
                    BeenHereImage = "notbeenhere.png";
                }
                else if (intval == UserSavedPoints.Known)
                {
                    this.BeenHereButton.BackgroundColor = Colors.GreenButton;
                    BeenHereImage = "beenhere.png";
                }

            }
            catch (Exception)
            {
                this.BeenHereButton.BackgroundColor = Colors.LabelGrey;
                BeenHereImage = "notbeenhere.png";
            }

            // All three platforms load the same file name chosen above.
            Device.OnPlatform(
                iOS: () => { BeenHereButton.Image = (FileImageSource)Xamarin.Forms.ImageSource.FromFile(BeenHereImage); },
                Android: () => { BeenHereButton.Image = (FileImageSource)Xamarin.Forms.ImageSource.FromFile(BeenHereImage); },
                WinPhone: () => { BeenHereButton.Image = (FileImageSource)Xamarin.Forms.ImageSource.FromFile(BeenHereImage); }
                );

            // Toggles the stored visited state. Each click re-reads HasPassed from the database
            // rather than relying on the button's look, stores the opposite constant, then updates
            // the color and image. Example: a stored Unknown becomes Known, with a green
            // background and beenhere.png. A second click stores Unknown again and restores grey
            // and notbeenhere.png.
            this.BeenHereButton.Clicked += (object sender, EventArgs e) =>
            {

                int intval = App.SQLiteDatabase.GetUserSavedPoint(tour.TourIDLaguageCodeDayIDPointID).HasPassed;

                if (intval == UserSavedPoints.Unknown)
                {
                    // The database is written before the view changes, so the next click reads the
                    // new value.
                    App.SQLiteDatabase.UpdateUserSavedPoints(tour.TourIDLaguageCodeDayIDPointID,
                                                                UserSavedPoints.Known);

                    this.BeenHereButton.BackgroundColor = Colors.GreenButton;
                    BeenHereImage = "beenhere.png";
                }
                else if (intval == UserSavedPoints.Known)
                {
                    App.SQLiteDatabase.UpdateUserSavedPoints(tour.TourIDLaguageCodeDayIDPointID,
                                                                UserSavedPoints.Unknown);

                    this.BeenHereButton.BackgroundColor = Colors.LabelGrey;
                    BeenHereImage = "notbeenhere.png";
                }

                // Reassigns the image, because changing the BeenHereImage string alone does not
                // change what the button shows.
                Device.OnPlatform(
                   iOS: () => { BeenHereButton.Image = (FileImageSource)Xamarin.Forms.ImageSource.FromFile(BeenHereImage); },
                   Android: () => { BeenHereButton.Image = (FileImageSource)Xamarin.Forms.ImageSource.FromFile(BeenHereImage); },
                   WinPhone: () => { BeenHereButton.Image = (FileImageSource)Xamarin.Forms.ImageSource.FromFile(BeenHereImage); }
                   );

            };
        }

        /// <summary>
        /// Appends one white block to MoreInfoStack. It starts with a bold heading, then adds a
        /// gray caption-plus-value label and a grey divider for each article field that has a
        /// value. Rows follow a fixed order. A field is skipped when null or when its text is
        /// empty, but whitespace-only text is not trimmed and still shows. Example: an article with
        /// only City and URL set yields five children: heading, city label, divider, show-site
        /// button, divider.
        /// </summary>
        protected void UIElements(Articles item)
        {

             //Modeled Stack
              var stack = new StackLayout
              {
                  BackgroundColor = Color.White,
                  Padding = 15
              };

              // The heading text is the localized label with a colon appended in code.
              var headingMore = new Label
              {
                  HorizontalOptions = LayoutOptions.Start,
                  VerticalOptions = LayoutOptions.End,
                  Text = AppResources.DestinationPageMoreInfoLabel + ":",
                  FontAttributes = FontAttributes.Bold,
                  TextColor = Color.Black,
              };

              stack.Children.Add(headingMore);

              // Null is checked first so ToString is never called on null. Comparing the ToString
              // result with the empty string lets the same test serve whatever type the property
              // has.
              if (item.Parking != null && item.Parking.ToString() != "")
              {

                  var ParkingContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageParking + item.Parking,
                      TextColor = Color.Gray
                  };

                  // Serves as a divider: an empty StackLayout 1 unit high with the light grey
                  // background, stretched across the block's width.
                  var ParkingLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(ParkingContent);
                  stack.Children.Add(ParkingLine);

              }

              if (item.City != null && item.City.ToString() != "")
              {

                  var CityContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageCity + item.City,
                      TextColor = Color.Gray
                  };

                  var CityLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(CityContent);
                  stack.Children.Add(CityLine);

              }

              if (item.Access != null && item.Access.ToString() != "")
              {

                  var AccessContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageAccess + item.Access,
                      TextColor = Color.Gray
                  };

                  var AccessLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(AccessContent);
                  stack.Children.Add(AccessLine);

              }

              if (item.OpeningHours != null && item.OpeningHours.ToString() != "")
              {

                  var OpeningHoursContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageOpeningHours + item.OpeningHours,
                      TextColor = Color.Gray
                  };

                  var OpeningHoursLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(OpeningHoursContent);
                  stack.Children.Add(OpeningHoursLine);

              }

              // Flag fields produce a row only when exactly 1, so 0 or any other number omits it.
              // The row is the caption, a space, and the localized yes text.
              if (item.UnescoMonument == 1)
              {

                  var UnescoContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageUnescoMonument + " " + AppResources.CameraActivityNoNetworkYes,
                      TextColor = Color.Gray
                  };

                  var UnescoLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(UnescoContent);
                  stack.Children.Add(UnescoLine);

              }

              // Unlike most rows, Type puts a space between caption and value. The other text rows
              // concatenate caption and value directly.
              if (item.Type != null && item.Type.ToString() != "")
              {

                  var TypeContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageType + " " + item.Type,
                      TextColor = Color.Gray
                  };

                  var TypeLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(TypeContent);
                  stack.Children.Add(TypeLine);

              }

              if (item.OtherNames != null && item.OtherNames.ToString() != "")
              {

                  var OtherNamesContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageOtherNames + item.OtherNames,
                      TextColor = Color.Gray
                  };

                  var OtherNamesLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(OtherNamesContent);
                  stack.Children.Add(OtherNamesLine);

              }

              // Shows XronologiaKataskeyhs with the built caption. Its local variables reuse the
              // OtherNames names but are new objects scoped to this block.
              if (item.XronologiaKataskeyhs != null && item.XronologiaKataskeyhs.ToString() != "")
              {

                  var OtherNamesContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageBuilt + item.XronologiaKataskeyhs,
                      TextColor = Color.Gray
                  };

                  var OtherNamesLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(OtherNamesContent);
                  stack.Children.Add(OtherNamesLine);
              }

              if (item.ProtectedBy != null && item.ProtectedBy.ToString() != "")
              {

                  var ProtectedByContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageProtected + item.ProtectedBy,
                      TextColor = Color.Gray
                  };

                  var ProtectedByLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(ProtectedByContent);
                  stack.Children.Add(ProtectedByLine);

              }

              if (item.Metropolis != null && item.Metropolis.ToString() != "")
              {

                  var MetropolisContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageMetropolis + item.Metropolis,
                      TextColor = Color.Gray
                  };

                  var MetropolisLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(MetropolisContent);
                  stack.Children.Add(MetropolisLine);
              }

              if (item.Destination != null && item.Destination.ToString() != "")
              {

                  var DestinationContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageDestination + item.Destination,
                      TextColor = Color.Gray
                  };

                  var DestinationLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(DestinationContent);
                  stack.Children.Add(DestinationLine);
              }

              if (item.CelebratedOn != null && item.CelebratedOn.ToString() != "")
              {

                  var CelebratedOnContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageCelebratedOn + item.CelebratedOn,
                      TextColor = Color.Gray
                  };

                  var CelebratedOnLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(CelebratedOnContent);
                  stack.Children.Add(CelebratedOnLine);

              }

              // Unlike the Unesco row, this row shows only the caption, with no value appended.
              if (item.Proskynhma == 1)
              {

                  var ProskynhmaContent = new Label
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageProskynhma,
                      TextColor = Color.Gray
                  };

                  var ProskynhmaLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(ProskynhmaContent);
                  stack.Children.Add(ProskynhmaLine);

              }

              // item.URL is appended to ServiceUris.PortalURL with no separator added, so any
              // slash between them must come from one of the two values.
              if (item.URL != null && item.URL.ToString() != "")
              {

                  var showSiteButton = new Button
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageShowSite,
                      TextColor = Color.White,
                      BackgroundColor = Colors.BluePurpleButton
                  };

                  // Connectivity is checked at click time, not when the button is built. The
                  // button therefore stays visible offline and only shows the alert when pressed.
                  showSiteButton.Clicked += async (sender, e) => {

                      if (!CrossConnectivity.Current.IsConnected)
                      {
                          await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                      }
                      else
                      {
                          await Navigation.PushAsync(new DestinationsPage(ServiceUris.PortalURL + item.URL, item.Title));
                      }

                  };

                  var showSiteLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(showSiteButton);
                  stack.Children.Add(showSiteLine);

              }

              // The map row needs both coordinates. If either one is null or empty, no map button
              // or divider is added.
              if (item.Latitude != null && item.Latitude.ToString() != "" && item.Longtitude != null && item.Longtitude.ToString() != "")
              {
                  var showMapButton = new Button
                  {
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      VerticalOptions = LayoutOptions.FillAndExpand,
                      Text = AppResources.DestinationsInfoPageShowMap,
                      TextColor = Color.White,
                      BackgroundColor = Colors.BlueButton
                  };

                  showMapButton.Clicked += async (sender, e) => {

                      if (!CrossConnectivity.Current.IsConnected)
                      {
                          await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                      }
                      else
                      {
                          // Passes the coordinates exactly as stored on the article, together with
                          // the title, to PlaceMap.
                          await Navigation.PushAsync(new PlaceMap(item.Latitude, item.Longtitude, item.Title));
                      }

                  };

                  var showMapLine = new StackLayout
                  {
                      HeightRequest = 1,
                      HorizontalOptions = LayoutOptions.FillAndExpand,
                      BackgroundColor = Colors.LightGrayDivider
                  };

                  stack.Children.Add(showMapButton);
                  stack.Children.Add(showMapLine);

              }

            // Added after the description block from the constructor, so the facts appear below
            // it.
            MoreInfoStack.Children.Add(stack);
        }

        /// <summary>
        /// Returns the base result unchanged, so the hardware back button keeps its default
        /// navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Requires a user name before opening the camera. The UserName application setting is read
        /// from SQLite, and an empty value shows the anonymous-user alert and stops. Otherwise the
        /// platform's IMediaCamera service is called, and what happens to the image is left to that
        /// service.
        /// </summary>
        async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {

            string userName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();

            if (userName == "")
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
                return;
            }

            DependencyService.Get<IMediaCamera>().GetCameraImage();
        }

        /// <summary>
        /// Pops every page down to the navigation root, the same action as the home toolbar item
        /// and the bottom-menu home stack.
        /// </summary>
        async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
    }

}
