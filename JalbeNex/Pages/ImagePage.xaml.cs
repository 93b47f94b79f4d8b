using System;
using JalbeNex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using JalbeNex.Interfaces;
using JalbeNex.Resources;
using Connectivity.Plugin;

namespace JalbeNex.Pages
{
	public partial class ImagePage : ContentPage
	{
		/// <summary>
		/// Builds navigation controls that differ by platform, shows the tour title, then loads the
		/// tour's image.
		/// </summary>
		public ImagePage(Tour tour)
		{
			InitializeComponent();

			// On platforms other than WinPhone, only the camera action goes in the toolbar, and
			// home, map and menu come from the three bottom-menu layouts. On WinPhone, all four
			// actions become toolbar items instead.
			if (Device.OS != TargetPlatform.WinPhone)
			{
				ToolbarItem toolbarItemCamera = new ToolbarItem();
				toolbarItemCamera.Clicked += MenuCameraButton_Clicked;
				// Android finds "camera.png" by its bare name, while the other platforms use an
				// Assets/menu path. The WinPhone branch here cannot run because of the outer
				// platform check.
				Device.OnPlatform(iOS: () =>
				{
					toolbarItemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
				},
		    	Android: () =>
		    	{
					toolbarItemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png");
				},
				WinPhone: () =>
				{
					toolbarItemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
				});
				ToolbarItems.Add(toolbarItemCamera);

				// One recognizer is shared by all three bottom-menu layouts. The handler tells
				// them apart by the string form of each layout's BindingContext, so those contexts
				// must turn into exactly these names, or a tap does nothing.
				TapGestureRecognizer tgr = new TapGestureRecognizer();
				tgr.Tapped += async (s, e) => {
					StackLayout button = (StackLayout)s;
					if (button.BindingContext.ToString() == "BottomMenuHomeButton")
					{
						// Goes back to the first page of the navigation stack, discarding every
						// page above it.
						await Navigation.PopToRootAsync();
						return;
					}
					if (button.BindingContext.ToString() == "BottomMenuMapButton")
					{
						// When offline, an alert is shown and the map service is never called.
						if (!CrossConnectivity.Current.IsConnected)
						{
							await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
							return;
						}
						DependencyService.Get<IPlatformMaps>().OpenMapPage();
						return;
					}
					if (button.BindingContext.ToString() == "BottomMenuMenuButton")
					{
						// The menu page is pushed on top of this page, so going back returns here.
						await Navigation.PushAsync(new MenuNavigationPage());
						return;
					}
				};
				BottomMenuHomeButton.GestureRecognizers.Add(tgr);
				BottomMenuMapButton.GestureRecognizers.Add(tgr);
				BottomMenuMenuButton.GestureRecognizers.Add(tgr);
			}
			else
			{
				ToolbarItem toolbarItemBottomHome = new ToolbarItem();
				toolbarItemBottomHome.Text = AppResources.BottomMenuHome;
				toolbarItemBottomHome.Clicked += async (s, e) =>
				{
					await Navigation.PopToRootAsync();
					return;
				};

				ToolbarItem toolbarItemMap = new ToolbarItem();
				toolbarItemMap.Text = AppResources.BottomMenuMap;
				toolbarItemMap.Clicked += async (s, e) =>
				{
					if (!CrossConnectivity.Current.IsConnected)
					{
						await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
						return;
					}
					DependencyService.Get<IPlatformMaps>().OpenMapPage();
				};

				ToolbarItem toolbarItemCamera = new ToolbarItem();
				toolbarItemCamera.Text = AppResources.MenuCameraButtonText;
				toolbarItemCamera.Clicked += MenuCameraButton_Clicked;

				ToolbarItem toolbarItemBottomMenu = new ToolbarItem();
				toolbarItemBottomMenu.Text = AppResources.BottomMenuMenu;
				toolbarItemBottomMenu.Clicked += async (s, e) =>
				{
					await Navigation.PushAsync(new MenuNavigationPage());
					return;
				};

				toolbarItemBottomHome.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
				toolbarItemMap.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
				toolbarItemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
				toolbarItemBottomMenu.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");

				ToolbarItems.Add(toolbarItemBottomHome);
				ToolbarItems.Add(toolbarItemMap);
				ToolbarItems.Add(toolbarItemCamera);
				ToolbarItems.Add(toolbarItemBottomMenu);

			}

			// The image bytes come from the platform image service, keyed by the tour's
			// PointImageID, and are fetched before the platform switch below.
			var imagebyte = (DependencyService.Get<IApplicationImages>().GetLocalImage(tour.PointImageID));
			ImageName.Text = tour.Title;

			Device.OnPlatform(
				iOS: () =>
			    {
					ImageDisplay.Source = ImageSource.FromFile("");
				},
		        Android: () =>
		        {
					// The stream factory creates a new MemoryStream over the same byte array each
					// time the image source asks for data.
					ImageDisplay.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
				},
				WinPhone: () => { 
					ImageDisplay.Source = ImageSource.FromFile("Assets/kapnikarea.jpg"); 
				}
			);

		}

		// Hardware back button clicked
		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		async void MenuCameraButton_Clicked(object sender, EventArgs e)
		{

			// The camera opens only when the UserName setting holds a non-empty description;
			// otherwise an anonymous-user alert is shown. This assumes the setting exists and its
			// Description is not null.
			if (App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString() != "")
			{
				// The camera call is not awaited, so the click handler ends as soon as the
				// platform service has been asked to open the camera.
				DependencyService.Get<Interfaces.IMediaCamera>().GetCameraImage();
			}
			else
			{
				await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
			}
		}

		async void MenuHomeButton_Clicked(object sender, EventArgs e)
		{

			await Navigation.PopToRootAsync();
		}
	}
}
