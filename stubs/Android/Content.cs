// Stands in for Mono.Android's Android.Content, Android.Content.PM and Android.Content.Res namespaces:
// a Context backed by local folders, intents, package information and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        public virtual Java.IO.File FilesDir => new Java.IO.File(ActivityHost.FilesDirectory);
        public virtual Java.IO.File CacheDir => new Java.IO.File(ActivityHost.CacheDirectory);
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
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual void SendBroadcast(Intent intent) => ActivityHost.SendBroadcast(this, intent);
        public virtual Permission CheckSelfPermission(string permission) => ActivityHost.Check(permission);

        public virtual Context CreatePackageContext(string packageName, PackageContextFlags flags) =>
            packageName == PackageName ? this : throw new PackageManager.NameNotFoundException("Application package " + packageName + " not found");
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base) { BaseContext = @base; }
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Context BaseContext { get; private set; }
    }

    [Flags]
    public enum PackageContextFlags { IgnoreSecurity = 2, IncludeCode = 1, Restricted = 4 }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1, ClearTask = 0x8000, NewDocument = 0x80000, ClearTop = 0x4000000,
        NewTask = 0x10000000, SingleTop = 0x20000000, NoHistory = 0x40000000,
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
        public Intent(Context packageContext, System.Type type) { ComponentType = type; Package = packageContext?.PackageName; }
        public Intent(Intent other)
        {
            Action = other.Action; Data = other.Data; Type = other.Type; Flags = other.Flags; ComponentType = other.ComponentType; Package = other.Package;
            _categories.AddRange(other._categories);
            if (other._extras != null) _extras = new Android.OS.Bundle(other._extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public string Package { get; set; }
        public ActivityFlags Flags { get; set; }
        /// <summary>The managed class this explicit intent targets (activity or receiver).</summary>
        public System.Type ComponentType { get; set; }
        public ICollection<string> Categories => _categories;
        /// <summary>Like Android, null while no extra was put.</summary>
        public Android.OS.Bundle Extras => _extras;
        Android.OS.Bundle Ext => _extras ?? (_extras = new Android.OS.Bundle());

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetClass(Context packageContext, System.Type type) { ComponentType = type; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent AddCategory(string category) { _categories.Add(category); return this; }
        public Intent PutExtra(string name, string value) { Ext.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { Ext.PutInt(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Ext.PutBoolean(name, value); return this; }
        public Intent PutExtras(Android.OS.Bundle extras) { Ext.PutAll(extras); return this; }
        public bool HasExtra(string name) => _extras?.ContainsKey(name) ?? false;
        public string GetStringExtra(string name) => _extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => _extras?.GetInt(name, defaultValue) ?? defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras?.GetBoolean(name, defaultValue) ?? defaultValue;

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
        public string Name { get; set; }
    }

    public class ContentProvider : Java.Lang.Object
    {
        public Context Context => ActivityHost.Application;
        public virtual bool OnCreate() => true;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags] public enum PackageInfoFlags { Activities = 0x1, Services = 0x4, MetaData = 0x80, Permissions = 0x1000 }
    [Flags] public enum ConfigChanges { Locale = 0x4, KeyboardHidden = 0x20, Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }

    /// <summary>Knows exactly one installed package: this app (see ActivityHost for its identity).</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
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
            return new PackageInfo
            {
                PackageName = packageName, VersionName = ActivityHost.VersionName, VersionCode = ActivityHost.VersionCode,
                ApplicationInfo = ApplicationInfo.ForThisApp(),
            };
        }

        public virtual ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) =>
            packageName == ActivityHost.PackageName ? ApplicationInfo.ForThisApp() : throw new NameNotFoundException(packageName);

        public virtual Android.Content.Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName != ActivityHost.PackageName || ActivityHost.LauncherActivity == null) return null;
            return new Android.Content.Intent(Android.Content.Intent.ActionMain) { ComponentType = ActivityHost.LauncherActivity, Package = packageName }
                .AddCategory(Android.Content.Intent.CategoryLauncher);
        }

        public virtual bool HasSystemFeature(string name) => SystemFeatures.Contains(name);
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long LongVersionCode => VersionCode;
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public int LabelRes { get; set; }
        public Java.Lang.ICharSequence NonLocalizedLabel { get; set; }
        public string PackageName { get; set; }
        public string DataDir { get; set; }
        public Java.Lang.ICharSequence LoadLabel(PackageManager pm) => NonLocalizedLabel;
        internal static ApplicationInfo ForThisApp() => new ApplicationInfo
        {
            LabelRes = 0, NonLocalizedLabel = new Java.Lang.String(ActivityHost.AppLabel), PackageName = ActivityHost.PackageName,
            DataDir = ActivityHost.Dir(ActivityHost.DataDirectory),
        };
    }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public float FontScale { get; set; } = 1f;
    }

    /// <summary>The app's resources. There are no compiled resources on a desktop: ids resolve to blank drawables,
    /// and string lookups throw NotFoundException as Android does for unknown ids.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        public static Resources System => Instance;
        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public class NotFoundException : Android.Util.AndroidException { public NotFoundException(string message) : base(message) { } }

        public class Theme : Java.Lang.Object
        {
            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(attrs?.Length ?? 0);
        }

        public Theme NewTheme() => new Theme();
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent) { ResourceId = id };
        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);
        public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.Black;
        public string GetString(int id) => throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
    }

    public class TypedArray : Java.Lang.Object
    {
        readonly int _length;
        internal TypedArray(int length) { _length = length; }
        public int Length() => _length;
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

        public string[] List(string path)
        {
            var dir = Path.Combine(ActivityHost.AssetsDirectory, path ?? "");
            return Directory.Exists(dir) ? Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n).ToArray() : new string[0];
        }
    }
}
