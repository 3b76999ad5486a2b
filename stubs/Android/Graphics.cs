// Stands in for Mono.Android's Android.Text (with .Method, .Style, .Util), Android.Graphics and
// Android.Graphics.Drawables namespaces: text values are kept, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Android.Text
{
    /// <summary>
    /// Keeps the text, colour and size values that callers set and read back, with simple
    /// char-count and half-text-size arithmetic standing in for real text measuring and line
    /// breaking.
    /// </summary>
    [Flags] public enum SpanTypes { }
    [Flags] public enum InputTypes { Null = 0, ClassText = 1 }

    public interface ISpanned : Java.Lang.ICharSequence { }
    public interface ISpannable : ISpanned { void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags); }

    public class TextChangedEventArgs : EventArgs { }

    public class SpannableStringBuilder : Java.Lang.Object, ISpannable
    {
        readonly System.Text.StringBuilder _text;
        public SpannableStringBuilder(string text) { _text = new System.Text.StringBuilder(text ?? ""); }
        public List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> Spans { get; } = new List<(Java.Lang.Object, int, int, SpanTypes)>();
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end, flags));
        public override string ToString() => _text.ToString();
    }

    public static class Html
    {
        sealed class Spanned : Java.Lang.Object, ISpanned
        {
            readonly string _text;
            public Spanned(string text) { _text = text; }
            public override string ToString() => _text;
        }
        /// <summary>Turns HTML into its plain text (line breaks for br/p, tags dropped, entities decoded).</summary>
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? "", @"<\s*br\s*/?>|</\s*p\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            return new Spanned(System.Net.WebUtility.HtmlDecode(text));
        }
    }

    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            readonly string _name;
            TruncateAt(string name) { _name = name; }
            public static TruncateAt End { get; } = new TruncateAt("END");
            public override string ToString() => _name;
        }
    }

    /// <summary>Text split into lines: at line breaks and every <c>charsPerLine</c> characters.</summary>
    public class Layout : Java.Lang.Object
    {
        readonly List<int> _ends = new List<int>();
        public Layout(string text, int charsPerLine)
        {
            text = text ?? "";
            for (int start = 0; ;)
            {
                int nl = text.IndexOf('\n', start), paraEnd = nl < 0 ? text.Length : nl, pos = start;
                do { pos += Math.Min(paraEnd - pos, charsPerLine); _ends.Add(nl >= 0 && pos == paraEnd ? pos + 1 : pos); } while (pos < paraEnd);
                if (nl < 0) break;
                start = nl + 1;
            }
        }
        public int LineCount => _ends.Count;
        public int GetLineEnd(int line) => _ends[Math.Max(0, Math.Min(line, _ends.Count - 1))];
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : Runtime.IJavaObject { }
    public class BaseMovementMethod : Java.Lang.Object, IMovementMethod { }
    public class ScrollingMovementMethod : BaseMovementMethod { public static IMovementMethod Instance { get; } = new ScrollingMovementMethod(); }
    public class LinkMovementMethod : ScrollingMovementMethod { public static new IMovementMethod Instance { get; } = new LinkMovementMethod(); }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object { }
    public abstract class ClickableSpan : CharacterStyle { public abstract void OnClick(Android.Views.View widget); }
}

namespace Android.Text.Util
{
    [Flags] public enum MatchOptions { All = 15 }
}

namespace Android.Graphics
{
    /// <summary>An ARGB colour, convertible to its int value as in Xamarin.Android.</summary>
    public struct Color : IEquatable<Color>
    {
        public Color(int argb) { A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
        public static implicit operator int(Color color) => color.ToArgb();
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color DarkGray => new Color(0x44, 0x44, 0x44);
        public static Color Gray => new Color(0x88, 0x88, 0x88);
        /// <summary>#RRGGBB or #AARRGGBB (or black/white/gray/transparent); anything else throws like Android.</summary>
        public static Color ParseColor(string colorString)
        {
            var s = colorString?.Trim() ?? throw new ArgumentNullException(nameof(colorString));
            if (s.StartsWith("#") && (s.Length == 7 || s.Length == 9) && uint.TryParse(s.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out var v))
                return new Color(unchecked((int)(s.Length == 7 ? v | 0xff000000 : v)));
            // Only these four names are known here, while Android's parseColor also accepts other
            // names such as red, blue and green, so those throw IllegalArgumentException in this
            // stub.
            switch (s.ToLowerInvariant()) { case "black": return Black; case "white": return White; case "gray": return Gray; case "transparent": return Transparent; }
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }
        public bool Equals(Color other) => ToArgb() == other.ToArgb();
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => ToArgb();
        public override string ToString() => "#" + ToArgb().ToString("X8");
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Right;
        public int Width() => Right - Left;
    }

    /// <summary>Measures text with a fixed average glyph width of half the text size.</summary>
    public class Paint : Java.Lang.Object
    {
        public float TextSize { get; set; } = 12f;
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Left = 0;
            bounds.Right = (int)Math.Ceiling(Math.Max(0, end - start) * TextSize * 0.5f);
        }
    }

    public struct AndroidBitmapInfo { public uint Width; public uint Height; }

    /// <summary>A decoded image. A desktop decodes nothing: DecodeFile returns null as for an unreadable file.</summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        Bitmap() { }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public void Recycle() { }
        /// <summary>
        /// The new bitmap only records the requested size: src and filter are ignored and no pixels
        /// exist, unlike Android, which draws a scaled copy of src.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap { Width = dstWidth, Height = dstHeight };
        /// <summary>
        /// Always false with nothing written to stream, where Android encodes the bitmap into the
        /// stream and returns true on success.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream) => false;
        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat() { }
            public static CompressFormat Png { get; } = new CompressFormat();
            public static CompressFormat Jpeg { get; } = new CompressFormat();
        }
    }

    public static class BitmapExtensions
    {
        public static AndroidBitmapInfo GetBitmapInfo(this Bitmap bitmap) => new AndroidBitmapInfo { Width = (uint)bitmap.Width, Height = (uint)bitmap.Height };
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public bool InPurgeable { get; set; }
        }
        public static Bitmap DecodeFile(string pathName, Options opts) => null;
    }
}

namespace Android.Graphics.Drawables
{
    public enum ShapeType { Rectangle = 0 }

    public abstract class Drawable : Java.Lang.Object { }

    public class ColorDrawable : Drawable
    {
        /// <summary>
        /// The colour is dropped, whereas Android's ColorDrawable keeps it and paints it.
        /// </summary>
        public ColorDrawable(Color color) { }
    }

    /// <summary>Keeps nothing: no drawable is ever drawn or read back.</summary>
    public class GradientDrawable : Drawable
    {
        public void SetShape(ShapeType shape) { }
        public void SetColor(Color color) { }
        public void SetStroke(int width, Color color) { }
        public void SetCornerRadius(float radius) { }
    }
}
