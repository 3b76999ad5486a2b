// Stands in for Mono.Android's Android.OS, Android.Util, Android (Manifest), Android.Media, Android.Net,
// Android.Provider, Android.Telephony and Android.Hardware namespaces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android
{
    /// <summary>
    /// Supplies fixed desktop values for device, storage, screen and telephony queries, and keeps
    /// bundle entries in an in-memory dictionary keyed by string.
    /// </summary>
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.OS
{
    using Android.App;

    public enum BuildVersionCodes { Q = 29, Tiramisu = 33 }

    public static class Build
    {
        /// <summary>
        /// Fixed and settable here, while Android reports the real device in read-only fields.
        /// </summary>
        public static string Model { get; set; } = "Desktop";
        public static string Manufacturer { get; set; } = "Generic";
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }

    public interface IParcelable : Runtime.IJavaObject { }

    public abstract class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        public bool ContainsKey(string key) => Map.ContainsKey(key);
        T Read<T>(string key, T fallback) => Map.TryGetValue(key, out var v) && v is T t ? t : fallback;
        public string GetString(string key) => Read<string>(key, null);
        public void PutString(string key, string value) => Map[key] = value;
        public void PutBoolean(string key, bool value) => Map[key] = value;
        public override string ToString() => "Bundle[{" + string.Join(", ", Map.Select(kv => kv.Key + "=" + kv.Value)) + "}]";
    }

    public sealed class Bundle : BaseBundle, IParcelable { }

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
    public enum ComplexUnitType { Dip = 1, Sp = 2 }

    public class AndroidException : Java.Lang.Exception { public AndroidException() { } public AndroidException(string message) : base(message) { } }

    /// <summary>A phone-like screen: 1080x1920 px at density 3 (360x640 dp), portrait.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3f;
        public float ScaledDensity { get; set; } = 3f;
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
                default: return value;
            }
        }
    }

    /// <summary>android.util.Log, written to the console as "[log X/tag] message".</summary>
    public static class Log
    {
        /// <summary>
        /// Returns 0, whereas Android returns the number of bytes written to the log.
        /// </summary>
        public static int Debug(string tag, string msg) { Console.WriteLine("[log D/" + tag + "] " + msg); return 0; }
    }
}

namespace Android.Media
{
    [Flags] public enum RingtoneType { Notification = 2 }
    public class AudioAttributes : Java.Lang.Object { }
    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }
}

namespace Android.Net
{
    /// <summary>android.net.Uri: the URI string as given.</summary>
    public abstract class Uri : Java.Lang.Object
    {
        sealed class StringUri : Uri { public StringUri(string s) : base(s) { } }
        readonly string _text;
        protected Uri(string text) { _text = text ?? ""; }
        public static Uri Parse(string uriString) => new StringUri(uriString);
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
    public enum PhoneType { None = 0 }

    /// <summary>A device without a phone radio.</summary>
    public class TelephonyManager : Java.Lang.Object
    {
        public PhoneType PhoneType => PhoneType.None;
    }
}

namespace Android.Hardware
{
    public enum CameraFacing { Back = 0, Front = 1 }

    /// <summary>The old camera API (a desktop has no camera).</summary>
    public class Camera : Java.Lang.Object { }
}
