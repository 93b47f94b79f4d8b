// Part of the stand-in device: what the device holds (the stack of activities and system
// screens, the dialogs and toasts on its screen, the system intents it was sent, its location,
// its gallery) and how it starts and finishes activities.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Locations;
using Android.Provider;
using Xamarin.Auth;

namespace Handheld
{
    /// <summary>
    /// A dialog on the device's screen: an AlertDialog or a Forms alert.
    /// </summary>
    public sealed class ScreenDialog
    {
        readonly Action<string> press;
        readonly Action cancel;

        internal ScreenDialog(bool isForms, string title, string message, IReadOnlyList<string> buttons, object owner, Action<string> press, Action cancel)
        {
            IsForms = isForms;
            Title = title;
            Message = message;
            Buttons = buttons;
            Owner = owner;
            this.press = press;
            this.cancel = cancel;
        }

        /// <summary>
        /// A Forms alert (DisplayAlert) rather than an Android AlertDialog.
        /// </summary>
        public bool IsForms { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>
        /// The buttons' texts, as laid out left to right.
        /// </summary>
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>
        /// The activity (AlertDialog) or page (Forms alert) that showed it.
        /// </summary>
        public object Owner { get; }

        internal void Press(string button)
        {
            press(button);
        }

        internal void Cancel()
        {
            cancel?.Invoke();
        }

        public override string ToString()
        {
            return (IsForms ? "Alert" : "AlertDialog") + " \"" + Title + "\": \"" + Message + "\" [" + string.Join("] [", Buttons) + "]";
        }
    }

    /// <summary>
    /// An intent the app sent outside itself: a screen of one of the device's apps (camera,
    /// gallery, browser, settings, the sign-in screen) or a broadcast.
    /// </summary>
    public sealed class SystemIntent
    {
        internal SystemIntent(Intent intent, Activity from, int requestCode, string app)
        {
            Intent = intent;
            From = from;
            RequestCode = requestCode;
            App = app;
        }

        public Intent Intent { get; }

        public string Action => Intent.Action;

        public Android.Net.Uri Data => Intent.Data;

        /// <summary>
        /// The activity that sent it (null for a broadcast or the application).
        /// </summary>
        public Activity From { get; }

        /// <summary>
        /// The request code of StartActivityForResult; -1 when no result is due.
        /// </summary>
        public int RequestCode { get; }

        /// <summary>
        /// The device's app that got it: "camera", "gallery", "browser", "settings", "sign-in",
        /// or "broadcast".
        /// </summary>
        public string App { get; }

        /// <summary>
        /// Whether its screen is still open on the device.
        /// </summary>
        public bool IsOpen { get; internal set; }

        /// <summary>
        /// The result it was closed with (null while open, or for a broadcast).
        /// </summary>
        public Result? Result { get; internal set; }

        public override string ToString()
        {
            return App + ": " + Intent;
        }
    }

    static class Phone
    {
        internal static readonly Context Application = new AppContext();
        internal static readonly Android.Content.Res.Resources Resources = new Android.Content.Res.Resources();
        internal static readonly PackageManager PackageManager = new PackageManager();
        internal static readonly LocationManager LocationManager = new LocationManager();

        /// <summary>
        /// Bottom to top: the app's activities (Activity) and the system screens (SystemIntent).
        /// </summary>
        internal static readonly List<object> Stack = new List<object>();
        internal static readonly List<ScreenDialog> Dialogs = new List<ScreenDialog>();
        internal static readonly List<string> Toasts = new List<string>();
        internal static readonly List<SystemIntent> SystemIntents = new List<SystemIntent>();
        internal static readonly List<string> Gallery = new List<string>();
        internal static readonly Dictionary<Intent, OAuth2Authenticator> Authenticators = new Dictionary<Intent, OAuth2Authenticator>();

        internal static IEnumerable<Activity> Activities => Stack.OfType<Activity>();

        internal static Activity TopActivity => Stack.OfType<Activity>().LastOrDefault();

        internal static SystemIntent OpenScreen => Stack.LastOrDefault() as SystemIntent;

        /// <summary>
        /// The device's app that handles the intent, or null.
        /// </summary>
        internal static string AppFor(Intent intent)
        {
            switch (intent.Action)
            {
                case MediaStore.ActionImageCapture: return Handset.HasCamera ? "camera" : null;
                case Intent.ActionGetContent:
                case Intent.ActionChooser: return "gallery";
                case "android.intent.action.VIEW": return intent.Data != null ? "browser" : null;
                case Settings.ActionLocationSourceSettings: return "settings";
                case OAuth2Authenticator.ActionSignIn: return "sign-in";
                default: return null;
            }
        }

        /// <summary>
        /// Starts an activity of the app (created later on the main thread) or opens a screen of
        /// one of the device's apps.
        /// </summary>
        internal static void StartActivity(Activity from, Intent intent, int requestCode)
        {
            if (intent.Component != null)
            {
                if (!typeof(Activity).IsAssignableFrom(intent.Component) || Manifest.Entry(intent.Component) == null)
                {
                    throw new InvalidOperationException("Unable to find explicit activity class " + intent.Component.FullName + "; have you declared this activity in your AndroidManifest.xml?");
                }
                MainThread.Post(() => Launch(from, intent, requestCode));
                return;
            }
            string app = AppFor(intent);
            if (app == null)
            {
                throw new InvalidOperationException("No Activity found to handle " + intent);
            }
            var screen = new SystemIntent(intent, from, requestCode, app);
            SystemIntents.Add(screen);
            MainThread.Post(() =>
            {
                PauseTop();
                screen.IsOpen = true;
                Stack.Add(screen);
            });
        }

        internal static void SendBroadcast(Intent intent)
        {
            SystemIntents.Add(new SystemIntent(intent, null, -1, "broadcast"));
        }

        static void PauseTop()
        {
            var top = Stack.LastOrDefault() as Activity;
            if (top != null && top.IsResumed)
            {
                top.PerformPause();
            }
        }

        internal static void Launch(Activity from, Intent intent, int requestCode)
        {
            PauseTop();
            var activity = (Activity)System.Activator.CreateInstance(intent.Component);
            ResourceFiles.App = ResourceFiles.App ?? intent.Component.Assembly;
            activity.Intent = intent;
            activity.Caller = requestCode >= 0 ? from : null;
            activity.RequestCode = requestCode;
            activity.ActionBar.Title = Manifest.Label(intent.Component);
            Stack.Add(activity);
            activity.PerformCreate();
            if (!activity.Finishing && Stack.LastOrDefault() == activity)
            {
                activity.PerformResume();
            }
        }

        /// <summary>
        /// Finishes the activity later on the main thread: it pauses and leaves, its dialogs
        /// close, its result goes to the activity that asked for one, and the one below resumes.
        /// </summary>
        internal static void Finish(Activity activity)
        {
            if (activity.Finishing)
            {
                return;
            }
            activity.Finishing = true;
            MainThread.Post(() =>
            {
                if (!Stack.Contains(activity))
                {
                    return;
                }
                if (activity.IsResumed)
                {
                    activity.PerformPause();
                }
                Stack.Remove(activity);
                Dialogs.RemoveAll(d => d.Owner == activity);
                if (activity.Caller != null && Stack.Contains(activity.Caller))
                {
                    activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                }
                ResumeTop();
            });
        }

        static void ResumeTop()
        {
            var top = Stack.LastOrDefault() as Activity;
            if (top != null && !top.IsResumed && !top.Finishing)
            {
                top.PerformResume();
            }
        }

        /// <summary>
        /// Closes the system screen on top with a result, which goes to the activity that asked
        /// for one; that activity resumes.
        /// </summary>
        internal static void Close(SystemIntent screen, Result result, Intent data)
        {
            screen.IsOpen = false;
            screen.Result = result;
            Stack.Remove(screen);
            if (screen.RequestCode >= 0 && screen.From != null && Stack.Contains(screen.From))
            {
                screen.From.PerformActivityResult(screen.RequestCode, result, data);
            }
            ResumeTop();
        }

        internal static void FinishAll()
        {
            foreach (var activity in Activities.ToList())
            {
                Finish(activity);
            }
        }

        internal static void ShowDialog(ScreenDialog dialog)
        {
            Dialogs.Add(dialog);
        }

        /// <summary>
        /// The file a file:// address or a gallery content:// address stands for.
        /// </summary>
        internal static string PathOf(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file")
            {
                return uri.Path;
            }
            const string gallery = "content://media/external/images/media/";
            string text = uri.ToString();
            int index;
            if (text.StartsWith(gallery) && int.TryParse(text.Substring(gallery.Length), out index) && index >= 1 && index <= Gallery.Count)
            {
                return Gallery[index - 1];
            }
            return null;
        }

        /// <summary>
        /// Adds a picture to the device's gallery; its content:// address.
        /// </summary>
        internal static Android.Net.Uri AddToGallery(string path)
        {
            Gallery.Add(Path.GetFullPath(path));
            return Android.Net.Uri.Parse("content://media/external/images/media/" + Gallery.Count);
        }

        /// <summary>
        /// The media store's answer: one row with the picture's file in the "_data" column, or
        /// null for an address it does not hold.
        /// </summary>
        internal static ICursor Query(Android.Net.Uri uri, string[] projection)
        {
            string path = uri.Scheme == "content" ? PathOf(uri) : null;
            if (path == null)
            {
                return null;
            }
            var columns = projection ?? new[] { MediaStore.Images.Media.InterfaceConsts.Data };
            var row = columns.Select(c => c == MediaStore.Images.Media.InterfaceConsts.Data ? path : null).ToArray();
            return new RowsCursor(columns, new List<string[]> { row });
        }

        /// <summary>
        /// Everything closes: activities finish (pausing the one in front), screens, dialogs and
        /// records are cleared.
        /// </summary>
        internal static void Reset()
        {
            var top = Stack.LastOrDefault() as Activity;
            if (top != null && top.IsResumed)
            {
                top.PerformPause();
            }
            foreach (var activity in Activities)
            {
                activity.Finishing = true;
            }
            Stack.Clear();
            Dialogs.Clear();
            Toasts.Clear();
            SystemIntents.Clear();
            Gallery.Clear();
            Authenticators.Clear();
            LocationManager.Reset();
        }

        sealed class AppContext : Context
        {
        }
    }
}
