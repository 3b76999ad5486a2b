// Stands in for Mono.Android's Android.OS, Android.Util, Android (Manifest), Android.Media, Android.Net,
// Android.Provider, Android.Telephony and Android.Hardware namespaces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string Camera = "android.permission.CAMERA";
            public const string Internet = "android.permission.INTERNET";
        }
    }
}

namespace Android.OS
{
    using Android.App;

    public enum BuildVersionCodes { Base = 1, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static string Model { get; set; } = "Desktop";
        public static string Manufacturer { get; set; } = "Generic";
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
            public static string Release { get; set; } = "13";
            public static string Sdk => ((int)SdkInt).ToString();
        }
    }

    public interface IParcelable : Runtime.IJavaObject { }
    public interface IBinder : Runtime.IJavaObject { }

    public abstract class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        public bool ContainsKey(string key) => Map.ContainsKey(key);
        public int Size() => Map.Count;
        public ICollection<string> KeySet() => Map.Keys.ToList();
        public void Remove(string key) => Map.Remove(key);
        public void Clear() => Map.Clear();
        public Java.Lang.Object Get(string key) => Map.TryGetValue(key, out var v) ? v as Java.Lang.Object ?? (v is string s ? (Java.Lang.Object)s : new Java.Lang.Object(v)) : null;
        T Read<T>(string key, T fallback) => Map.TryGetValue(key, out var v) && v is T t ? t : fallback;
        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string defaultValue) => Read(key, defaultValue);
        public int GetInt(string key, int defaultValue = 0) => Read(key, defaultValue);
        public long GetLong(string key, long defaultValue = 0) => Read(key, defaultValue);
        public bool GetBoolean(string key, bool defaultValue = false) => Read(key, defaultValue);
        public void PutString(string key, string value) => Map[key] = value;
        public void PutInt(string key, int value) => Map[key] = value;
        public void PutLong(string key, long value) => Map[key] = value;
        public void PutBoolean(string key, bool value) => Map[key] = value;
        internal void Put(string key, object value) => Map[key] = value;
        public override string ToString() => "Bundle[{" + string.Join(", ", Map.Select(kv => kv.Key + "=" + kv.Value)) + "}]";
    }

    public sealed class Bundle : BaseBundle, IParcelable
    {
        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) PutAll(other); }
        public void PutAll(Bundle other) { foreach (var kv in other.Map) Map[kv.Key] = kv.Value; }
    }

    public sealed class PersistableBundle : BaseBundle, IParcelable { }

    public static class Environment
    {
        public const string MediaMounted = "mounted";
        public static string ExternalStorageState { get; set; } = MediaMounted;
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(ActivityHost.ExternalStorageDirectory);
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public interface IAttributeSet { }

    public class AndroidException : Java.Lang.Exception { public AndroidException() { } public AndroidException(string message) : base(message) { } }

    /// <summary>A phone-like screen: 1080x1920 px at density 3 (360x640 dp), portrait.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3f;
        public float ScaledDensity { get; set; } = 3f;
        public int DensityDpi => (int)(Density * 160);
        public float Xdpi { get; set; } = 480f;
        public float Ydpi { get; set; } = 480f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            metrics = metrics ?? new DisplayMetrics();
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }
    }

    /// <summary>android.util.Log, written to the console as "[log X/tag] message".</summary>
    public static class Log
    {
        static int Write(string level, string tag, string msg) { Console.WriteLine("[log " + level + "/" + tag + "] " + msg); return 0; }
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, string msg, Java.Lang.Throwable tr) => Write("E", tag, msg + " " + tr);
        public static int Wtf(string tag, string msg) => Write("F", tag, msg);
    }
}

namespace Android.Media
{
    [Flags] public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }
    public class AudioAttributes : Java.Lang.Object { }
    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : type == RingtoneType.Alarm ? "alarm_alert" : "ringtone"));
    }
}

namespace Android.Net
{
    /// <summary>android.net.Uri over System.Uri (also holds relative or opaque strings).</summary>
    public abstract class Uri : Java.Lang.Object
    {
        sealed class StringUri : Uri { public StringUri(string s) : base(s) { } }
        readonly string _text;
        protected Uri(string text) { _text = text ?? ""; }
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public static Uri FromFile(Java.IO.File file) => new StringUri("file://" + file.AbsolutePath);
        System.Uri Sys => System.Uri.TryCreate(_text, UriKind.Absolute, out var u) ? u : null;
        public string Scheme => Sys?.Scheme;
        public string Path => Sys?.AbsolutePath ?? _text;
        public override string ToString() => _text;
        public override bool Equals(object obj) => obj is Uri u && u._text == _text;
        public override int GetHashCode() => _text.GetHashCode();
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
    }
}

namespace Android.Telephony
{
    public enum PhoneType { None = 0, Gsm = 1, Cdma = 2, Sip = 3 }

    /// <summary>A device without a phone radio.</summary>
    public class TelephonyManager : Java.Lang.Object
    {
        public PhoneType PhoneType => PhoneType.None;
    }
}

namespace Android.Hardware
{
    public enum CameraFacing { Back = 0, Front = 1 }

    /// <summary>The old camera API; a desktop has no camera, so NumberOfCameras is 0.</summary>
    public class Camera : Java.Lang.Object
    {
        public static int NumberOfCameras => 0;
    }
}
