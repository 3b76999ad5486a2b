// Stands in for Mono.Android's Android.Content, Android.Content.PM and Android.Content.Res namespaces:
// a Context backed by local folders, intents, package information and resources.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";

        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual string PackageName => ActivityHost.PackageName;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual ApplicationInfo ApplicationInfo => ApplicationInfo.ForThisApp();
        public virtual Context ApplicationContext => ActivityHost.Application;
        public virtual Resources Resources => Resources.Instance;
        public virtual Resources.Theme Theme => Resources.NewTheme();
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual Java.IO.File GetExternalFilesDir(string type) =>
            new Java.IO.File(ActivityHost.Dir(string.IsNullOrEmpty(type) ? ActivityHost.ExternalFilesDirectory : Path.Combine(ActivityHost.ExternalFilesDirectory, type)));
        public string GetString(int resId) => Resources.GetString(resId);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case TelephonyService: return new Android.Telephony.TelephonyManager();
                case NotificationService: return NotificationManager.Instance;
                case AlarmService: return new AlarmManager();
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case LayoutInflaterService: return Android.Views.LayoutInflater.From(this);
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent) => ActivityHost.StartActivity(this, intent, -1);
        public virtual Permission CheckSelfPermission(string permission) => ActivityHost.Check(permission);

        /// <summary>
        /// Only this app's own package name gives a context, and that context is this same object;
        /// Android can also build a context for another installed package.
        /// </summary>
        public virtual Context CreatePackageContext(string packageName, PackageContextFlags flags) =>
            packageName == PackageName ? this : throw new PackageManager.NameNotFoundException("Application package " + packageName + " not found");
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// The base context is dropped, unlike Android's ContextWrapper, which forwards its calls
        /// to it; every member here answers from the Context defaults, which read ActivityHost.
        /// </summary>
        public ContextWrapper(Context @base) { }
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Flags]
    public enum PackageContextFlags { IncludeCode = 1 }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1, NewDocument = 0x80000, ClearTop = 0x4000000,
        NewTask = 0x10000000, SingleTop = 0x20000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        Android.OS.Bundle _extras;
        readonly List<string> _categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// The context is ignored and only the target type is kept, unlike Android, which takes the
        /// component's package from that context.
        /// </summary>
        public Intent(Context packageContext, System.Type type) { ComponentType = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        /// <summary>The managed class this explicit intent targets (activity or receiver).</summary>
        public System.Type ComponentType { get; set; }
        /// <summary>Like Android, null while no extra was put.</summary>
        public Android.OS.Bundle Extras => _extras;
        Android.OS.Bundle Ext => _extras ?? (_extras = new Android.OS.Bundle());

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        /// <summary>
        /// Categories go into a list, so adding one twice keeps both and ToString shows both,
        /// unlike Android, whose Intent keeps its categories as a set.
        /// </summary>
        public Intent AddCategory(string category) { _categories.Add(category); return this; }
        public Intent PutExtra(string name, string value) { Ext.PutString(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Ext.PutBoolean(name, value); return this; }
        public string GetStringExtra(string name) => _extras?.GetString(name);

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (_categories.Count > 0) parts.Add("cat=[" + string.Join(",", _categories) + "]");
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (ComponentType != null) parts.Add("cmp=" + ComponentType.FullName);
            if (_extras != null) parts.Add("(has extras)");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Label { get; set; }
    }

    public class ContentProvider : Java.Lang.Object { }

    public class DialogClickEventArgs : EventArgs { }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags] public enum PackageInfoFlags { Activities = 0x1 }
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    /// <summary>Knows exactly one installed package: this app (see ActivityHost for its identity).</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCameraFlash = "android.hardware.camera.flash";

        internal static readonly PackageManager Instance = new PackageManager();

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }

        /// <summary>System features the desktop claims to have (none by default: no camera, flash or telephony).</summary>
        public static HashSet<string> SystemFeatures { get; } = new HashSet<string>();

        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != ActivityHost.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { VersionName = ActivityHost.VersionName, VersionCode = ActivityHost.VersionCode };
        }

        public virtual Android.Content.Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName != ActivityHost.PackageName || ActivityHost.LauncherActivity == null) return null;
            return new Android.Content.Intent(Android.Content.Intent.ActionMain) { ComponentType = ActivityHost.LauncherActivity }
                .AddCategory(Android.Content.Intent.CategoryLauncher);
        }

        public virtual bool HasSystemFeature(string name) => SystemFeatures.Contains(name);
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public int LabelRes { get; set; }
        public Java.Lang.ICharSequence NonLocalizedLabel { get; set; }
        internal static ApplicationInfo ForThisApp() => new ApplicationInfo { LabelRes = 0, NonLocalizedLabel = new Java.Lang.String(ActivityHost.AppLabel) };
    }
}

namespace Android.Content.Res
{
    public enum Orientation { Portrait = 1, Landscape = 2 }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    /// <summary>The app's resources. There are no compiled resources on a desktop: ids resolve to blank drawables,
    /// and string lookups throw NotFoundException as Android does for unknown ids.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public class NotFoundException : Android.Util.AndroidException { public NotFoundException(string message) : base(message) { } }

        public class Theme : Java.Lang.Object
        {
            /// <summary>
            /// The attrs are ignored and the array is always empty, unlike Android, which fills it
            /// with the theme's values for those attributes.
            /// </summary>
            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray();
        }

        public Theme NewTheme() => new Theme();
        /// <summary>
        /// Any id, known or not, gives a transparent drawable, unlike Android, which throws
        /// Resources.NotFoundException for an id it lacks.
        /// </summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
        public string GetString(int id) => throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
    }

    public class TypedArray : Java.Lang.Object
    {
        public void Recycle() { }
    }

    /// <summary>Reads the files of ActivityHost.AssetsDirectory.</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        public Stream Open(string fileName)
        {
            var path = Path.Combine(ActivityHost.AssetsDirectory, fileName ?? "");
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }
}
