/*
 * Hands a web address to Android as a VIEW intent, so whichever app handles that address opens it;
 * Console here is an alias for Xamarin.Forms.Forms.
 */
using System;
using FentaRo.Droid.DependencyServices;
using JalbeNex.Interfaces;

using Console=Xamarin.Forms.Forms;

using Xamarin.Forms;

using Android.Content;
using Android.Net;

[assembly: Xamarin.Forms.Dependency (typeof (OpenBrowser))]

namespace FentaRo.Droid.DependencyServices
{
	public class OpenBrowser : IOpenBrowser
	{

		public void OpenMobileBrowserPage(string Webpage)
		{
			Console.Context.StartActivity(new Intent("android.intent.action.VIEW").SetData(Android.Net.Uri.Parse(Webpage)));
		}
	}
}
