// Part of the stand-in device: Android.Views and Android.Widget, the views the app's layouts and
// code use, with their real behaviour (clicks, text, checks, selections, progress), and Toast.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Handheld;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>
        /// Id starts at 0 here. On Android a view with no id holds NO_ID (-1), so FindViewById(0)
        /// here finds the first view given no id, where Android finds none.
        /// </summary>
        public int Id { get; set; }

        public ViewStates Visibility { get; set; }

        /// <summary>
        /// The height in pixels the layout gives the view (0 when the layout fixes none).
        /// </summary>
        public int Height { get; internal set; }

        public int Width { get; internal set; }

        public ViewGroup Parent { get; internal set; }

        /// <summary>
        /// The colour SetBackgroundColor gave, if any.
        /// </summary>
        public Color? BackgroundColor { get; private set; }

        public event EventHandler Click;

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public virtual bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Whether the view and all its parents are visible.
        /// </summary>
        public bool IsShown
        {
            get
            {
                // A visible view with no parent counts as shown here. Android also gives false for
                // a view not attached to a window.
                for (View v = this; v != null; v = v.Parent)
                {
                    if (v.Visibility != ViewStates.Visible)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Find(id) as T;
        }

        internal virtual View Find(int id)
        {
            return Id == id ? this : null;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public IReadOnlyList<View> Children => children;

        /// <summary>
        /// AddView only sets Parent and appends. A child that already has a parent is not removed
        /// from it here, where Android throws IllegalStateException.
        /// </summary>
        public void AddView(View child)
        {
            child.Parent = this;
            children.Add(child);
        }

        internal override View Find(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in children)
            {
                var found = child.Find(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = "";

        public string Hint { get; set; }

        /// <summary>
        /// The line limit SetMaxLines gave (-1: none).
        /// </summary>
        public int MaxLines { get; private set; } = -1;

        /// <summary>
        /// The colour SetTextColor gave, if any.
        /// </summary>
        public Color? TextColor { get; private set; }

        public void SetMaxLines(int maxLines)
        {
            MaxLines = maxLines;
        }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class CheckBox : Button
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public bool Checked { get; set; }

        /// <summary>
        /// A click toggles the box, then tells the click listener.
        /// </summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            // This always returns true. Android's CompoundButton returns whether a click listener
            // ran, so it gives false when none is set.
            return true;
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>
        /// What the view shows: a bitmap drawable, or null.
        /// </summary>
        public Drawable Drawable { get; private set; }

        /// <summary>
        /// The address SetImageURI gave, if that is what it shows.
        /// </summary>
        public Android.Net.Uri ImageUri { get; private set; }

        public void SetImageURI(Android.Net.Uri uri)
        {
            ImageUri = uri;
            string path = uri == null ? null : Phone.PathOf(uri);
            Bitmap bitmap = path == null ? null : BitmapFactory.DecodeFile(path);
            Drawable = bitmap == null ? null : new BitmapDrawable(bitmap);
        }

        public void SetImageBitmap(Bitmap bm)
        {
            ImageUri = null;
            Drawable = bm == null ? null : new BitmapDrawable(bm);
        }

        /// <summary>
        /// Shows a drawable of the app's Resources; 0 clears the view.
        /// </summary>
        public void SetImageResource(int resId)
        {
            ImageUri = null;
            Bitmap bitmap = resId == 0 ? null : BitmapFactory.DecodeFile(ResourceFiles.Find("drawable", ResourceFiles.Name("Drawable", resId)));
            Drawable = bitmap == null ? null : new BitmapDrawable(bitmap);
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class SeekBar : View
    {
        int progress;

        public SeekBar(Context context) : base(context)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public int Progress
        {
            get { return progress; }
            // Android clamps progress to the bar's minimum and maximum. Here any int, negatives
            // included, is stored and reported.
            set { SetProgress(value, false); }
        }

        void SetProgress(int value, bool fromUser)
        {
            if (value == progress)
            {
                return;
            }
            progress = value;
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, fromUser));
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }
    }

    /// <summary>
    /// What a spinner shows its items from.
    /// </summary>
    public interface ISpinnerAdapter
    {
        int Count { get; }

        object GetItem(int position);

        long GetItemId(int position);
    }

    public class ArrayAdapter<T> : ISpinnerAdapter
    {
        readonly T[] objects;

        /// <summary>
        /// The context and item layout id are ignored, and SetDropDownViewResource does nothing.
        /// Android uses these layouts to build the rows.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects)
        {
            this.objects = objects;
        }

        public int Count => objects.Length;

        public void SetDropDownViewResource(int resource)
        {
        }

        public object GetItem(int position)
        {
            return objects[position];
        }

        /// <summary>
        /// An array adapter's item id is its position.
        /// </summary>
        public long GetItemId(int position)
        {
            return position;
        }
    }

    public class AdapterView : ViewGroup
    {
        /// <summary>
        /// The id of no row.
        /// </summary>
        public const long InvalidRowId = long.MinValue;

        int notified = -1;

        public AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>
        /// Tells the listener of the selection later, as Android's layout pass does, and only when
        /// it differs from the last one told.
        /// </summary>
        internal void NotifySelection(int position)
        {
            MainThread.Post(() =>
            {
                int now = SelectedItemPosition;
                if (now == position && now != notified && now >= 0)
                {
                    notified = now;
                    ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, now, SelectedItemId));
                }
            });
        }

        internal void ForgetNotified()
        {
            notified = -1;
        }

        public virtual int SelectedItemPosition => -1;

        public virtual long SelectedItemId => InvalidRowId;

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public class Spinner : AdapterView
    {
        ISpinnerAdapter adapter;
        int selected = -1;

        public Spinner(Context context) : base(context)
        {
        }

        /// <summary>
        /// Setting an adapter with items selects the first one, which the listener hears of.
        /// </summary>
        public ISpinnerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                ForgetNotified();
                selected = adapter != null && adapter.Count > 0 ? 0 : -1;
                NotifySelection(selected);
            }
        }

        public override int SelectedItemPosition => selected;

        public override long SelectedItemId => selected >= 0 ? adapter.GetItemId(selected) : InvalidRowId;

        public object SelectedItem => selected >= 0 ? adapter.GetItem(selected) : null;

        public object GetItemAtPosition(int position)
        {
            return adapter == null || position < 0 || position >= adapter.Count ? null : adapter.GetItem(position);
        }

        public void SetSelection(int position)
        {
            if (adapter == null || position < 0 || position >= adapter.Count)
            {
                return;
            }
            selected = position;
            NotifySelection(position);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The context and duration are dropped, and Show only records the text, where Android
        /// displays it for the chosen length.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        /// <summary>
        /// Puts the text on the device's screen record of toasts.
        /// </summary>
        public void Show()
        {
            Phone.Toasts.Add(text);
        }
    }
}
