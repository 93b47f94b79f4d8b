/*
 * Dependency service for the shared ILocationServices interface that opens the system
 * location-source settings screen, and returns a location message that is always an empty string.
 */
using FentaRo.Droid.DependencyServices;
using JalbeNex.Interfaces;

using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency (typeof (LocationServices))]

namespace FentaRo.Droid.DependencyServices
{
	public class LocationServices : ILocationServices
	{
		public void OpenSettingsPage()
		{ 
			Xamarin.Forms.Forms.Context.StartActivity (new Android.Content.Intent (Android.Provider.Settings.ActionLocationSourceSettings));
		}

		public string GetUserLocation()
		{
			string Message = "";

			return Message;
		}
	}
}
