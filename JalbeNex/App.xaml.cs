/*
 * Sets the device locale and resource culture, then builds the root navigation page for the
 * current platform. Static fields shared app-wide hold the SQLite database, the user ID and the
 * locale values.
 */
using Xamarin.Forms;

using JalbeNex.Resources;
using JalbeNex.Interfaces;
using JalbeNex.Pages;

using Connectivity.Plugin;

namespace JalbeNex
{
	public class App : Application
	{
		public static Data.SQLiteDB SQLiteDatabase = new Data.SQLiteDB ();

		public static string UserID { get; set; }

		public static string LocaleDetected = "";
		public static string LanguageCode = "";


		public App ()
		{
			DependencyService.Get<ILocalize>().SetLocale();

			if (Device.OS == TargetPlatform.iOS) 
			{
				// The culture is set before any resource string is read, so later AppResources
				// lookups, such as the page title, resolve in the device culture.
				AppResources.Culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
			}

			// to initialize the translations
			var toWord = AppResources.ToWord;


			if (Device.OS == TargetPlatform.Android) 
			{
				MainPage = new NavigationPage (new MainPage ()) 
				{
					Title = AppResources.PageAppTitle,
					BarBackgroundColor = Styles.Colors.MenuBackgroundGrayBlue
				};
			} 
			else if (Device.OS == TargetPlatform.iOS)
			{
				// On iOS, tablets and phones get the same bare navigation page, without the title
				// and bar color that Android and Windows Phone set.
				if (Device.Idiom == TargetIdiom.Tablet)
				{
					MainPage = new NavigationPage(new MainPage());
				}
				else
				{
					MainPage = new NavigationPage(new MainPage());
				}
			}

			if (Device.OS == TargetPlatform.WinPhone)
			{
				MainPage = new NavigationPage (new MainPage ()) 
				{
					Title = AppResources.PageAppTitle,
					BarBackgroundColor = Styles.Colors.MenuBackgroundGrayBlue
				};
			}
		}


		protected override void OnStart ()
		{
			var IsNetworkConnected = CrossConnectivity.Current.IsConnected;
		}
	}
}
