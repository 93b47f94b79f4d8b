// Part of the stand-in device: Android.App (Activity with its life cycle, the activity attribute,
// AlertDialog, the action bar, fragments).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Handheld;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }

        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>
    /// One screen of the app. The device creates it from an intent and drives its life cycle:
    /// OnCreate, OnResume, OnPause when covered or finished, OnActivityResult before it resumes.
    /// </summary>
    public class Activity : Context
    {
        public Activity()
        {
            FragmentManager = new FragmentManager(this);
        }

        public Intent Intent { get; set; }

        public ActionBar ActionBar { get; } = new ActionBar();

        public FragmentManager FragmentManager { get; }

        /// <summary>
        /// The view tree SetContentView inflated.
        /// </summary>
        public View ContentView { get; private set; }

        /// <summary>
        /// Whether the activity is in front and running.
        /// </summary>
        public bool IsResumed { get; internal set; }

        internal bool ResumedOnce;
        internal bool Finishing;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        /// <summary>
        /// The action bar's Up button; no parent activity is declared, so nothing happens here.
        /// </summary>
        public virtual bool OnNavigateUp()
        {
            return false;
        }

        /// <summary>
        /// The Back key finishes the activity.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void SetContentView(int layoutResID)
        {
            ContentView = Inflater.Inflate(this, layoutResID);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return ContentView == null ? null : ContentView.FindViewById<T>(id);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Phone.StartActivity(this, intent, requestCode);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish()
        {
            Phone.Finish(this);
        }

        public void RunOnUiThread(Action action)
        {
            if (MainThread.IsCurrent)
            {
                action();
            }
            else
            {
                MainThread.Post(action);
            }
        }

        internal void PerformCreate()
        {
            // Android passes a saved Bundle when it recreates an activity, but this stub always
            // passes null, as on a first launch.
            OnCreate(null);
        }

        internal void PerformResume()
        {
            IsResumed = true;
            ResumedOnce = true;
            OnResume();
            FragmentManager.Show();
        }

        internal void PerformPause()
        {
            IsResumed = false;
            OnPause();
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }
    }

    public class ActionBar
    {
        public string Title { get; set; }

        /// <summary>
        /// The drawable id SetLogo gave.
        /// </summary>
        public int Logo { get; private set; }

        /// <summary>
        /// What SetBackgroundDrawable gave.
        /// </summary>
        public Drawable Background { get; private set; }

        /// <summary>
        /// Whether the bar shows the Up arrow.
        /// </summary>
        public bool DisplayHomeAsUp { get; private set; }

        public bool HomeButtonEnabled { get; private set; }

        public void SetLogo(int resId)
        {
            Logo = resId;
        }

        public void SetBackgroundDrawable(Drawable d)
        {
            Background = d;
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
            HomeButtonEnabled = enabled;
        }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            DisplayHomeAsUp = showHomeAsUp;
        }
    }

    public class AlertDialog
    {
        const int ButtonPositive = -1;
        const int ButtonNegative = -2;
        const int ButtonNeutral = -3;

        readonly Context context;
        readonly string title;
        readonly string message;
        readonly List<KeyValuePair<string, int>> buttons;
        readonly Dictionary<int, EventHandler<DialogClickEventArgs>> handlers;

        AlertDialog(Builder builder)
        {
            context = builder.Context;
            title = builder.Title;
            message = builder.Message;
            buttons = new List<KeyValuePair<string, int>>();
            handlers = new Dictionary<int, EventHandler<DialogClickEventArgs>>();
            // Android lays the buttons out as neutral, negative, positive.
            foreach (int which in new[] { ButtonNeutral, ButtonNegative, ButtonPositive })
            {
                string text;
                if (builder.Texts.TryGetValue(which, out text))
                {
                    buttons.Add(new KeyValuePair<string, int>(text, which));
                    handlers[which] = builder.Handlers[which];
                }
            }
        }

        /// <summary>
        /// Puts the dialog on the device's screen; pressing a button closes it, then runs the
        /// button's handler.
        /// </summary>
        public void Show()
        {
            var texts = new List<string>();
            foreach (var b in buttons)
            {
                texts.Add(b.Key);
            }
            Phone.ShowDialog(new ScreenDialog(false, title, message, texts, context, pressed =>
            {
                foreach (var b in buttons)
                {
                    // Buttons are matched by their text, so when two buttons share a text, the
                    // first one in neutral, negative, positive order gets every press. Android
                    // tells the buttons apart by which one was pressed.
                    if (b.Key == pressed)
                    {
                        handlers[b.Value]?.Invoke(this, new DialogClickEventArgs(b.Value));
                        return;
                    }
                }
            }, null));
        }

        public class Builder
        {
            internal readonly Context Context;
            internal string Title;
            internal string Message;
            internal readonly Dictionary<int, string> Texts = new Dictionary<int, string>();
            internal readonly Dictionary<int, EventHandler<DialogClickEventArgs>> Handlers = new Dictionary<int, EventHandler<DialogClickEventArgs>>();

            public Builder(Context context)
            {
                Context = context;
            }

            public Builder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(ButtonPositive, text, handler);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(ButtonNegative, text, handler);
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(ButtonNeutral, text, handler);
            }

            Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                Texts[which] = text;
                Handlers[which] = handler;
                return this;
            }

            public AlertDialog Create()
            {
                return new AlertDialog(this);
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class Fragment
    {
        public Activity Activity { get; internal set; }

        /// <summary>
        /// The activity was shown with the fragment in it.
        /// </summary>
        internal virtual void OnShown()
        {
        }
    }

    public class FragmentManager
    {
        readonly Activity activity;
        readonly Dictionary<string, Fragment> byTag = new Dictionary<string, Fragment>();
        readonly List<Fragment> added = new List<Fragment>();

        internal FragmentManager(Activity activity)
        {
            this.activity = activity;
        }

        /// <summary>
        /// The fragments the committed transactions added.
        /// </summary>
        public IReadOnlyList<Fragment> Fragments => added;

        public Fragment FindFragmentByTag(string tag)
        {
            Fragment fragment;
            return tag != null && byTag.TryGetValue(tag, out fragment) ? fragment : null;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        /// <summary>
        /// Runs a committed transaction, later on the main thread as Android does.
        /// </summary>
        internal void Execute(List<KeyValuePair<string, Fragment>> adds)
        {
            MainThread.Post(() =>
            {
                foreach (var add in adds)
                {
                    add.Value.Activity = activity;
                    added.Add(add.Value);
                    if (add.Key != null)
                    {
                        byTag[add.Key] = add.Value;
                    }
                    if (activity.IsResumed)
                    {
                        add.Value.OnShown();
                    }
                }
            });
        }

        internal void Show()
        {
            foreach (var fragment in added)
            {
                fragment.OnShown();
            }
        }
    }

    public class FragmentTransaction
    {
        readonly FragmentManager manager;
        readonly List<KeyValuePair<string, Fragment>> adds = new List<KeyValuePair<string, Fragment>>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            // The container id is ignored, so the stub puts the fragment in no view. Android
            // attaches the fragment's view to that container.
            adds.Add(new KeyValuePair<string, Fragment>(tag, fragment));
            return this;
        }

        public int Commit()
        {
            // Android throws IllegalStateException when one transaction is committed twice, but
            // this stub has no such check and would queue the same fragments again.
            manager.Execute(adds);
            // Android returns a negative number when the transaction was not added to the back
            // stack, but this stub always returns 0.
            return 0;
        }
    }
}
