/*
 * Starts SocialActivity for the chosen account type, passing the enum's name as a string extra
 * under the "AccountType" key, which the activity must read with that key.
 */
using JalbeNex.Interfaces;
using JalbeNex.Helpers;

using Xamarin.Forms;

using Android.Content;

[assembly: Dependency(typeof(FentaRo.Droid.DependencyServices.SocialAuthentication_Android))]

namespace FentaRo.Droid.DependencyServices
{
	public class SocialAuthentication_Android : ISocialAuthentication
	{
		public void SocialLogin (Enums.CreateAccountType type)
		{ 
			var intent = new Intent (Xamarin.Forms.Forms.Context.ApplicationContext, typeof(SocialActivity));

			intent.PutExtra("AccountType", type.ToString ());

			Xamarin.Forms.Forms.Context.StartActivity (intent);
		}
	}
}
