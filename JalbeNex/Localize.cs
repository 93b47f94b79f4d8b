/*
 * Looks up localized strings in the AppResources resource set, using a culture fetched once from
 * the platform ILocalize service.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;

namespace JalbeNex
{
    public class Localize
    {
        private static readonly CultureInfo ci;
        static Localize()
        {
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public static string GetString(string key,string comment)
        {
            // A new ResourceManager is created on every call, and GetString returns null when the
            // key is missing for this culture and its fallbacks.
            var resourceManager = new ResourceManager("JalbeNex.Resources.AppResources", typeof(Localize).GetTypeInfo().Assembly);

            var value = resourceManager.GetString(key, ci);

            return value;
        }
    }
}
