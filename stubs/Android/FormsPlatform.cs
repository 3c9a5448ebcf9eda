// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init (platform services on the device's UI thread, system
// resources, renderer registration), FormsAppCompatActivity (LoadApplication, lifecycle, back key) and the renderer
// base classes; the pages themselves are shown by the text screen (Android.StandIn.Screen).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.StandIn;
using AndroidX.AppCompat.App;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    /// <summary>Registers a renderer for a Forms view type.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    /// <summary>Start of Forms on Android.</summary>
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Puts the platform services (main thread, timers, assemblies), the device info and the system resources in
        /// place and registers the renderers the app exports.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(activity.GetType().Assembly);
            Device.Info = new AndroidDeviceInfo();
            // The idiom is fixed at Phone and the flow direction at left-to-right here, whereas
            // Xamarin.Forms on Android picks Tablet for a wide enough screen and takes the
            // direction from the device's layout configuration.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The activity that hosts a Forms application.</summary>
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application application;
        bool started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>Shows <paramref name="app"/>'s main page on the screen.</summary>
        protected void LoadApplication(Application app)
        {
            application = app ?? throw new ArgumentNullException(nameof(app));
            Application.Current = app;
            AndroidDevice.Current.Screen.Attach(app);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null)
                return;
            if (!started)
                application.SendStart();
            else
                application.SendResume();
            started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        /// <summary>The top modal page, else the main page, takes the back key; unhandled, the activity's runs.</summary>
        public override void OnBackPressed()
        {
            var main = application?.MainPage;
            var modal = main?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
                return;
            }
            if (main != null && main.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }

    /// <summary>The element of a renderer before and after a change.</summary>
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

    /// <summary>Renders one Forms element; the screen creates it when the element is first shown.</summary>
    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }

    /// <summary>A renderer with one native control that mirrors the element's text.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Widget.TextView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// The native control must be a TextView in this stub, whereas Xamarin.Forms accepts any
        /// Android view; the text is the only thing mirrored between the control and the element.
        /// </summary>
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            FocusedChild = control;
            control.TextChanged += (s, e) => OnControlTextChanged(control.Text);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (Control == null)
                SetNativeControl(CreateNativeControl());
            if (e.OldElement != null)
                e.OldElement.PropertyChanged -= ElementPropertyChanged;
            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanged += ElementPropertyChanged;
                Control.Text = ElementText(e.NewElement);
            }
        }

        void ElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => Control.Text = ElementText(Element);

        protected abstract TNativeView CreateNativeControl();

        /// <summary>The text the control shows for <paramref name="element"/>.</summary>
        protected abstract string ElementText(TView element);

        /// <summary>Text edited in the control goes back to the element (editable controls only).</summary>
        protected virtual void OnControlTextChanged(string text)
        {
        }
    }

    /// <summary>The native editable text of Entry and Editor.</summary>
    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override string ElementText(Entry element) => element.Text;

        protected override void OnControlTextChanged(string text) => Element.Text = text;
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override string ElementText(Editor element) => element.Text;

        protected override void OnControlTextChanged(string text) => Element.Text = text;
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);

        protected override string ElementText(Picker element) => element.SelectedIndex < 0 ? "" : element.Items[element.SelectedIndex];
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, global::Android.Widget.EditText>
    {
        public DatePickerRenderer(Context context) : base(context)
        {
        }

        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);

        protected override string ElementText(DatePicker element) => element.Date.ToString(element.Format);
    }

    /// <summary>Forms' platform services on the stand-in device.</summary>
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly Assembly appAssembly;

        public AndroidPlatformServices(Assembly appAssembly)
        {
            this.appAssembly = appAssembly;
        }

        public bool IsInvokeRequired => !AndroidDevice.Current.Ui.IsCurrent;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => AppCompatDelegate.DefaultNightMode == AppCompatDelegate.ModeNightYes ? OSAppTheme.Dark : OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => AndroidDevice.Current.Ui.Post(action);

        public Ticker CreateTicker() => new UiTicker();

        /// <summary>The app's assemblies: the head and the assemblies it references, not the framework's.</summary>
        public Assembly[] GetAssemblies()
        {
            // Only the head and the non-framework assemblies it references directly are listed, so
            // an assembly reached only through another one is left out; Xamarin.Forms returns
            // every assembly loaded in the app domain.
            var list = new List<Assembly> { appAssembly };
            foreach (var name in appAssembly.GetReferencedAssemblies())
                if (!name.Name.StartsWith("System", StringComparison.Ordinal) && !name.Name.StartsWith("Microsoft", StringComparison.Ordinal) && name.Name != "netstandard" && name.Name != "mscorlib")
                    list.Add(Assembly.Load(name));
            return list.ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Android's named font sizes in sp.</summary>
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
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default:
                    return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) || typeof(SearchBar).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public void OpenUriAction(Uri uri) => AndroidDevice.Current.OpenUri(uri.ToString());

        public void StartTimer(TimeSpan interval, Func<bool> callback) => AndroidDevice.Current.Ui.StartTimer(interval, callback);

        public void QuitApplication() => AndroidDevice.Current.Activity?.Finish();

        /// <summary>A text view's size from its text length and font size; other views have none of their own.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var (text, fontSize) = view switch
            {
                Label l => (l.Text, l.FontSize),
                Button b => (b.Text, b.FontSize),
                Entry e => (e.Text ?? e.Placeholder, e.FontSize),
                _ => ("", 14.0),
            };
            // The size is estimated at 0.6 of the font size per character and 1.2 of it per line,
            // where Xamarin.Forms measures the native view; for example, 20 characters at size 14
            // with a width limit of 100 give a width of 100 (168 capped), 2 lines (168 / 100
            // rounded up) and a height of 33.6.
            var width = Math.Min((text ?? "").Length * fontSize * 0.6, widthConstraint);
            var lines = width <= 0 ? 1 : Math.Ceiling((text ?? "").Length * fontSize * 0.6 / Math.Max(width, 1));
            return new SizeRequest(new Size(width, lines * fontSize * 1.2));
        }
    }

    /// <summary>The app's private file store (Forms keeps its image cache there): a folder in the device data folder.</summary>
    sealed class AppStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "isolated", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>Animation frames every 16 ms on the UI thread.</summary>
    sealed class UiTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer()
        {
            // Frames come from a thread-pool timer every 16 ms that posts to the UI thread, unlike
            // Forms' Android ticker, which follows the display's animation frames.
            timer = new Timer(_ => AndroidDevice.Current.Ui?.Post(() => SendSignals(), timer: true), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>The screen of the device: 1080 x 2400 px at 2.625 (411 x 914 dp).</summary>
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The screen size and density are fixed here; Xamarin.Forms reads them from the device's
        /// display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2400);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2400 / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }

    /// <summary>The device styles (Device.Styles keys) with Android's text sizes.</summary>
    sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, double size) => resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return resources;
        }
    }
}
