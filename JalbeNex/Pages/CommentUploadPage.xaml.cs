/*
 * Lets a user write a text note for a tour point and send it to a web service, then return to the
 * previous page. The constructor builds the navigation controls. On platforms other than WinPhone
 * it adds a camera toolbar item and one shared tap recognizer on three bottom-menu layouts. On
 * WinPhone it adds home, map, camera and menu as toolbar items. Map and send actions check
 * connectivity first and show an alert when offline. The camera action needs a stored non-empty
 * user name.
 */
using System;

using Xamarin.Forms;
using SQLite.Net;
using System.Xml.Serialization;
using Xamarin.Forms.Xaml;
using Connectivity.Plugin;
using JalbeNex.Helpers;
using JalbeNex.Interfaces;
using JalbeNex.Resources;

namespace JalbeNex.Pages
{
    public partial class CommentUploadPage : ContentPage
    {
        /// <summary>
        /// The three IDs are captured by the send handler closure and passed to the note URI
        /// builder in the order tour, day, point, then text.
        /// </summary>
        public CommentUploadPage(string PointID, string TourID, string DayID)
        {
            InitializeComponent();

            // Platforms other than WinPhone get only a camera toolbar item here; home, map and
            // menu are reached by tapping the bottom-menu layouts.
            if (Device.OS != TargetPlatform.WinPhone)
            {
                var toolbaritemCamera = new ToolbarItem();
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

                // Only the icon path differs per platform: Android uses the bare name
                // "camera.png", while iOS and WinPhone use the Assets/menu path.
                Device.OnPlatform
                (iOS: () =>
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
                            }
                );

                this.ToolbarItems.Add(toolbaritemCamera);

                // click handler for bottom menu

                var tapGestureRecognizer = new TapGestureRecognizer();

                // One recognizer instance is shared by all three layouts, so the handler tells
                // them apart by the string form of each layout's BindingContext. A layout whose
                // context matches none of the three names does nothing.
                tapGestureRecognizer.Tapped += async (s, e) => {
                    var element = (StackLayout)s;

                    if (element.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        await Navigation.PopToRootAsync();
                    }
                    else if (element.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        // Opening the map requires a connection; when offline, the user sees an
                        // alert instead.
                        if (CrossConnectivity.Current.IsConnected == false)
                        {
                            await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                        }
                        else
                        {
                            // Map opening is delegated to a platform implementation resolved
                            // through DependencyService.
                            DependencyService.Get<IPlatformMaps>().OpenMapPage();
                        }
                    }
                    else if (element.BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        await Navigation.PushAsync(new MenuNavigationPage());
                    }


                };

                BottomMenuHomeButton.GestureRecognizers.Add(tapGestureRecognizer);

                BottomMenuMapButton.GestureRecognizers.Add(tapGestureRecognizer);

                BottomMenuMenuButton.GestureRecognizers.Add(tapGestureRecognizer);


            }
            else
            {

                // On WinPhone the home, map, camera and menu actions are added as toolbar items in
                // that order, each with an icon from Assets/menu.
                ToolbarItem toolbarItemHome = new ToolbarItem { Text = AppResources.BottomMenuHome };
                toolbarItemHome.Clicked += async (s, e) =>
                    {
                        await Navigation.PopToRootAsync();
                    };

                    toolbarItemHome.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");

                    this.ToolbarItems.Add(toolbarItemHome);

                    ToolbarItem toolbarItemMap = new ToolbarItem { Text = AppResources.BottomMenuMap };
                    
                    toolbarItemMap.Clicked += async (s, e) =>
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

                    toolbarItemMap.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");

                    this.ToolbarItems.Add(toolbarItemMap);


                    ToolbarItem toolbaritemCamera = new ToolbarItem { Text = AppResources.MenuCameraButtonText };
                    toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                    this.ToolbarItems.Add(toolbaritemCamera);



                    ToolbarItem toolbarItemMenu = new ToolbarItem { Text = AppResources.BottomMenuMenu};
                    toolbarItemMenu.Clicked += async (s, e) =>
                    {
                        await Navigation.PushAsync(new MenuNavigationPage());
                    };


                    toolbarItemMenu.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");
                    this.ToolbarItems.Add(toolbarItemMenu);

                    }
            // Click Handler for Cancel Button
            CancelButton.Clicked += CancelButton_Clicked;

            // Checks run in order: connectivity, then non-blank text, then the web call. A null
            // text counts as empty, and whitespace-only text is rejected with the no-comment
            // alert.
            SendButton.Clicked += async (sender, e) =>
                {
                    if (CrossConnectivity.Current.IsConnected == true)
                    {
                        if ((EditorEntry.Text ?? "").Trim() != "")
                        {
                            // The untrimmed editor text is sent, so surrounding whitespace is kept
                            // even though the blank check used the trimmed form.
                            string [] paras = {TourID, DayID.ToString(), PointID, EditorEntry.Text};
                            string result = "";
                            // Any exception from the web call is swallowed and leaves result as
                            // "", which then takes the failure branch.
                            try {
                                result = await DependencyService.Get<IRestWebService>().GetJsonString(Constants.AuthToken, ServiceUris.AddItineraryNoteuri(paras) );                            }
                            catch {}

                            // The reply is compared with a JSON string literal that includes its
                            // quote characters. Any other reply, including the empty one left by
                            // an exception, shows the failure alert and keeps the page open so the
                            // note can be sent again.
                            if (result == "\"success\"")
                            {
                                await DisplayAlert(AppResources.CommentsTitle, AppResources.CommentsSendAlertSuccess, AppResources.NoConnectivityAlertOK);
                                // The page is popped only after the success alert is dismissed, so
                                // the user sees the confirmation first.
                                await Navigation.PopAsync();
                            }
                            else
                            {
                                DisplayAlert(AppResources.CommentsTitle, AppResources.CommentsSendAlertFailed, AppResources.NoConnectivityAlertOK);
                            }
                        }
                        else
                        {
                            await DisplayAlert(AppResources.NoCommentAlertTitle, AppResources.NoCommentAlertMessage, AppResources.NoConnectivityAlertOK);
                        }
                    }
                    else
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                };

        }

        /// <summary>
        /// Leaves the page without sending, and the typed note is discarded.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }




        /// <summary>
        /// Camera capture is allowed only when the stored "UserName" setting has a non-empty
        /// Description; otherwise the anonymous-user alert is shown.
        /// </summary>
        private async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            
            string UserName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();
            if (UserName != "") { 
            // The capture itself is delegated to the platform camera service resolved through
            // DependencyService.
            DependencyService.Get<IMediaCamera>().GetCameraImage();
            } else
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
            }

        }

        /// <summary>
        /// Returns to the root page of the navigation stack, the same action as the home button and
        /// toolbar item above.
        /// </summary>
        private async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
        
    }
}
