/*
 * Picks the app culture from a LanguageCode setting in the SQLite database, falling back to the
 * device locale. GetCurrentCultureInfo returns a CultureInfo and may save the device locale as
 * that setting, while SetLocale applies the choice to the current thread.
 */
using System.Globalization;
using System.Threading;

using Java.Util;

using JalbeNex;
using JalbeNex.Models;

[assembly: Xamarin.Forms.Dependency (typeof (FentaRo.Droid.Localize))]

namespace FentaRo.Droid
{
	public class Localize : ILocalize
	{
		public System.Globalization.CultureInfo GetCurrentCultureInfo()
		{
			string languageCode = App.SQLiteDatabase.GetApplicationSetting ("LanguageCode").Description;
		
			Locale androidLocale = Java.Util.Locale.Default;
			var netLanguage = androidLocale.ToString().Replace("_", "-"); // turns pt_BR into pt-BR

			// Console output for diagnosis only; it does not affect the result.
			System.Console.WriteLine ("android:" + androidLocale.ToString ());
			System.Console.WriteLine ("net:" + netLanguage);
			System.Console.WriteLine (Thread.CurrentThread.CurrentCulture);
			System.Console.WriteLine (Thread.CurrentThread.CurrentUICulture);

			if (languageCode != "")
			{
				netLanguage = languageCode;
			}
			else
			{
				// Matched case-insensitively against five locales; a match such as fr_FR, turned
				// into fr-FR, is saved, so later calls take the stored branch.
				if (netLanguage.ToLowerInvariant ().Equals ("en-us") || 
					netLanguage.ToLowerInvariant ().Equals ("el-gr") || 
					netLanguage.ToLowerInvariant ().Equals ("ru-ru") || 
					netLanguage.ToLowerInvariant ().Equals ("de-de") || 
					netLanguage.ToLowerInvariant ().Equals ("fr-fr"))
				{ 
					ApplicationSettings appsett = new ApplicationSettings ();
					appsett.ID = "LanguageCode";
					appsett.Description = netLanguage;
					App.SQLiteDatabase.UpdateApplicationSetting (appsett);
				}
				else 
				{
					// An unsupported locale such as es-ES becomes el-gr without being saved, so it
					// is checked again on every call.
					netLanguage = "el-gr";
				}
			}		

			return new System.Globalization.CultureInfo (netLanguage);
		}

		/// <summary>
		/// A stored LanguageCode wins, as in GetCurrentCultureInfo; otherwise the device language,
		/// with "en" as the fallback.
		/// </summary>
		public void SetLocale()
		{
			
			string languageCode = App.SQLiteDatabase.GetApplicationSetting ("LanguageCode").Description;

			Locale androidLocale = Java.Util.Locale.Default;
			var netLanguage = androidLocale.ToString().Replace("_", "-"); // turns pt_BR into pt-BR

			if (!string.IsNullOrEmpty(languageCode))
			{
				netLanguage = languageCode;
			}
			else
			{
				// The whole locale string is compared with bare language codes, so fr-FR fails and
				// becomes en; only a locale such as fr passes unchanged.
				if (netLanguage != "en" && netLanguage != "el" && 
					netLanguage != "ru" && netLanguage != "de" && 
				    netLanguage != "fr")
				{
					netLanguage = "en";
				}
			}
		
			var ci = new CultureInfo (netLanguage);

			// Only the calling thread's cultures change.
			Thread.CurrentThread.CurrentCulture = ci;
			Thread.CurrentThread.CurrentUICulture = ci;
		}	
	}
}
