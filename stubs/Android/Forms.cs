// Stands in for Xamarin.Forms.Platform.Android (and FormsViewGroup): Forms.Init with desktop platform services,
// FormsAppCompatActivity, ExportRendererAttribute, the legacy renderers, and Xamarin.Android.Net's handler.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AActivityHost = Android.App.ActivityHost;
using AButton = Android.Widget.Button;
using AColor = Android.Graphics.Color;
using AContext = Android.Content.Context;
using AIntent = Android.Content.Intent;
using AListView = Android.Widget.ListView;
using AProgressBar = Android.Widget.ProgressBar;
using ATextView = Android.Widget.TextView;
using AUri = Android.Net.Uri;
using AView = Android.Views.View;
using Bundle = Android.OS.Bundle;
using UiThread = Android.OS.UiThread;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity given to Init.</summary>
        public static AContext Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(AContext activity, Bundle bundle) => Init(activity, bundle, null);

        /// <summary>
        /// Installs the desktop platform services (UI thread = Android.OS.UiThread), device info, system styles and
        /// property store, then registers the default and exported renderers and the [assembly: Dependency] classes
        /// of all loaded assemblies plus those the head assembly references.
        /// </summary>
        public static void Init(AContext activity, Bundle bundle, Assembly resourceAssembly)
        {
            Context = activity ?? throw new ArgumentNullException(nameof(activity));
            if (UiThread.Thread == null) UiThread.Bind();
            if (IsInitialized) return;
            Device.PlatformServices = new AndroidPlatformServices(resourceAssembly ?? activity.GetType().Assembly);
            Device.Info = new AndroidDeviceInfo(activity);
            // Always Phone, unlike Xamarin.Forms on Android, which picks Tablet when the smallest
            // screen width is at least 600 dp.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertyStoreDeserializer>();
            Xamarin.Forms.Platform.Android.Platform.RegisterDefaultRenderers();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Android.Net
{
    /// <summary>The Android-native HTTP handler; on a desktop the managed HttpClientHandler does the work.</summary>
    public class AndroidClientHandler : HttpClientHandler { }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Xamarin.Forms.Application _application;
        bool _started, _sleeping, _resumed;
        List<Page> _visible = new List<Page>();

        protected FormsAppCompatActivity() { }

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>Makes the app current; it is started (SendStart) when the activity starts, as on Android.</summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.Current = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.ModalPushed += OnModalChanged;
            application.ModalPopped += OnModalChanged;
            if (IsStartedOrLater && !_started) { _started = true; application.SendStart(); }
            RefreshVisiblePages();
        }

        bool IsStartedOrLater => State == LifeState.Started || State == LifeState.Resumed || State == LifeState.Paused;

        protected override void OnStart()
        {
            base.OnStart();
            if (_application == null) return;
            if (!_started) { _started = true; _application.SendStart(); }
            else if (_sleeping) { _sleeping = false; _application.SendResume(); }
        }

        protected override void OnResume() { base.OnResume(); _resumed = true; RefreshVisiblePages(); }
        protected override void OnPause() { _resumed = false; base.OnPause(); }

        protected override void OnStop()
        {
            base.OnStop();
            if (_application != null && _started && !_sleeping) { _sleeping = true; _application.SendSleep(); }
        }

        protected override void OnDestroy()
        {
            if (_application != null) { _application.PropertyChanged -= OnApplicationPropertyChanged; _application.ModalPushed -= OnModalChanged; _application.ModalPopped -= OnModalChanged; }
            base.OnDestroy();
        }


        /// <summary>The Forms page first (e.g. a NavigationPage pops), else the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage)) RefreshVisiblePages();
        }

        void OnModalChanged(object sender, EventArgs e) => RefreshVisiblePages();

        void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage" || e.PropertyName == nameof(FlyoutPage.Detail)) RefreshVisiblePages();
        }

        /// <summary>
        /// What the Android page renderers do: the shown page chain (top modal page or MainPage, then the current page
        /// of each navigation/tabbed/flyout container) gets Appearing when it comes on screen and Disappearing when it
        /// leaves (push, pop, tab or detail change, modal push/pop, MainPage change).
        /// </summary>
        void RefreshVisiblePages()
        {
            var chain = new List<Page>();
            if (_resumed && _application?.MainPage != null)
                for (Page p = _application.MainPage.Navigation.ModalStack.LastOrDefault() ?? _application.MainPage; p != null && !chain.Contains(p);
                     p = p is FlyoutPage f ? f.Detail : (p as IPageContainer<Page>)?.CurrentPage)
                    chain.Add(p);
            foreach (var page in _visible) page.PropertyChanged -= OnPagePropertyChanged;
            foreach (var gone in Enumerable.Reverse(_visible).Where(p => !chain.Contains(p)).ToList()) gone.SendDisappearing();
            foreach (var page in chain) { page.PropertyChanged += OnPagePropertyChanged; if (!_visible.Contains(page)) page.SendAppearing(); }
            _visible = chain;
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
    }

    public class FormsViewGroup : global::Android.Views.ViewGroup
    {
        public FormsViewGroup(AContext context) : base(context) { }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context) { }
        protected VisualElementRenderer() : this(Forms.Context) { }

        public TElement Element { get; private set; }

        /// <summary>Attaches the element: calls OnElementChanged, then follows its PropertyChanged.</summary>
        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= HandlePropertyChanged;
            Element = element;
            if (element != null) { element.PropertyChanged += HandlePropertyChanged; Platform.SetRenderer(element, this); }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);
        void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(AContext context) : base(context) { }
        protected ViewRenderer() { }

        public TNativeView Control { get; private set; }
        protected virtual TNativeView CreateNativeControl() => default(TNativeView);

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            if (control != null) AddView(control);
        }

        /// <summary>Creates the native control on the first element and copies the element's values onto it.</summary>
        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null) { var control = CreateNativeControl(); if (control != null) SetNativeControl(control); }
            if (Control != null) UpdateNativeControl(null);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && Element != null) UpdateNativeControl(e.PropertyName);
        }

        /// <summary>Copies element values to the control (all when <paramref name="propertyName"/> is null).</summary>
        internal virtual void UpdateNativeControl(string propertyName)
        {
            // Only IsVisible is followed here; Android's renderers also carry opacity, background
            // color, scale, rotation and translation onto the view, so changes to those leave the
            // control untouched.
            if (propertyName == null || propertyName == VisualElement.IsVisibleProperty.PropertyName)
                Control.Visibility = Element.IsVisible ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
        }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(AContext context) : base(context) { }
    }

    public class LabelRenderer : ViewRenderer<Label, ATextView>
    {
        public LabelRenderer(AContext context) : base(context) { }
        public LabelRenderer() { }
        protected override ATextView CreateNativeControl() => new ATextView(Context);
        internal override void UpdateNativeControl(string p)
        {
            base.UpdateNativeControl(p);
            // FormattedText is flattened to plain text through ToString, so per-span colors and
            // fonts are lost, unlike Android's LabelRenderer, which builds a styled span string.
            if (p == null || p == Label.TextProperty.PropertyName || p == Label.FormattedTextProperty.PropertyName) Control.Text = Element.Text ?? Element.FormattedText?.ToString();
            if ((p == null || p == Label.TextColorProperty.PropertyName) && !Element.TextColor.IsDefault) Control.SetTextColor(Element.TextColor.ToAndroid());
            if ((p == null || p == Label.FontSizeProperty.PropertyName) && Element.FontSize > 0) Control.SetTextSize(global::Android.Util.ComplexUnitType.Sp, (float)Element.FontSize);
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(AContext context) : base(context) { }
        public ButtonRenderer() { }
        protected override AButton CreateNativeControl()
        {
            var button = new AButton(Context);
            // Only Clicked reaches the element; Android's button renderer also sends Pressed and
            // Released from touch events, which never fire here.
            button.Click += (s, e) => ((IButtonController)Element)?.SendClicked();
            return button;
        }
        internal override void UpdateNativeControl(string p)
        {
            base.UpdateNativeControl(p);
            if (p == null || p == Button.TextProperty.PropertyName) Control.Text = Element.Text;
            if ((p == null || p == Button.TextColorProperty.PropertyName) && !Element.TextColor.IsDefault) Control.SetTextColor(Element.TextColor.ToAndroid());
        }
    }

    /// <summary>Shared by editor and entry: text goes both ways between element and native field.</summary>
    public abstract class TextInputRenderer<TElement, TControl> : ViewRenderer<TElement, TControl> where TElement : InputView where TControl : global::Android.Widget.EditText
    {
        protected TextInputRenderer(AContext context) : base(context) { }
        protected TextInputRenderer() { }
        protected abstract TControl CreateEditText();
        protected override TControl CreateNativeControl()
        {
            var edit = CreateEditText();
            edit.TextChanged += (s, e) => { if (Element != null && Element.Text != edit.Text) ((IElementController)Element).SetValueFromRenderer(InputView.TextProperty, edit.Text); };
            return edit;
        }
        internal override void UpdateNativeControl(string p)
        {
            base.UpdateNativeControl(p);
            // Only the text is copied; Placeholder, MaxLength and Keyboard stay off the native
            // field, unlike Android's entry and editor renderers.
            if ((p == null || p == InputView.TextProperty.PropertyName) && Control.Text != (Element.Text ?? "")) Control.Text = Element.Text;
        }
    }

    public abstract class EditorRendererBase<TControl> : TextInputRenderer<Editor, TControl> where TControl : global::Android.Widget.EditText
    {
        protected EditorRendererBase(AContext context) : base(context) { }
        protected EditorRendererBase() { }
    }

    public class EditorRenderer : EditorRendererBase<FormsEditText>
    {
        public EditorRenderer(AContext context) : base(context) { }
        public EditorRenderer() { }
        protected override FormsEditText CreateEditText() => new FormsEditText(Context);
    }

    public abstract class EntryRendererBase<TControl> : TextInputRenderer<Entry, TControl> where TControl : global::Android.Widget.EditText
    {
        protected EntryRendererBase(AContext context) : base(context) { }
        protected EntryRendererBase() { }
    }

    public class EntryRenderer : EntryRendererBase<FormsEditText>
    {
        public EntryRenderer(AContext context) : base(context) { }
        public EntryRenderer() { }
        protected override FormsEditText CreateEditText() => new FormsEditText(Context);
    }

    public class ListViewRenderer : ViewRenderer<ListView, AListView>
    {
        public ListViewRenderer(AContext context) : base(context) { }
        public ListViewRenderer() { }
        /// <summary>
        /// No adapter is set, so the native list shows none of the element's items, unlike
        /// Android's ListViewRenderer, which builds rows from its cells.
        /// </summary>
        protected override AListView CreateNativeControl() => new AListView(Context);
    }

    public class ProgressBarRenderer : ViewRenderer<ProgressBar, AProgressBar>
    {
        public ProgressBarRenderer(AContext context) : base(context) { }
        public ProgressBarRenderer() { }
        /// <summary>
        /// Progress and ProgressColor are not copied, so the native bar never moves, unlike
        /// Android's renderer.
        /// </summary>
        protected override AProgressBar CreateNativeControl() => new AProgressBar(Context);
    }

    public static class ColorExtensions
    {
        static int Channel(double v) => (int)Math.Round(Math.Max(0, Math.Min(1, v)) * 255);
        public static AColor ToAndroid(this Color self) => new AColor(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));
    }

    /// <summary>Renderer lookup and creation (what the Android platform does when it shows a page).</summary>
    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> s_renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>
        /// Only these six views get a renderer here, where Android registers one for nearly every
        /// view, layout and page; CreateRenderers just marks the rest platform-enabled.
        /// </summary>
        internal static void RegisterDefaultRenderers()
        {
            var r = Registrar.Registered;
            r.Register(typeof(Label), typeof(LabelRenderer));
            r.Register(typeof(Button), typeof(ButtonRenderer));
            r.Register(typeof(Entry), typeof(EntryRenderer));
            r.Register(typeof(Editor), typeof(EditorRenderer));
            r.Register(typeof(ListView), typeof(ListViewRenderer));
            r.Register(typeof(ProgressBar), typeof(ProgressBarRenderer));
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element) => element != null && s_renderers.TryGetValue(element, out var r) ? r : null;

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer)
        {
            s_renderers.Remove(element);
            if (renderer != null) s_renderers.Add(element, renderer);
            ((IVisualElementController)element).IsPlatformEnabled = renderer != null;
        }

        /// <summary>Creates the registered renderer for the element (ctor (Context) or ()) and sets the element on it; null if none is registered.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, AContext context)
        {
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return null;
            var withContext = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(AContext) }, null);
            var renderer = (IVisualElementRenderer)(withContext != null ? withContext.Invoke(new object[] { context }) : Activator.CreateInstance(type, true));
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>
        /// Creates renderers for the element and its logical descendants that have a registered renderer and none yet,
        /// and marks every visual element of the tree platform-enabled (as Android's page/layout renderers do), so Forms layout runs.
        /// </summary>
        public static IList<IVisualElementRenderer> CreateRenderers(Element root, AContext context)
        {
            var created = new List<IVisualElementRenderer>();
            void Walk(Element e)
            {
                if (e is VisualElement ve && GetRenderer(ve) == null)
                {
                    var r = CreateRendererWithContext(ve, context);
                    if (r != null) created.Add(r); else ((IVisualElementController)ve).IsPlatformEnabled = true;
                }
                foreach (var child in ((IElementController)e).LogicalChildren) Walk(child);
            }
            if (root != null) Walk(root);
            return created;
        }
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        readonly Assembly _head;
        public AndroidPlatformServices(Assembly head) { _head = head; }

        public bool IsInvokeRequired => !UiThread.IsCurrent;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light, unlike Android, where Forms reports Dark when the device is in night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);
        public Ticker CreateTicker() => new AndroidTicker();

        /// <summary>All loaded assemblies, plus the ones the head references (loaded here so their attributes are seen).</summary>
        public Assembly[] GetAssemblies()
        {
            var list = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
            foreach (var name in _head.GetReferencedAssemblies())
            {
                try { var a = Assembly.Load(name); if (!list.Contains(a)) list.Add(a); }
                catch (Exception) { }
            }
            if (!list.Contains(_head)) list.Add(_head);
            return list.ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? "")).Select(b => b.ToString("x2")));
        }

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
                default: return typeof(Label).IsAssignableFrom(targetElementType) || typeof(Button).IsAssignableFrom(targetElementType) ? 14 : 18;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode) return null;
                var copy = new MemoryStream();
                await (await response.Content.ReadAsStreamAsync().ConfigureAwait(false)).CopyToAsync(copy).ConfigureAwait(false);
                copy.Position = 0;
                return copy;
            }
        }

        /// <summary>
        /// Backed by a plain folder under FilesDirectory rather than the .NET IsolatedStorageFile
        /// that Forms on Android uses; paths are joined to it after their leading slashes are
        /// stripped.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorageFolder(Path.Combine(AActivityHost.FilesDirectory, ".isolated-storage"));

        /// <summary>As on Android: an ACTION_VIEW intent, which ActivityHost records in ExternalIntents.</summary>
        public void OpenUriAction(Uri uri) =>
            (Forms.Context ?? global::Android.App.Application.Context).StartActivity(new AIntent(AIntent.ActionView, AUri.Parse(uri.OriginalString)).AddFlags(global::Android.Content.ActivityFlags.NewTask));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick() { if (callback()) UiThread.PostDelayed(Tick, interval); }
            UiThread.PostDelayed(Tick, interval);
        }

        public void QuitApplication() => AActivityHost.FinishAll();

        /// <summary>Text views are measured at half the font size per character and 1.25 font sizes per line.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text; double fontSize;
            switch (view)
            {
                case Label l: text = l.Text ?? l.FormattedText?.ToString() ?? ""; fontSize = l.FontSize; break;
                case Button b: text = b.Text ?? ""; fontSize = b.FontSize; break;
                case Entry en: text = en.Text ?? en.Placeholder ?? ""; fontSize = en.FontSize; break;
                case Editor ed: text = ed.Text ?? ""; fontSize = ed.FontSize; break;
                default: return new SizeRequest(new Size(40, 40));
            }
            if (fontSize <= 0) fontSize = 14;
            // Unlike Android, which measures the native view of the element's renderer, this
            // estimates from the text: a Button "OK" at size 14 is 2*14*0.5+32 = 46 wide and
            // max(1*14*1.25, 44) = 44 high; a 100-character Label at 14 under a 280 width
            // constraint wraps to ceil(700/280) = 3 lines, 280 wide and 52.5 high.
            double width = text.Length * fontSize * 0.5 + (view is Button ? 32 : 0), lines = 1;
            if (widthConstraint > 0 && !double.IsInfinity(widthConstraint) && width > widthConstraint) { lines = Math.Ceiling(width / widthConstraint); width = widthConstraint; }
            double height = Math.Max(lines * fontSize * 1.25, view is Label ? 0 : 44);
            return new SizeRequest(new Size(width, height), new Size(Math.Min(width, fontSize), fontSize * 1.25));
        }
    }

    sealed class AndroidDeviceInfo : DeviceInfo
    {
        readonly global::Android.Util.DisplayMetrics _metrics;
        public AndroidDeviceInfo(AContext context) { _metrics = context.Resources.DisplayMetrics; CurrentOrientation = DeviceOrientation.Portrait; }
        public override Size PixelScreenSize => new Size(_metrics.WidthPixels, _metrics.HeightPixels);
        public override Size ScaledScreenSize => new Size(_metrics.WidthPixels / _metrics.Density, _metrics.HeightPixels / _metrics.Density);
        public override double ScalingFactor => _metrics.Density;
    }

    /// <summary>
    /// Animation ticks every 16 ms on the UI thread while animations run. QUASALIO_ANIMATIONS=0 turns the device's
    /// animations off (animator duration scale 0, as UI tests on a phone run): Forms then finishes each at once.
    /// </summary>
    sealed class AndroidTicker : Ticker
    {
        public override bool SystemEnabled => System.Environment.GetEnvironmentVariable("QUASALIO_ANIMATIONS") != "0";
        Timer _timer;
        protected override void EnableTimer()
        {
            _timer?.Dispose();
            _timer = new Timer(_ => UiThread.Post(() => { if (_timer != null) SendSignals(); }), null, 16, 16);
        }
        protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
    }

    /// <summary>The device styles Forms looks up (Device.Styles.*).</summary>
    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        static Style LabelStyle(double size) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
        public IResourceDictionary GetSystemResources() => new ResourceDictionary
        {
            [Device.Styles.TitleStyleKey] = LabelStyle(24), [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
            [Device.Styles.BodyStyleKey] = LabelStyle(16), [Device.Styles.CaptionStyleKey] = LabelStyle(12),
            [Device.Styles.ListItemTextStyleKey] = LabelStyle(16), [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
        };
    }

    /// <summary>Application.Properties, kept in files/PropertyStore.forms under the data folder.</summary>
    public sealed class PropertyStoreDeserializer : IDeserializer
    {
        static string FilePath => Path.Combine(AActivityHost.FilesDirectory, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            try
            {
                if (!File.Exists(FilePath)) return Task.FromResult<IDictionary<string, object>>(null);
                using (var stream = File.OpenRead(FilePath))
                    return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream));
            }
            catch (Exception e)
            {
                Console.WriteLine("[forms] could not read the property store: " + e.Message);
                return Task.FromResult<IDictionary<string, object>>(null);
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var tmp = FilePath + ".tmp";
            using (var stream = File.Create(tmp))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            if (File.Exists(FilePath)) File.Delete(FilePath);
            File.Move(tmp, FilePath);
            return Task.FromResult(0);
        }
    }

    sealed class IsolatedStorageFolder : IIsolatedStorageFile
    {
        readonly string _root;
        public IsolatedStorageFolder(string root) { _root = root; Directory.CreateDirectory(root); }
        string Full(string path) => Path.Combine(_root, path.TrimStart('/', '\\'));
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.FromResult(0); }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }
}
