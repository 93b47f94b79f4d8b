// Part of the stand-in device: Android.Content (Context, Intent, the dialog click arguments) and
// Android.Content.PM (the package manager and the manifest enums the activity attributes use).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.PM;
using Android.OS;
using Handheld;

namespace Android.Content
{
    /// <summary>
    /// What an app's activities and the application have in common; everything goes to the device.
    /// </summary>
    public abstract class Context
    {
        public const string LocationService = "location";

        public Context ApplicationContext => Phone.Application;

        public Android.Content.Res.Resources Resources => Phone.Resources;

        public PackageManager PackageManager => Phone.PackageManager;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public void StartActivity(Intent intent)
        {
            Phone.StartActivity(this as Android.App.Activity, intent, -1);
        }

        public object GetSystemService(string name)
        {
            return name == LocationService ? Phone.LocationManager : null;
        }

        public void SendBroadcast(Intent intent)
        {
            Phone.SendBroadcast(intent);
        }
    }

    /// <summary>
    /// Answers queries for content URIs from the device's gallery.
    /// </summary>
    public class ContentResolver
    {
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return Phone.Query(uri, projection);
        }
    }

    /// <summary>
    /// An intent: either for one of the app's activities (by type) or for the system (by action).
    /// </summary>
    public class Intent : IParcelable
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";

        internal const string ActionChooser = "android.intent.action.CHOOSER";
        internal const string ExtraIntent = "android.intent.extra.INTENT";
        internal const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        /// <summary>
        /// The app's activity class the intent names, or null for a system intent.
        /// </summary>
        public Type Component { get; }

        /// <summary>
        /// The extras put in, by name.
        /// </summary>
        public IReadOnlyDictionary<string, object> Extras => extras;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            object value;
            return extras.TryGetValue(name, out value) ? value as string : null;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.extras[ExtraIntent] = target;
            chooser.extras[ExtraTitle] = title;
            return chooser;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null)
            {
                parts.Add("act=" + Action);
            }
            if (Data != null)
            {
                parts.Add("dat=" + Data);
            }
            if (Type != null)
            {
                parts.Add("typ=" + Type);
            }
            if (Component != null)
            {
                parts.Add("cmp=" + Component.FullName);
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resources: the files of the head's Resources folder, found by the ids of its
    /// Resource class.
    /// </summary>
    public class Resources
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Stream OpenRawResource(int id)
        {
            return File.OpenRead(ResourceFiles.Find("raw", ResourceFiles.Name("Raw", id)));
        }
    }

    /// <summary>
    /// The device's screen: 1080 x 1920 pixels at density 3.
    /// </summary>
    public class DisplayMetrics
    {
        public int WidthPixels => 1080;

        public int HeightPixels => 1920;

        public float Density => 3f;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 65536
    }

    /// <summary>
    /// One activity of the device's apps that can handle an intent.
    /// </summary>
    public class ResolveInfo
    {
        internal ResolveInfo(string app)
        {
            App = app;
        }

        /// <summary>
        /// The device's app it belongs to (camera, gallery, browser, settings).
        /// </summary>
        public string App { get; }
    }

    public class PackageManager
    {
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var found = new List<ResolveInfo>();
            string app = Phone.AppFor(intent);
            if (app != null)
            {
                found.Add(new ResolveInfo(app));
            }
            return found;
        }
    }
}
