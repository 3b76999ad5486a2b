// Stands in for the Java interop layer of Mono.Android: Java.Lang, Java.IO and Android.Runtime.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Lets bound Java types hold plain managed values: Java.Lang.Object keeps a boxed value for
    /// the implicit conversions, equality and the explicit casts back, and Java.IO.File works on
    /// the local file system.
    /// </summary>
    public enum JniHandleOwnership { DoNotTransfer = 0 }

    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager { public static void UpdateIdValues() { } }
}

namespace Java.Lang
{
    using Android.Runtime;

    public interface ICharSequence : IJavaObject
    {
        string ToString();
    }

    /// <summary>Base of every bound Java type. Also boxes plain values, as Xamarin's implicit conversions do.</summary>
    public class Object : IJavaObject
    {
        internal object Boxed;
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
        internal Object(object boxed) { Boxed = boxed; }
        public IntPtr Handle { get; private set; }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        public override string ToString() => Boxed != null ? Convert.ToString(Boxed, System.Globalization.CultureInfo.InvariantCulture) : GetType().FullName + "@" + GetHashCode().ToString("x");
        public override bool Equals(object obj) => Boxed != null && obj is Object o ? Equals(Boxed, o.Boxed) : ReferenceEquals(this, obj);
        public override int GetHashCode() => Boxed?.GetHashCode() ?? base.GetHashCode();

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        /// <summary>
        /// Long, bool and double go into a plain Object rather than into Java.Lang.Long,
        /// Java.Lang.Boolean or Java.Lang.Double as in Xamarin.Android; the explicit casts below
        /// read them back from Boxed.
        /// </summary>
        public static implicit operator Object(long value) => new Object((object)value);
        public static implicit operator Object(bool value) => new Object((object)value);
        public static implicit operator Object(double value) => new Object((object)value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => value?.Boxed is IConvertible c ? c.ToInt32(null) : throw new InvalidCastException("Not a boxed number: " + value);
        public static explicit operator long(Object value) => value?.Boxed is IConvertible c ? c.ToInt64(null) : throw new InvalidCastException("Not a boxed number: " + value);
        public static explicit operator bool(Object value) => value?.Boxed is IConvertible c ? c.ToBoolean(null) : throw new InvalidCastException("Not a boxed boolean: " + value);
        public static explicit operator double(Object value) => value?.Boxed is IConvertible c ? c.ToDouble(null) : throw new InvalidCastException("Not a boxed number: " + value);
    }

    public sealed class String : Object, ICharSequence
    {
        public String(string value) : base((object)(value ?? "")) { }
    }

    public sealed class Integer : Object
    {
        public Integer(int value) : base((object)value) { }
    }

    /// <summary>java.lang.Class: here only a wrapper around a managed type.</summary>
    public sealed class Class : Object
    {
        Class(Type type) { Type = type; }
        public Type Type { get; }
        public static Class FromType(Type type) => type == null ? throw new ArgumentNullException(nameof(type)) : new Class(type);
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }
    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
    public class RuntimeException : Exception { public RuntimeException() { } public RuntimeException(string message) : base(message) { } }
    public class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string message) : base(message) { } }
}

namespace Java.IO
{
    using IOPath = System.IO.Path;

    public class IOException : Java.Lang.Exception { public IOException() { } public IOException(string message) : base(message) { } }
    public class FileNotFoundException : IOException { public FileNotFoundException() { } public FileNotFoundException(string message) : base(message) { } }

    /// <summary>java.io.File over a real path of the local file system.</summary>
    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname ?? throw new ArgumentNullException(nameof(pathname)); }
        public File(string parent, string child) : this(Join(parent, child)) { }
        public File(File parent, string child) : this(Join(parent?.Path, child)) { }
        static string Join(string parent, string child)
        {
            if (string.IsNullOrEmpty(parent)) return child ?? "";
            if (string.IsNullOrEmpty(child)) return parent;
            return IOPath.Combine(parent, child.TrimStart('/'));
        }

        public string Path { get; }
        public string AbsolutePath => IOPath.GetFullPath(Path).TrimEnd('/') is var p && p.Length > 0 ? p : "/";
        public bool IsDirectory => System.IO.Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);
        public bool Exists() => IsDirectory || IsFile;
        /// <summary>
        /// Permissions are not changed; the result only reports whether the path exists, unlike
        /// Java, which changes the read permission and returns whether that succeeded.
        /// </summary>
        public bool SetReadable(bool readable) => Exists();
        public bool Mkdirs() { if (Exists()) return false; System.IO.Directory.CreateDirectory(Path); return true; }
        public override string ToString() => Path;
    }
}
