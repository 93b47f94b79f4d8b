/*
 * Lets the user choose the app's display language and provides the shared top and bottom
 * navigation actions. Each language button writes its code to the "LanguageCode" application
 * setting in the SQLite database. It then asks the platform localization service to apply the code
 * and leaves the page in a platform-specific way, so that the page shown next is built in the new
 * language. The constructor wires navigation: WinPhone gets four toolbar items, while other
 * platforms get a camera toolbar item plus one tap recognizer shared by three bottom-menu layouts.
 * The camera action is offered only to users with a stored user name.
 */
using System;

using Xamarin.Forms;
using JalbeNex;
using JalbeNex.Resources;
using JalbeNex.Models;
using JalbeNex.Styles;
using Connectivity.Plugin;
using JalbeNex.Interfaces;

namespace JalbeNex.Pages
{
    public partial class LanguageChoicePage : ContentPage
    {

        /// <summary>
        /// InitializeComponent must run first, because the bottom-menu layouts and language buttons
        /// referenced below are created by the XAML and are not assigned until then.
        /// </summary>
        public LanguageChoicePage()
        {
            InitializeComponent();

            // Platforms other than WinPhone get a camera icon in the toolbar and use the XAML
            // bottom-menu layouts. WinPhone gets all four actions as toolbar items instead.
            if (Device.OS != TargetPlatform.WinPhone)
            {
                /* Top Menu */
                ToolbarItem toolbaritemCamera = new ToolbarItem();
                // The handler is MenuCameraButton_Clicked, which the WinPhone camera item also
                // uses, so both paths apply the same user-name check.
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

                // Icon paths differ by platform: Android takes the bare file name, while iOS and
                // WinPhone use a path under Assets/menu.
                Device.OnPlatform(
                  iOS: () => toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"),
                  Android: () => toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png"),
                  WinPhone: () => toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png")
                );

                this.ToolbarItems.Add(toolbaritemCamera);
                /* Bottom Menu */
                var tapGestureRecognizer = new TapGestureRecognizer();

                // One recognizer serves all three bottom-menu layouts, so the handler tells them
                // apart by the string form of the tapped layout's BindingContext rather than by
                // the sender reference.
                tapGestureRecognizer.Tapped += async (s, e) =>
                  {
                      // The recognizer is attached only to the three layouts below, so the sender
                      // is expected to be a StackLayout.
                      var stackSender = s as StackLayout;

                    // Home returns to the first page of the navigation stack.
                    if (stackSender.BindingContext.ToString() == "BottomMenuHomeButton")
                      {
                          await this.Navigation.PopToRootAsync();
                      }

                      else if (stackSender.BindingContext.ToString() == "BottomMenuMapButton")
                      {
                          // Maps open only with a network connection. Without one, the user gets
                          // the localized no-connectivity alert and stays on this page.
                          if (!CrossConnectivity.Current.IsConnected)
                          {
                              await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                          }
                          else
                          {
                              // Opening the map is delegated to the platform implementation of
                              // IPlatformMaps obtained from DependencyService.
                              DependencyService.Get<IPlatformMaps>().OpenMapPage();
                          }
                      }
                      else if (stackSender.BindingContext.ToString() == "BottomMenuMenuButton")
                      {
                          // Menu goes back one page, whereas the WinPhone menu toolbar item pushes
                          // a new MenuNavigationPage.
                          await this.Navigation.PopAsync(true);
                      }
                  };
                // A BindingContext matching none of the three compared names makes a tap do
                // nothing.
                BottomMenuHomeButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMapButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMenuButton.GestureRecognizers.Add(tapGestureRecognizer);
            }
            else
            {
                // The texts come from AppResources, so they appear in whatever culture was active
                // when this page was constructed.
                ToolbarItem toolbaritemBottomMenuHome = new ToolbarItem { Text = AppResources.BottomMenuHome };
                ToolbarItem toolbaritemBottomMenuMap = new ToolbarItem { Text = AppResources.BottomMenuMap };
                ToolbarItem toolbaritemBottomMenuCamera = new ToolbarItem { Text = AppResources.MenuCameraButtonText };
                ToolbarItem toolbaritemBottomMenuMenu = new ToolbarItem { Text = AppResources.BottomMenuMenu };

                // Home and Map repeat the bottom-menu tap actions used on the other platforms,
                // including the connectivity check before opening maps.
                toolbaritemBottomMenuHome.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                };
                toolbaritemBottomMenuMap.Clicked += async (s, e) =>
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

                toolbaritemBottomMenuCamera.Clicked += MenuCameraButton_Clicked;

                // Pushes a fresh MenuNavigationPage on each click, unlike the menu tap on other
                // platforms, which pops.
                toolbaritemBottomMenuMenu.Clicked += async (s, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };

                /* --- */
                toolbaritemBottomMenuHome.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
                toolbaritemBottomMenuMap.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
                toolbaritemBottomMenuCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                toolbaritemBottomMenuMenu.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");
                /* --- */
                this.ToolbarItems.Add(toolbaritemBottomMenuHome);
                this.ToolbarItems.Add(toolbaritemBottomMenuMap);
                this.ToolbarItems.Add(toolbaritemBottomMenuCamera);
                this.ToolbarItems.Add(toolbaritemBottomMenuMenu);
            }

            // Only Android gives the page an icon; iOS and WinPhone set an empty icon.
            Device.OnPlatform(
                iOS: () => this.Icon = "",
                Android: () => this.Icon = "menuicon.png",
                WinPhone: () => this.Icon = ""
            );

            // Each language button has its own handler; the five handlers differ only in the code
            // written to the setting.
            GreekLanguageButton.Clicked += GreekLanguageButton_Clicked;
            EnglishLanguageButton.Clicked += EnglishLanguageButton_Clicked;
            GermanLanguageButton.Clicked += GermanLanguageButton_Clicked;
            FrenchLanguageButton.Clicked += FrenchLanguageButton_Clicked;
            RussianLanguageButton.Clicked += RussianLanguageButton_Clicked;

            // Leaves the stored language untouched and simply returns to the previous page.
            KeepExistingLanguage.Clicked += KeepExistingLanguage_Clicked;
        }

        /// <summary>
        /// Defers to the default back behaviour unchanged.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private async void KeepExistingLanguage_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopAsync();
        }

        /// <summary>
        /// Stores "ru" and switches the UI language. The same steps are repeated in the French,
        /// German, English and Greek handlers, so a change here should be made in all five.
        /// </summary>
        private async void RussianLanguageButton_Clicked(object sender, EventArgs e)
        {
            // The record is keyed by "LanguageCode" with the language code held in Description.
            // UpdateApplicationSetting receives this new record with only those two fields set.
            var ApplicationSettingsRecord = new ApplicationSettings();
            ApplicationSettingsRecord.ID = "LanguageCode";
            ApplicationSettingsRecord.Description = "ru";
            App.SQLiteDatabase.UpdateApplicationSetting(ApplicationSettingsRecord);
            // The locale is applied through the platform service only after the new code has been
            // written to the database.
            DependencyService.Get<ILocalize>().SetLocale();

            // On Android, a new NavigationPage wrapping MainPage is inserted below the current
            // bottom page. It is titled from AppResources and uses the gray-blue menu bar colour.
            // The stack is then popped down to it, so the root the user lands on is freshly built
            // rather than the page created under the old language.
            if (Device.OS == TargetPlatform.Android)
            {
                //Problem with first page on Android
                try
                {
                    Navigation.InsertPageBefore(new NavigationPage(new MainPage()) { Title = AppResources.NORREZA, BarBackgroundColor = Colors.MenuBackgroundGrayBlue }, Navigation.NavigationStack[0]);
                    // Any exception from inserting or popping is caught and discarded, leaving the
                    // user on this page with the new setting already saved.
                    await Navigation.PopToRootAsync();
                }
                catch (Exception) { }
            }

            else if (Device.OS == TargetPlatform.WinPhone)
            {
                // WinPhone only goes back one page and does not set AppResources.Culture here.
                await this.Navigation.PopAsync();
            }
            else
            {
                // On the remaining platforms, AppResources.Culture is set from the platform's
                // current culture so later resource lookups use the new language. The stack then
                // returns to its existing root page.
                AppResources.Culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Same steps as the Russian handler, with "fr" stored.
        /// </summary>
        private async void FrenchLanguageButton_Clicked(object sender, EventArgs e)
        {
            var ApplicationSettingsRecord = new ApplicationSettings();
            ApplicationSettingsRecord.ID = "LanguageCode";
            ApplicationSettingsRecord.Description = "fr";
            App.SQLiteDatabase.UpdateApplicationSetting(ApplicationSettingsRecord);
            DependencyService.Get<ILocalize>().SetLocale();

            if (Device.OS == TargetPlatform.Android)
            {
                //Problem with first page on Android
                try
                {
                    Navigation.InsertPageBefore(new NavigationPage(new MainPage()) { Title = AppResources.NORREZA, BarBackgroundColor = Colors.MenuBackgroundGrayBlue }, Navigation.NavigationStack[0]);
                    await Navigation.PopToRootAsync();
                }
                catch (Exception) { }
            }

            else if (Device.OS == TargetPlatform.WinPhone)
            {
                await this.Navigation.PopAsync();
            }
            else
            {
                AppResources.Culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Same steps as the Russian handler, with "de" stored.
        /// </summary>
        private async void GermanLanguageButton_Clicked(object sender, EventArgs e)
        {
            var ApplicationSettingsRecord = new ApplicationSettings();
            ApplicationSettingsRecord.ID = "LanguageCode";
            ApplicationSettingsRecord.Description = "de";
            App.SQLiteDatabase.UpdateApplicationSetting(ApplicationSettingsRecord);
            DependencyService.Get<ILocalize>().SetLocale();

            if (Device.OS == TargetPlatform.Android)
            {
                //Problem with first page on Android
                try
                {
                    Navigation.InsertPageBefore(new NavigationPage(new MainPage()) { Title = AppResources.NORREZA, BarBackgroundColor = Colors.MenuBackgroundGrayBlue }, Navigation.NavigationStack[0]);
                    await Navigation.PopToRootAsync();
                }
                catch (Exception) { }
            }

            else if (Device.OS == TargetPlatform.WinPhone)
            {
                await this.Navigation.PopAsync();
            }
            else
            {
                AppResources.Culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Same steps as the Russian handler, with "en" stored.
        /// </summary>
        private async void EnglishLanguageButton_Clicked(object sender, EventArgs e)
        {
            var ApplicationSettingsRecord = new ApplicationSettings();
            ApplicationSettingsRecord.ID = "LanguageCode";
            ApplicationSettingsRecord.Description = "en";
            App.SQLiteDatabase.UpdateApplicationSetting(ApplicationSettingsRecord);
            DependencyService.Get<ILocalize>().SetLocale();

            if (Device.OS == TargetPlatform.Android)
            {
                //Problem with first page on Android
                try
                {
                    Navigation.InsertPageBefore(new NavigationPage(new MainPage()) { Title = AppResources.NORREZA, BarBackgroundColor = Colors.MenuBackgroundGrayBlue }, Navigation.NavigationStack[0]);
                    await Navigation.PopToRootAsync();
                }
                catch (Exception) { }
            }

            else if (Device.OS == TargetPlatform.WinPhone)
            {
                await this.Navigation.PopAsync();
            }
            else
            {
                AppResources.Culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                await Navigation.PopToRootAsync();
            }
        }
        
        /// <summary>
        /// Same steps as the Russian handler, with "el" stored.
        /// </summary>
        private async void GreekLanguageButton_Clicked(object sender, EventArgs e)
        {
            var ApplicationSettingsRecord = new ApplicationSettings();
            ApplicationSettingsRecord.ID = "LanguageCode";
            ApplicationSettingsRecord.Description = "el";
            App.SQLiteDatabase.UpdateApplicationSetting(ApplicationSettingsRecord);
            DependencyService.Get<ILocalize>().SetLocale();

            if (Device.OS == TargetPlatform.Android)
            {
                //Problem with first page on Android
                try
                {
                    Navigation.InsertPageBefore(new NavigationPage(new MainPage()) { Title = AppResources.NORREZA, BarBackgroundColor = Colors.MenuBackgroundGrayBlue }, Navigation.NavigationStack[0]);
                    await Navigation.PopToRootAsync();
                }
                catch (Exception) { }
            }

            else if (Device.OS == TargetPlatform.WinPhone)
            {
                await this.Navigation.PopAsync();
            }
            else
            {
                AppResources.Culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// The stored "UserName" setting decides whether the platform camera is opened or the user
        /// is told that anonymous use is not allowed.
        /// </summary>
        private async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            // The user name is kept in the Description field of the "UserName" application
            // setting.
            string userName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();
            // A non-empty name opens the platform camera through IMediaCamera. An empty one shows
            // the localized anonymous-user alert instead.
            if (userName != "")
            { 
              DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
            else
            {
              await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
            }     
        }

        /// <summary>
        /// Returns to the root page of the navigation stack, the same action as the bottom-menu
        /// Home tap and the WinPhone Home toolbar item.
        /// </summary>
        private async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
    }
}
