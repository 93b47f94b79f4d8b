/*
 * Builds the sign-in screen: it wires the platform-specific navigation controls, the
 * email/password login and the social login buttons, and creates a translucent loading overlay.
 * Every handler shares the `stack` overlay, showing it while work runs and hiding it afterwards.
 * An email login sends the encoded credentials to the user service, then fetches the portrait path
 * and stores the image locally. It then writes the user's details as application settings through
 * `App.SQLiteDatabase` and returns to the root page. The camera action reads the stored "UserName"
 * setting back to tell a signed-in user from an anonymous one.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Threading.Tasks;
using JalbeNex.Helpers;
using JalbeNex.Resources;

using Connectivity.Plugin;

namespace JalbeNex.Pages
{
	public partial class LoginPage : ContentPage
	{
        /// <summary>
        /// Semi-transparent busy overlay placed over the page's content; hidden until a handler
        /// sets `IsVisible` to true.
        /// </summary>
        private Grid stack;
        private ActivityIndicator activityIndicator;
        public static JalbeNex.Models.OAuthSettings OAuthSetting;

        public LoginPage()
		{
            // Must run before the code below, because the named XAML elements (the bottom menu
            // buttons, the login controls and `newGrid`) are null until it does.
            InitializeComponent();

            #region Platform specific code
            // Windows Phone gets four toolbar items. Other platforms get a single camera toolbar
            // item plus the tappable bottom menu defined in the page layout.
            if (Device.OS != TargetPlatform.WinPhone)
            {
                #region Camera toolbar item and bottom menu
                var toolbaritemCamera = new ToolbarItem();

                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

                Device.OnPlatform(
                    iOS: () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"); },
                    Android: () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png"); },
                    WinPhone: () => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"); }
                    );


                this.ToolbarItems.Add(toolbaritemCamera);


                // One recognizer instance serves all three bottom buttons. The handler works out
                // which button was tapped from the sender's `BindingContext` text.
                var tapGesturerecognizer = new TapGestureRecognizer();
                tapGesturerecognizer.Tapped += async (s, e) =>
                {
                    // The cast requires each tapped element to be a `StackLayout`. A
                    // `BindingContext` other than the three names below makes the tap do nothing.
                    StackLayout tappedItem = (StackLayout)s;

                    if (tappedItem.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        await Navigation.PopToRootAsync();
                    }
                    else if (tappedItem.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        // The map is opened only when a network connection is reported. Otherwise
                        // an alert is shown and the map is not opened.
                        if (CrossConnectivity.Current.IsConnected == false)
                        {
                            await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                        }
                        else
                        {
                            DependencyService.Get<Interfaces.IPlatformMaps>().OpenMapPage();
                        }
                    }
                    else if (tappedItem.BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        await Navigation.PushAsync(new MenuNavigationPage());
                    }

                };

                this.BottomMenuHomeButton.GestureRecognizers.Add(tapGesturerecognizer);
                this.BottomMenuMapButton.GestureRecognizers.Add(tapGesturerecognizer);
                this.BottomMenuMenuButton.GestureRecognizers.Add(tapGesturerecognizer);
                #endregion
            }
            else
            {
                #region Win Phone toolbar items
                var toolbaritemHome = new ToolbarItem();
                toolbaritemHome.Text = AppResources.BottomMenuHome;
                toolbaritemHome.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                };

                var toolbaritemMap = new ToolbarItem();
                toolbaritemMap.Text = AppResources.BottomMenuMap;
                toolbaritemMap.Clicked += async (s, e) =>
                {
                    if (CrossConnectivity.Current.IsConnected == false)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        DependencyService.Get<Interfaces.IPlatformMaps>().OpenMapPage();
                    }
                };

                var toolbaritemMenu = new ToolbarItem();
                // On this platform the camera action is a toolbar item. It reuses the same handler
                // as the camera icon on other platforms.
                toolbaritemMenu.Text = AppResources.MenuCameraButtonText;
                toolbaritemMenu.Clicked += MenuCameraButton_Clicked;

                var toolbaritemAbout = new ToolbarItem();
                toolbaritemAbout.Text = AppResources.BottomMenuMenu;
                toolbaritemAbout.Clicked += async (s, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };

                toolbaritemHome.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
                toolbaritemMap.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
                toolbaritemMenu.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                toolbaritemAbout.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");


                this.ToolbarItems.Add(toolbaritemHome);
                this.ToolbarItems.Add(toolbaritemMap);
                this.ToolbarItems.Add(toolbaritemMenu);
                this.ToolbarItems.Add(toolbaritemAbout);
                #endregion
            }
            #endregion

            // The handlers for the login, account and social buttons are attached once, here. Each
            // new page instance gets its own set.
            LoginButton.Clicked += LoginButton_Clicked;
            ForgotMyPasswordButton.Clicked += ForgotMyPasswordButton_Clicked; ;
            CreateAccountButton.Clicked += CreateAccountButton_Clicked;
            FBLoginButton.Clicked += FBLoginButton_Clicked;
            GoogleLoginButton.Clicked += GoogleLoginButton_Clicked;

            Device.OnPlatform(
                    WinPhone: () => { this.FBLoginButton.Image = (FileImageSource)ImageSource.FromFile("fbicon.png"); },
                    Android: () => { this.FBLoginButton.Image = (FileImageSource)ImageSource.FromFile("fbicon.png"); },
                    iOS: () => { this.FBLoginButton.Image = (FileImageSource)ImageSource.FromFile("fbicon.png"); }
                );

            Device.OnPlatform(
                    WinPhone: () => { this.GoogleLoginButton.Image = (FileImageSource)ImageSource.FromFile("googleicon.png"); },
                    Android: () => { this.GoogleLoginButton.Image = (FileImageSource)ImageSource.FromFile("googleicon.png"); },
                    iOS: () => { this.GoogleLoginButton.Image = (FileImageSource)ImageSource.FromFile("googleicon.png"); }
                );


            #region Loading Stuff
            // The spinner is always running, so toggling `stack.IsVisible` is all that is needed
            // to show or hide the busy state.
            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                Color = Color.White,
                HeightRequest = 50
            };

            stack = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black,
                Opacity = 0.5,
                IsVisible = false
            };

            stack.Children.Add(activityIndicator);

            // The overlay is added as the last child of `newGrid`, so it draws on top of the
            // earlier children and covers the form while visible.
            this.newGrid.Children.Add(stack);
            #endregion

        }

        /// <summary>
        /// The platform implementation takes over the Facebook sign-in. This page does not show the
        /// overlay and does not handle any result from the call.
        /// </summary>
        private void FBLoginButton_Clicked(object sender, EventArgs e)
        {
            // call for signin the user
            DependencyService.Get<Interfaces.ISocialAuthentication>().SocialLogin(Helpers.Enums.CreateAccountType.Facebook);
        }

        private void GoogleLoginButton_Clicked(object sender, EventArgs e)
        {
            // google sign in user
            DependencyService.Get<Interfaces.ISocialAuthentication>().SocialLogin(Helpers.Enums.CreateAccountType.Google);
        }

        /// <summary>
        /// The overlay stays up only until the push finishes; it is hidden again once the new page
        /// has been placed on the stack.
        /// </summary>
        private async void CreateAccountButton_Clicked(object sender, EventArgs e)
        {
            this.stack.IsVisible = true;

            await this.Navigation.PushAsync(new CreateAccountPage());

            this.stack.IsVisible = false;
        }

        private async void ForgotMyPasswordButton_Clicked(object sender, EventArgs e)
        {
            this.stack.IsVisible = true;


            await this.Navigation.PushAsync(new ResetPasswordPage());

            this.stack.IsVisible = false;
        }

        /// <summary>
        /// Checks the input in order: empty fields, then email format, then the remote login. Each
        /// failure path hides the overlay before returning.
        /// </summary>
        private async void LoginButton_Clicked(object sender, EventArgs e)
        {
            this.stack.IsVisible = true;
            // Yields control back to the UI loop so the overlay can render before the validation
            // and network calls continue.
            await Task.Yield();

            // A null or empty email or password stops here with an alert. Whitespace-only text
            // passes this check and goes on to the email format test.
            if (this.UsernameEntry.Text == null || this.PasswordEntry.Text == null || this.UsernameEntry.Text == "" || this.PasswordEntry.Text == "")
            {
                await DisplayAlert(AppResources.LoginPageEmptyEntryAlertTitle, AppResources.LoginPageEmptyEntryAlertMessage, AppResources.LoginPageEmptyEntryAlertOK);
                this.stack.IsVisible = false;
            }
            else
            {
                if (Validation.MailIsValid(this.UsernameEntry.Text) == false)
                {
                    await DisplayAlert(AppResources.LoginPageInvalidMailAlertTitle, AppResources.LoginPageInvalidMailAlertMessage, AppResources.LoginPageInvalidMailAlertOK);
                    this.stack.IsVisible = false;
                }
                else
                {
                    string strCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", this.UsernameEntry.Text, this.PasswordEntry.Text)));

                    // The company id and the entered email are passed to `ServiceUris.UserUri` to
                    // build the user lookup address.
                    string[] url = new string[] { Constants.CompanyID, this.UsernameEntry.Text };
                               
                    string requestResult = "";
                    string userPortraitUrl = "";
                    List<Models.ApplicationSettings> appSettings = new List<Models.ApplicationSettings>();
                    bool setApplicationSettings = false;
                    try
                    {
                        // Any exception from the request, from JSON parsing, or from the portrait
                        // steps below jumps to the catch block. In that case no settings are
                        // written.
                        requestResult = await DependencyService.Get<Interfaces.IRestWebService>().GetJsonString(strCredentials, ServiceUris.UserUri(url));                       
                        var requestResultObject = JObject.Parse(requestResult);
                        // The login counts as successful when the response's "exception" token is
                        // missing or empty. Any other value is treated as a rejected login.
                        if ((string)requestResultObject.SelectToken("exception") == null || (string)requestResultObject.SelectToken("exception") == "")
                        {
                            // The portrait lookup uses the "userId" from the first response and
                            // the same credentials.
                            userPortraitUrl = await DependencyService.Get<Interfaces.IRestWebService>().GetJsonString(strCredentials, ServiceUris.UserPortraitUri((string)requestResultObject.SelectToken("userId")));
                            
                            if (userPortraitUrl != "")
                            {
                                // The response is a quoted string, so quotes become spaces and are
                                // trimmed. For example, "\"/img/p1\"" becomes "/img/p1".
                                userPortraitUrl = userPortraitUrl.Replace('"', ' ').Trim();

                                if (Device.OS == TargetPlatform.WinPhone)
                                {
                                    // On Windows Phone the image save is awaited. On Android and
                                    // iOS it is called without awaiting, so login continues while
                                    // the save may still be running.
                                    await DependencyService.Get<Interfaces.IApplicationImages>().SaveLocalImage_WindowsPhone(userPortraitUrl, Helpers.AppImages.GetImageNameFromUrl(Helpers.ServiceUris.PortalURL + userPortraitUrl) + ".jpg", ".jpg");
                                }
                                else
                                {
                                    if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
                                    {
                                        DependencyService.Get<Interfaces.IApplicationImages>().SaveLocalImage(userPortraitUrl, AppImages.GetImageNameFromUrl(ServiceUris.PortalURL + userPortraitUrl) + ".jpg", ".jpg");
                                    }
                                }
                            }

                            // The settings list is rebuilt from scratch, so it holds exactly these
                            // seven entries when the write happens below.
                            appSettings = new List<Models.ApplicationSettings>();
                            appSettings.Add(new Models.ApplicationSettings { ID = "Credentials", Description = strCredentials });
                            appSettings.Add(new Models.ApplicationSettings { ID = "UserName", Description = (string)requestResultObject.SelectToken("firstName") + " " + (string)requestResultObject.SelectToken("lastName") });
                            // The plain password is stored as an empty string. The encoded
                            // credentials from above are kept under "Credentials" instead.
                            appSettings.Add(new Models.ApplicationSettings { ID = "Password", Description = "" });
                            appSettings.Add(new Models.ApplicationSettings { ID = "UserEmail", Description = this.UsernameEntry.Text });
                            appSettings.Add(new Models.ApplicationSettings { ID = "CurrentUserID", Description = (string)requestResultObject.SelectToken("userId") });
                            // The portrait file name is derived the same way as when the image was
                            // saved, so this id matches the stored file.
                            appSettings.Add(new Models.ApplicationSettings { ID = "PortraitID", Description = Helpers.AppImages.GetImageNameFromUrl(Helpers.ServiceUris.PortalURL + userPortraitUrl) + ".jpg" });
                            appSettings.Add(new Models.ApplicationSettings { ID = "PortraitImage", Description = userPortraitUrl });

                            // This flag is the only route to the database write below. Every
                            // failure path leaves it false.
                            setApplicationSettings = true;
                        }
                        else
                        {
                            // The exception text here is always non-empty, so `SomethingWentWrong`
                            // shows the wrong-login alert, not the social media error.
                            SomethingWentWrong((string)requestResultObject.SelectToken("exception"));

                            this.stack.IsVisible = false;
                        }
                        
                    }
                    catch (Exception)
                    {
                        // This literal is non-empty too, so any thrown error also produces the
                        // wrong-login alert.
                        SomethingWentWrong("Invalid Login Data");
                        this.stack.IsVisible = false;
                    }



                    // Settings are written only after a fully successful lookup. The page goes
                    // back to the root only if the database update returns true.
                    if (setApplicationSettings == true && appSettings.Count > 0)
                    {
                        bool result = App.SQLiteDatabase.UpdateApplicationSettings(appSettings);

                        this.stack.IsVisible = false;

                        if (result == true)
                        {
                            // The confirmation is awaited before navigating, so the user dismisses
                            // it before the page stack returns to the root.
                            await DisplayAlert(AppResources.Success, AppResources.LoginSuccess, "ΟΚ");
                            await this.Navigation.PopToRootAsync();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Hides the overlay, then chooses the alert by its argument: an empty string shows the
        /// social media error, and any other text shows the wrong-login message. The `error` text
        /// itself is never displayed. Callers do not await it, so code after the call runs before
        /// the alert is dismissed.
        /// </summary>
        private async void SomethingWentWrong(string error)
        {
            this.stack.IsVisible = false;
            if (error == "")
            {
                await DisplayAlert(AppResources.ErrorTitle, AppResources.SocialMediaLoginError, "ΟΚ");
            }
            else
            {
                await DisplayAlert(AppResources.WrongLoginData, AppResources.CheckLoginData, "ΟΚ");
            }
        }

        /// <summary>
        /// Uses the same empty-versus-non-empty choice as `SomethingWentWrong`, but shows the
        /// success alert when the string is empty.
        /// </summary>
        private async void LoginSuccessfull(string error)
        {
            this.stack.IsVisible = false;
            if (error == "")
            {
                await DisplayAlert(AppResources.Success, AppResources.LoginSuccess, "ΟΚ");
            }
            else
            {
                await DisplayAlert(AppResources.WrongLoginData, AppResources.CheckLoginData, "ΟΚ");
            }
        }

        /// <summary>
        /// A non-empty stored "UserName" counts as signed in and opens the platform camera. An
        /// empty name shows the anonymous-user alert, with the overlay up until it is dismissed.
        /// </summary>
        private async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            // This relies on a "UserName" setting existing with a non-null `Description`, which a
            // successful login above guarantees.
            string username = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();
            if (username != "")
            {
                DependencyService.Get<Interfaces.IMediaCamera>().GetCameraImage();
            }
            else
            {
                this.stack.IsVisible = true;
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);

                this.stack.IsVisible = false;
            }
        }

        /// <summary>
        /// Defers to the base behaviour, so the back button acts as it does on any other page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Leaving without signing in simply returns to the root page. No settings are changed.
        /// </summary>
        private async void ProceedWithoutLoginButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }

		
	}
}
