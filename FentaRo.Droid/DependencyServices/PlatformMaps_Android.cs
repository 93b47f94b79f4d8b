/*
 * Dependency service that shows the map screen by starting MapActivity from the current Forms
 * context, with no extras.
 */
using Android.Content;

using Xamarin.Forms;

using JalbeNex.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(FentaRo.Droid.DependencyServices.PlatformMaps_Android))]

namespace FentaRo.Droid.DependencyServices
{
	public class PlatformMaps_Android : IPlatformMaps
	{
		public void OpenMapPage()
		{
			Xamarin.Forms.Forms.Context.StartActivity(new Intent(Xamarin.Forms.Forms.Context.ApplicationContext, typeof(MapActivity)));
		}
	}
}
