using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using JalbeNex.Resources;
using JalbeNex.Interfaces;
using JalbeNex.Models;

using Connectivity.Plugin;

namespace JalbeNex.Pages
{
  /// <summary>
  /// Page to show all application setting choices to the user.
  ///
  public partial class SettingsPage : ContentPage
  {

    /// <summary>
    /// Class constructor for page called from anywhere.
    ///
    public SettingsPage()
    {
      InitializeComponent();

      // Windows Phone shows all four actions as toolbar items; other platforms get only a camera
      // toolbar item and use the bottom-menu layouts for home, map and menu.
      if (Device.OS != TargetPlatform.WinPhone)
      {
        ToolbarItem toolbaritemCamera = new ToolbarItem();
        toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
        // Android loads the icon by its bare resource name, while iOS reads it from the asset
        // folder path.
        Device.OnPlatform(
          iOS: () => { toolbaritemCamera.Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/camera.png"); },
          Android: () => { toolbaritemCamera.Icon = (FileImageSource)FileImageSource.FromFile("camera.png"); },
          WinPhone: () => { toolbaritemCamera.Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/camera.png"); }
        );
        this.ToolbarItems.Add(toolbaritemCamera);


        var tapGestureRecognizer_Menu = new TapGestureRecognizer();
        tapGestureRecognizer_Menu.Tapped += async (s, e) => {

          // One recognizer is shared by the three bottom-menu layouts, so it picks the action from
          // each layout's BindingContext. That context must be set to the layout's own name
          // string; a null BindingContext throws here, and an unmatched string does nothing.
          StackLayout sl = (StackLayout)s;

          // Check which menu button was tapped
          if (sl.BindingContext.ToString() == "BottomMenuHomeButton")
          {
            await this.Navigation.PopToRootAsync();
          } else if (sl.BindingContext.ToString() == "BottomMenuMapButton")
          {
            // Connectivity is checked on every tap, not once at page creation, so the map follows
            // the current network state.
            if (!CrossConnectivity.Current.IsConnected)
            {
              await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
            }
            else
            {
              // Opening the map goes through the platform implementation and is not awaited.
              DependencyService.Get<IPlatformMaps>().OpenMapPage();
            }
          } else if (sl.BindingContext.ToString() == "BottomMenuMenuButton")
          {
            await this.Navigation.PopAsync();
          }
        };
        // The same handler instance is attached to each layout; adding a new bottom button also
        // needs a matching branch above.
        BottomMenuHomeButton.GestureRecognizers.Add(tapGestureRecognizer_Menu);
        BottomMenuMapButton.GestureRecognizers.Add(tapGestureRecognizer_Menu);
        BottomMenuMenuButton.GestureRecognizers.Add(tapGestureRecognizer_Menu);
      }
      else
      {
        ToolbarItem toolbaritemHome = new ToolbarItem() { Text = AppResources.BottomMenuHome };
        toolbaritemHome.Clicked += async (s, e) => { await this.Navigation.PopToRootAsync(); ; };
        ToolbarItem toolbaritemMap = new ToolbarItem() { Text = AppResources.BottomMenuMap };
        toolbaritemMap.Clicked += async (s, e) => {
          if (!CrossConnectivity.Current.IsConnected)
          {
            await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
          }
          else
          {
            DependencyService.Get<IPlatformMaps>().OpenMapPage();
          }
        };
        ToolbarItem toolbaritemMenuCamera = new ToolbarItem() { Text = AppResources.MenuCameraButtonText };
        toolbaritemMenuCamera.Clicked += MenuCameraButton_Clicked;
        ToolbarItem toolbaritemMenu = new ToolbarItem() { Text = AppResources.BottomMenuMenu };
        toolbaritemMenu.Clicked += async (s, e) => {
          // On Windows Phone the menu action pops this page and then pushes a fresh
          // MenuNavigationPage. Other platforms only pop back.
          await this.Navigation.PopAsync();
          await this.Navigation.PushAsync(new MenuNavigationPage());
        };

        // Windows Phone icons always come from the asset folder path, so no per-platform switch is
        // needed here.
        toolbaritemHome.Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/home.png");
        toolbaritemMap.Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/map.png");
        toolbaritemMenuCamera.Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/camera.png");
        toolbaritemMenu.Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/menu.png");
        this.ToolbarItems.Add(toolbaritemHome);
        this.ToolbarItems.Add(toolbaritemMap);
        this.ToolbarItems.Add(toolbaritemMenuCamera);
        this.ToolbarItems.Add(toolbaritemMenu);
      }
      
      // Both platforms wire these two buttons, so this runs after the branch regardless of layout.
      SettingsEnableButton.Clicked += SettingsEnableButton_Clicked;
      LanguageButton.Clicked += LanguageButton_Clicked;
    }

    /// <summary>
    /// Method to handle click event for the enable services button.
    ///  Runs function to open setting page on device for services for this application.
    ///
    /// <param name="sender">Object of the control which created the action.</param>
    /// <param name="e">Parameters used when the control created the event.</param>
    private void SettingsEnableButton_Clicked(object sender, System.EventArgs e)
    {
      DependencyService.Get<ILocationServices>().OpenSettingsPage();
    }

    protected override bool OnBackButtonPressed()
    {
      return base.OnBackButtonPressed();
    }

    /// <summary>
    /// Method to handle click event for the language button.
    ///  Opens the language table of choices page.
    ///
    /// <param name="sender">Object of the control which created the action.</param>
    /// <param name="e">Parameters used when the control created the event.</param>
    private async void LanguageButton_Clicked(object sender, System.EventArgs e)
    {
      await this.Navigation.PushAsync(new LanguageChoicePage());
    }

    /// <summary>
    /// Method to handle click event for the tutorial start button.
    ///
    /// <param name="sender">Object of the control which created the action.</param>
    /// <param name="e">Parameters used when the control created the event.</param>
    private void TutorialStartButton_Clicked(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Method to handle click event for the camera button on the menu.
    ///  Opens the camera from the device to take a picture to send to the moderators.
    ///
    /// <param name="sender">Object of the control which created the action.</param>
    /// <param name="e">Parameters used when the control created the event.</param>
    private async void MenuCameraButton_Clicked(object sender, EventArgs e)
    {
      // An empty "UserName" setting means the user is anonymous. A null Description throws here
      // instead of falling through to the notice.
      string userName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();

      // Check to make user user is logged in
      if (userName != "")
      {
        // Only signed-in users reach the camera; the captured image is handled by the platform
        // implementation.
        DependencyService.Get<IMediaCamera>().GetCameraImage();
      }
      else
      {
        await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
      }
    }

    /// <summary>
    /// Method to handle click event for the home button on the menu.
    ///  Opens the main page.
    ///
    /// <param name="sender">Object of the control which created the action.</param>
    /// <param name="e">Parameters used when the control created the event.</param>
    private async void MenuHomeButton_Clicked(object sender, System.EventArgs e)
    {
      // Returns to the root page, discarding every page pushed above it.
      await this.Navigation.PopToRootAsync();
    }
  }
}
