// Part of the stand-in device: Handset, its face for the host's start and for tests. One device
// per process; every call may come from any thread but the device's main thread, and every act
// runs on the main thread, then waits until the device is idle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Provider;
using Android.Views;
using Android.Widget;
using CheckBox = Android.Widget.CheckBox;
using Xamarin.Forms;

namespace Handheld
{
    public static class Handset
    {
        /// <summary>
        /// The device's language, as Java's Locale.Default gives it (e.g. "en_US", "el_GR").
        /// </summary>
        public static string Language { get; set; } = "en_US";

        /// <summary>
        /// Whether the device has a camera app (it has by default).
        /// </summary>
        public static bool HasCamera { get; set; } = true;

        /// <summary>
        /// How long a wait for the device lasts before it fails.
        /// </summary>
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);

        static Handset()
        {
            MainThread.WaitingOnUser = () => Phone.Dialogs.Count > 0 || Phone.OpenScreen != null;
        }

        /// <summary>
        /// After each piece of work on the main thread.
        /// </summary>
        internal static void AfterWork()
        {
            FormsScreen.Refresh();
        }

        // ---- running ----

        /// <summary>
        /// Starts the app as Android does: the launcher activity of the app's manifest, by its
        /// class; then runs until idle. The app's files folder (SpecialFolder.Personal, under
        /// HOME) is made first if missing.
        /// </summary>
        public static void Start()
        {
            Act(() =>
            {
                if (Phone.Stack.Count > 0)
                {
                    throw new InvalidOperationException("The app is already running; Reset the device first.");
                }
                // The app's own files folder exists once the app is installed, as on Android.
                Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
                Type launcher = Manifest.ActivityType(Manifest.Launcher);
                ResourceFiles.App = launcher.Assembly;
                Phone.StartActivity(null, new Intent(Phone.Application, launcher), -1);
            });
        }

        /// <summary>
        /// Between tests: every activity finishes, the Forms application goes, timers stop, the
        /// screen's records (dialogs, toasts, system intents, gallery), the location and the
        /// crashes are cleared. The main thread stays.
        /// </summary>
        public static void Reset()
        {
            MainThread.EnsureStarted();
            try
            {
                MainThread.WaitIdle(TimeSpan.FromSeconds(5));
            }
            catch (Exception)
            {
                // Whatever the last test left running or crashed on is dropped with it.
            }
            MainThread.Call(() =>
            {
                Phone.Reset();
                FormsScreen.Clear();
                Xamarin.Forms.Application.Current = null;
                return 0;
            });
            MainThread.Forget();
            Language = "en_US";
            HasCamera = true;
        }

        /// <summary>
        /// Runs until nothing is queued or running on the main thread, no timer's first tick is
        /// due and no async handler still runs (unless it waits for the user: a dialog or system
        /// screen is open). Throws if the app crashed meanwhile, or on timeout.
        /// </summary>
        public static void RunUntilIdle(TimeSpan? timeout = null)
        {
            MainThread.WaitIdle(timeout ?? Timeout);
        }

        /// <summary>
        /// Runs until the condition (checked on the main thread) holds. Throws if the app crashed
        /// meanwhile, or on timeout.
        /// </summary>
        public static void RunUntil(Func<bool> condition, TimeSpan? timeout = null)
        {
            MainThread.EnsureStarted();
            var end = DateTime.UtcNow + (timeout ?? Timeout);
            while (!MainThread.Call(condition))
            {
                MainThread.ThrowNewCrash();
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("The condition did not hold within " + (timeout ?? Timeout) + ".");
                }
                System.Threading.Thread.Sleep(10);
            }
            MainThread.ThrowNewCrash();
        }

        /// <summary>
        /// Runs code on the main thread (where the app's objects live), then until idle.
        /// </summary>
        public static void OnMain(Action action)
        {
            Act(action);
        }

        /// <summary>
        /// Reads something on the main thread, without waiting for idle.
        /// </summary>
        public static T OnMain<T>(Func<T> func)
        {
            return MainThread.Call(func);
        }

        /// <summary>
        /// Everything the app crashed with since the last Reset.
        /// </summary>
        public static IReadOnlyList<Exception> Crashes
        {
            get
            {
                lock (MainThread.Crashes)
                {
                    return MainThread.Crashes.ToList();
                }
            }
        }

        static void Act(Action action)
        {
            MainThread.Call(() =>
            {
                action();
                return 0;
            });
            MainThread.WaitIdle(Timeout);
        }

        // ---- the screen ----

        /// <summary>
        /// The app's activity in front (it may be covered by a system screen).
        /// </summary>
        public static Activity TopActivity => OnMain(() => Phone.TopActivity);

        /// <summary>
        /// The app's running activities, bottom to top.
        /// </summary>
        public static IReadOnlyList<Activity> Activities => OnMain(() => Phone.Activities.ToList());

        /// <summary>
        /// The Forms page shown in the Forms activity (null when that activity is gone).
        /// </summary>
        public static Page Page => OnMain(() => FormsScreen.Shown);

        public static string PageTitle => OnMain(() => FormsScreen.Shown?.Title);

        /// <summary>
        /// An element of the shown page by x:Name (FindByName), else the first showing that text.
        /// </summary>
        public static Element Find(string nameOrText)
        {
            return OnMain(() => FormsScreen.Find(nameOrText));
        }

        /// <summary>
        /// The text an element of the shown page shows (label, button, entry, editor).
        /// </summary>
        public static string Text(string nameOrText)
        {
            return OnMain(() => FormsScreen.TextOf(Need(nameOrText)));
        }

        /// <summary>
        /// The native view a renderer made for an element of the shown page, if one ran.
        /// </summary>
        public static Android.Views.View NativeView(string nameOrText)
        {
            return OnMain(() => FormsScreen.NativeViewOf(Need(nameOrText)));
        }

        /// <summary>
        /// The toolbar items of the shown page.
        /// </summary>
        public static IReadOnlyList<ToolbarItem> ToolbarItems => OnMain(() => FormsScreen.Shown?.ToolbarItems.ToList() ?? new List<ToolbarItem>());

        /// <summary>
        /// The open dialogs, oldest first.
        /// </summary>
        public static IReadOnlyList<ScreenDialog> Dialogs => OnMain(() => Phone.Dialogs.ToList());

        /// <summary>
        /// The dialog in front, or null.
        /// </summary>
        public static ScreenDialog Dialog => OnMain(() => Phone.Dialogs.LastOrDefault());

        /// <summary>
        /// The texts of every toast shown since the last Reset, oldest first.
        /// </summary>
        public static IReadOnlyList<string> Toasts => OnMain(() => Phone.Toasts.ToList());

        /// <summary>
        /// A view of the activity in front, by the name of its id.
        /// </summary>
        public static T View<T>(string idName) where T : Android.Views.View
        {
            return OnMain(() => (T)NeedView(idName, false));
        }

        /// <summary>
        /// What the screen shows, as text: the activities, the one in front (its Forms page with
        /// toolbar and elements, or its views and map), system screens, dialogs and toasts.
        /// </summary>
        public static string Dump()
        {
            return OnMain(() =>
            {
                var text = new StringBuilder();
                text.AppendLine("Activities: " + string.Join(" > ", Phone.Stack.Select(s => s is Activity a ? a.GetType().Name : "[" + s + "]")));
                var top = Phone.TopActivity;
                if (top != null)
                {
                    text.AppendLine("Activity " + top.GetType().FullName + " \"" + top.ActionBar.Title + "\"" + (top.IsResumed ? "" : " (paused)"));
                    if (top == FormsScreen.Activity)
                    {
                        FormsScreen.Dump(text);
                    }
                    else
                    {
                        DumpView(text, top.ContentView, 1);
                        var map = MapOf(top);
                        if (map != null)
                        {
                            DumpMap(text, map);
                        }
                    }
                }
                if (Phone.OpenScreen != null)
                {
                    text.AppendLine("System screen " + Phone.OpenScreen);
                }
                foreach (var dialog in Phone.Dialogs)
                {
                    text.AppendLine(dialog.ToString());
                }
                foreach (var toast in Phone.Toasts)
                {
                    text.AppendLine("Toast \"" + toast + "\"");
                }
                return text.ToString();
            });
        }

        static void DumpView(StringBuilder text, Android.Views.View view, int depth)
        {
            if (view == null)
            {
                return;
            }
            string name = view.Id != 0 ? ResourceFiles.IdName(view.Id) : null;
            string line = null;
            switch (view)
            {
                case CheckBox box:
                    line = (box.Checked ? "[x] " : "[ ] ") + "\"" + box.Text + "\"";
                    break;
                case TextView textView:
                    line = "\"" + textView.Text + "\"" + (textView.Hint != null ? " hint \"" + textView.Hint + "\"" : "");
                    break;
                case Spinner spinner:
                    var items = new List<string>();
                    for (int i = 0; spinner.Adapter != null && i < spinner.Adapter.Count; i++)
                    {
                        items.Add(spinner.Adapter.GetItem(i)?.ToString());
                    }
                    line = "\"" + spinner.SelectedItem + "\" of [" + string.Join(", ", items) + "]";
                    break;
                case ImageView image:
                    line = image.Drawable is Android.Graphics.Drawables.BitmapDrawable shown && shown.Bitmap != null
                        ? "image " + shown.Bitmap.Width + "x" + shown.Bitmap.Height
                        : "no image";
                    break;
            }
            if (name != null || line != null)
            {
                text.Append(new string(' ', 2 * depth)).Append(view.GetType().Name);
                if (name != null)
                {
                    text.Append(" ").Append(name);
                }
                if (line != null)
                {
                    text.Append(" ").Append(line);
                }
                if (view.Visibility != ViewStates.Visible)
                {
                    text.Append(" (" + view.Visibility.ToString().ToLowerInvariant() + ")");
                }
                text.AppendLine();
                depth++;
            }
            if (view is ViewGroup group)
            {
                foreach (var child in group.Children)
                {
                    DumpView(text, child, depth);
                }
            }
        }

        static void DumpMap(StringBuilder text, GoogleMap map)
        {
            var camera = map.CameraPosition;
            text.AppendLine("  Map" + (camera != null ? " camera " + camera.Target + " zoom " + camera.Zoom : ""));
            foreach (var marker in map.Markers)
            {
                text.AppendLine("    Marker " + marker.Id + " \"" + marker.Title + "\" " + marker.Position);
            }
            foreach (var circle in map.Circles)
            {
                text.AppendLine("    Circle " + circle.Center + " radius " + circle.Radius);
            }
        }

        // ---- acting on the Forms page ----

        /// <summary>
        /// Taps an element of the shown page (by x:Name, else by its text): a button is clicked;
        /// otherwise the nearest view, from it up, with a tap gesture recognizer is tapped.
        /// </summary>
        public static void Tap(string nameOrText)
        {
            Act(() =>
            {
                var element = Need(nameOrText);
                if (element is IButtonController button)
                {
                    button.SendClicked();
                    return;
                }
                for (var view = element as Xamarin.Forms.View; view != null; view = view.Parent as Xamarin.Forms.View)
                {
                    var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap != null)
                    {
                        tap.SendTapped(view);
                        return;
                    }
                }
                throw new InvalidOperationException("Tapping " + nameOrText + " does nothing: it is no button and nothing around it is tappable.");
            });
        }

        /// <summary>
        /// Taps a toolbar item of the shown page by its text or icon file.
        /// </summary>
        public static void TapToolbarItem(string textOrIcon)
        {
            Act(() =>
            {
                NeedFormsInFront();
                var item = FormsScreen.Shown.ToolbarItems.FirstOrDefault(i => i.Text == textOrIcon || (i.IconImageSource as FileImageSource)?.File == textOrIcon);
                if (item == null)
                {
                    throw new InvalidOperationException("The page has no toolbar item " + textOrIcon + ".");
                }
                ((IMenuItemController)item).Activate();
            });
        }

        /// <summary>
        /// Types into an entry, editor or search bar of the shown page: its text becomes the text.
        /// </summary>
        public static void Type(string nameOrText, string text)
        {
            Act(() =>
            {
                switch (Need(nameOrText))
                {
                    case Entry entry: entry.Text = text; break;
                    case Editor editor: editor.Text = text; break;
                    case SearchBar search: search.Text = text; break;
                    default: throw new InvalidOperationException(nameOrText + " takes no typing.");
                }
            });
        }

        /// <summary>
        /// Taps row number index (from 0) of a list view of the shown page.
        /// </summary>
        public static void TapItem(string listName, int index)
        {
            Act(() =>
            {
                var list = Need(listName) as ListView ?? throw new InvalidOperationException(listName + " is no list view.");
                ((IListViewController)list).NotifyRowTapped(index, null);
            });
        }

        static Element Need(string nameOrText)
        {
            NeedFormsInFront();
            var element = FormsScreen.Find(nameOrText);
            if (element == null)
            {
                throw new InvalidOperationException("The page " + FormsScreen.Shown.GetType().Name + " shows no " + nameOrText + ".");
            }
            if (!FormsScreen.IsVisible(element) || (element is VisualElement v && !v.IsEnabled))
            {
                throw new InvalidOperationException(nameOrText + " is hidden or disabled.");
            }
            return element;
        }

        static void NeedFormsInFront()
        {
            NeedFront(FormsScreen.Activity);
            if (FormsScreen.Shown == null)
            {
                throw new InvalidOperationException("No Forms page is shown.");
            }
        }

        /// <summary>
        /// The user can only reach what is in front: no dialog, no system screen over it.
        /// </summary>
        static void NeedFront(Activity activity)
        {
            if (activity == null || Phone.Stack.LastOrDefault() != activity)
            {
                throw new InvalidOperationException("That screen is not in front: " + (Phone.Stack.LastOrDefault() ?? "nothing") + " is.");
            }
            if (Phone.Dialogs.Count > 0)
            {
                throw new InvalidOperationException("A dialog is in front: " + Phone.Dialogs.Last());
            }
        }

        // ---- dialogs and keys ----

        /// <summary>
        /// Presses a button, by its text, of the dialog in front that has it: the dialog closes,
        /// then its handler runs (a Forms alert answers true for Accept, false for Cancel).
        /// </summary>
        public static void Press(string buttonText)
        {
            Act(() =>
            {
                var dialog = Phone.Dialogs.LastOrDefault(d => d.Buttons.Contains(buttonText));
                if (dialog == null)
                {
                    throw new InvalidOperationException("No open dialog has a button " + buttonText + ".");
                }
                Phone.Dialogs.Remove(dialog);
                dialog.Press(buttonText);
            });
        }

        /// <summary>
        /// The Back key: it cancels the dialog in front, else closes the system screen in front
        /// (result Canceled), else goes to the activity in front (OnBackPressed; the Forms
        /// activity hands it to the pages first).
        /// </summary>
        public static void Back()
        {
            Act(() =>
            {
                if (Phone.Dialogs.Count > 0)
                {
                    var dialog = Phone.Dialogs.Last();
                    Phone.Dialogs.Remove(dialog);
                    dialog.Cancel();
                }
                else if (Phone.OpenScreen != null)
                {
                    Phone.Close(Phone.OpenScreen, Result.Canceled, null);
                }
                else if (Phone.TopActivity != null)
                {
                    Phone.TopActivity.OnBackPressed();
                }
            });
        }

        /// <summary>
        /// The Up arrow of the action bar of the activity in front (when it shows one).
        /// </summary>
        public static void Up()
        {
            Act(() =>
            {
                var top = Phone.TopActivity;
                NeedFront(top);
                if (!top.ActionBar.DisplayHomeAsUp)
                {
                    throw new InvalidOperationException(top.GetType().Name + " shows no Up arrow.");
                }
                top.OnNavigateUp();
            });
        }

        // ---- acting on native views ----

        /// <summary>
        /// Clicks a view of the activity in front by the name of its id.
        /// </summary>
        public static void Click(string idName)
        {
            Act(() => NeedView(idName, true).PerformClick());
        }

        /// <summary>
        /// Types into an edit text of the activity in front: its text becomes the text.
        /// </summary>
        public static void TypeText(string idName, string text)
        {
            Act(() =>
            {
                var edit = NeedView(idName, true) as EditText ?? throw new InvalidOperationException(idName + " is no edit text.");
                edit.Text = text;
            });
        }

        /// <summary>
        /// Picks the item showing the text from a spinner of the activity in front.
        /// </summary>
        public static void Pick(string idName, string itemText)
        {
            Act(() =>
            {
                var spinner = NeedView(idName, true) as Spinner ?? throw new InvalidOperationException(idName + " is no spinner.");
                for (int i = 0; spinner.Adapter != null && i < spinner.Adapter.Count; i++)
                {
                    if (spinner.Adapter.GetItem(i)?.ToString() == itemText)
                    {
                        spinner.SetSelection(i);
                        return;
                    }
                }
                throw new InvalidOperationException(idName + " has no item " + itemText + ".");
            });
        }

        /// <summary>
        /// Checks or unchecks a check box of the activity in front (a click when it differs).
        /// </summary>
        public static void Check(string idName, bool check)
        {
            Act(() =>
            {
                var box = NeedView(idName, true) as CheckBox ?? throw new InvalidOperationException(idName + " is no check box.");
                if (box.Checked != check)
                {
                    box.PerformClick();
                }
            });
        }

        static Android.Views.View NeedView(string idName, bool touch)
        {
            var top = Phone.TopActivity;
            if (top == null)
            {
                throw new InvalidOperationException("No activity is running.");
            }
            if (touch)
            {
                NeedFront(top);
            }
            var view = top.FindViewById<Android.Views.View>(ResourceFiles.Id("Id", idName));
            if (view == null)
            {
                throw new InvalidOperationException(top.GetType().Name + " shows no view " + idName + ".");
            }
            if (touch && !view.IsShown)
            {
                throw new InvalidOperationException(idName + " is not shown.");
            }
            return view;
        }

        // ---- the device's apps ----

        /// <summary>
        /// Every intent the app sent outside itself since the last Reset, oldest first.
        /// </summary>
        public static IReadOnlyList<SystemIntent> SystemIntents => OnMain(() => Phone.SystemIntents.ToList());

        /// <summary>
        /// The system screen in front (camera, gallery, browser, settings, sign-in), or null.
        /// </summary>
        public static SystemIntent SystemScreen => OnMain(() => Phone.OpenScreen);

        /// <summary>
        /// The user finishes the system screen in front with a result (and data), which goes to
        /// the activity that asked for one.
        /// </summary>
        public static void Answer(Result result, Intent data = null)
        {
            Act(() => Phone.Close(NeedScreen(null), result, data));
        }

        /// <summary>
        /// The user takes a picture with the camera in front: the photo's bytes go to the file
        /// the intent's "output" extra names, and the camera answers Ok.
        /// </summary>
        public static void TakePicture(byte[] photo)
        {
            Act(() =>
            {
                var screen = NeedScreen("camera");
                object output;
                if (screen.Intent.Extras.TryGetValue(MediaStore.ExtraOutput, out output) && output is Android.Net.Uri uri)
                {
                    string path = Phone.PathOf(uri);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, photo);
                    Phone.Close(screen, Result.Ok, null);
                }
                else
                {
                    Phone.Close(screen, Result.Ok, new Intent());
                }
            });
        }

        /// <summary>
        /// The user picks a picture file in the gallery (or chooser) in front: it joins the
        /// device's gallery and the gallery answers Ok with its content:// address.
        /// </summary>
        public static void PickImage(string path)
        {
            Act(() =>
            {
                var screen = NeedScreen("gallery");
                Phone.Close(screen, Result.Ok, new Intent().SetData(Phone.AddToGallery(path)));
            });
        }

        /// <summary>
        /// The user signs in on the sign-in screen in front: the account (with these properties,
        /// e.g. "access_token") completes the authenticator; OAuth2 requests with the account
        /// answer the profile as a JSON object.
        /// </summary>
        public static void CompleteSignIn(IDictionary<string, string> properties, IDictionary<string, string> profile)
        {
            Act(() =>
            {
                var screen = NeedScreen("sign-in");
                var authenticator = Phone.Authenticators[screen.Intent];
                Phone.Close(screen, Result.Ok, null);
                authenticator.Complete(properties, profile);
            });
        }

        /// <summary>
        /// The user cancels the sign-in screen in front (when it allows cancelling).
        /// </summary>
        public static void CancelSignIn()
        {
            Act(() =>
            {
                var screen = NeedScreen("sign-in");
                var authenticator = Phone.Authenticators[screen.Intent];
                if (!authenticator.AllowCancel)
                {
                    throw new InvalidOperationException("The sign-in screen offers no cancel.");
                }
                Phone.Close(screen, Result.Canceled, null);
                authenticator.Cancel();
            });
        }

        static SystemIntent NeedScreen(string app)
        {
            var screen = Phone.OpenScreen;
            if (screen == null || (app != null && screen.App != app))
            {
                throw new InvalidOperationException("No " + (app ?? "system") + " screen is in front.");
            }
            if (Phone.Dialogs.Count > 0)
            {
                throw new InvalidOperationException("A dialog is in front: " + Phone.Dialogs.Last());
            }
            return screen;
        }

        // ---- location ----

        /// <summary>
        /// The device learns where it is: its GPS and network providers come on, and location
        /// listeners hear of it.
        /// </summary>
        public static void SetLocation(double latitude, double longitude)
        {
            Act(() => Phone.LocationManager.Set(latitude, longitude));
        }

        /// <summary>
        /// The device's location providers go off.
        /// </summary>
        public static void ClearLocation()
        {
            Act(() => Phone.LocationManager.Clear());
        }

        // ---- the map ----

        /// <summary>
        /// The Google map of the activity in front, once it exists (else null).
        /// </summary>
        public static GoogleMap Map => OnMain(() => MapOf(Phone.TopActivity));

        static GoogleMap MapOf(Activity activity)
        {
            var fragment = activity?.FragmentManager.Fragments.OfType<MapFragment>().FirstOrDefault();
            return fragment?.Map;
        }

        /// <summary>
        /// Taps the info window of a marker (by id, e.g. "m0", or title) on the map in front.
        /// </summary>
        public static void TapInfoWindow(string markerIdOrTitle)
        {
            Act(() =>
            {
                var map = NeedMap();
                var marker = map.Markers.FirstOrDefault(m => m.Id == markerIdOrTitle) ?? map.Markers.FirstOrDefault(m => m.Title == markerIdOrTitle);
                if (marker == null)
                {
                    throw new InvalidOperationException("The map has no marker " + markerIdOrTitle + ".");
                }
                map.TapInfoWindow(marker);
            });
        }

        /// <summary>
        /// Taps the map's my-location button (shown when the my-location layer is on).
        /// </summary>
        public static void TapMyLocationButton()
        {
            Act(() =>
            {
                var map = NeedMap();
                if (!map.MyLocationEnabled)
                {
                    throw new InvalidOperationException("The map shows no my-location button.");
                }
                map.TapMyLocationButton();
            });
        }

        static GoogleMap NeedMap()
        {
            var top = Phone.TopActivity;
            NeedFront(top);
            return MapOf(top) ?? throw new InvalidOperationException(top.GetType().Name + " shows no map.");
        }
    }
}
