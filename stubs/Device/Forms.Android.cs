// Part of the stand-in device: the Forms Android platform the head calls (Forms.Init and
// Forms.Context, FormsApplicationActivity.LoadApplication, the label, editor and page renderers,
// ExportRenderer) and FormsMaps.Init. Forms itself is the real Xamarin.Forms package.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Handheld;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static bool alertsShown;

        /// <summary>
        /// The activity Init was given.
        /// </summary>
        public static Context Context { get; private set; }

        /// <summary>
        /// Sets Forms up on the device: its platform services (Android, the device's main
        /// thread), the system resources, the renderers the app exports, and alerts on the
        /// device's screen.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            if (!alertsShown)
            {
                alertsShown = true;
                MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName, (page, alert) => FormsScreen.ShowAlert(page, alert));
            }
        }

        sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !MainThread.IsCurrent;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action)
            {
                MainThread.Post(action);
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                MainThread.StartTimer(interval, callback);
            }

            public Ticker CreateTicker()
            {
                return new MainTicker();
            }

            /// <summary>
            /// The assemblies loaded, so DependencyService and the registrar find the app's.
            /// </summary>
            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
                var text = new StringBuilder();
                foreach (byte b in hash)
                {
                    text.Append(b.ToString("x2"));
                }
                return text.ToString();
            }

            /// <summary>
            /// Android's sizes, in scaled pixels.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var client = new HttpClient();
                var response = await client.GetAsync(uri, cancellationToken);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStreamAsync();
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                throw new NotSupportedException("The device has no isolated storage.");
            }

            /// <summary>
            /// Device.OpenUri: a VIEW intent to the device's browser.
            /// </summary>
            public void OpenUriAction(Uri uri)
            {
                Forms.Context.StartActivity(new Intent("android.intent.action.VIEW").SetData(Android.Net.Uri.Parse(uri.ToString())));
            }

            public void QuitApplication()
            {
                Phone.FinishAll();
            }

            /// <summary>
            /// Nothing is drawn, so nothing has a size of its own.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                return new SizeRequest(new Size(0, 0));
            }
        }

        /// <summary>
        /// The animation clock: a signal every 16 ms on the main thread while Forms wants it.
        /// </summary>
        sealed class MainTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => MainThread.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// The device's screen for Forms: 1080 x 1920 pixels at density 3, portrait.
        /// </summary>
        sealed class PhoneInfo : DeviceInfo
        {
            public PhoneInfo()
            {
                CurrentOrientation = DeviceOrientation.Portrait;
            }

            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary();
            }
        }
    }

    /// <summary>
    /// Names the renderer the platform uses for a kind of element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        /// <summary>
        /// Whether Init ran.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The maps need nothing of the device: the Forms map holds what the page gives it.
        /// </summary>
        public static void Init(Android.App.Activity activity, Bundle bundle)
        {
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The activity that shows a Forms application.
    /// </summary>
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Shows the application's main page and starts the application.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            FormsScreen.Load(this, application);
        }

        /// <summary>
        /// Back goes to the Forms pages first (a modal page or the navigation stack pops);
        /// only when they do not use it does the activity finish.
        /// </summary>
        public override void OnBackPressed()
        {
            if (FormsScreen.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>
    /// What the device knows of every renderer: it hands it its element.
    /// </summary>
    interface IElementRenderer
    {
        void SetElement(VisualElement element);

        global::Android.Views.View NativeView { get; }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IRegisterable, IElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer() : base(Forms.Context)
        {
        }

        public TElement Element { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        void IElementRenderer.SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        global::Android.Views.View IElementRenderer.NativeView => NativeView;

        internal virtual global::Android.Views.View NativeView => this;
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        internal override global::Android.Views.View NativeView => Control;
    }

    /// <summary>
    /// A label as a text view that follows the label's text.
    /// </summary>
    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new global::Android.Widget.TextView(Context));
                }
                Control.Text = e.NewElement.Text;
                e.NewElement.PropertyChanged += (s, p) =>
                {
                    if (p.PropertyName == Label.TextProperty.PropertyName)
                    {
                        Control.Text = Element.Text;
                    }
                };
            }
        }
    }

    /// <summary>
    /// An editor as an edit text that follows the editor's text.
    /// </summary>
    public class EditorRenderer : ViewRenderer<Editor, global::Android.Widget.EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new global::Android.Widget.EditText(Context));
                }
                Control.Text = e.NewElement.Text;
                e.NewElement.PropertyChanged += (s, p) =>
                {
                    if (p.PropertyName == Editor.TextProperty.PropertyName)
                    {
                        Control.Text = Element.Text;
                    }
                };
            }
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
    }
}
