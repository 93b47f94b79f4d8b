/*
 * Hosts the shared Xamarin.Forms app on Android. It styles the action bar with the app icon and a
 * blue background, initializes Forms and Forms Maps for this activity, and then loads the shared
 * app. The activity is locked to portrait.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Auth;

namespace FentaRo.Droid
{
    [Activity(Label = "Religious Greece", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@android:style/Theme.Material.Light")]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ActionBar.SetLogo(Resource.Drawable.Icon);
            ActionBar.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.ParseColor("#2d7ccf")));

            // Both Init calls must run before LoadApplication, because the shared app builds Forms
            // pages, including maps, while it starts.
            Xamarin.Forms.Forms.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);
            LoadApplication(new JalbeNex.App());
        }
    }
}
