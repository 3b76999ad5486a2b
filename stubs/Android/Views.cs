// Stands in for Mono.Android's Android.Views, Android.Views.InputMethods and Android.Widget namespaces.
// Views keep their state in memory and draw nothing. As there are no compiled layouts, inflating a layout
// gives an empty container whose FindViewById creates the requested view on first lookup (kept afterwards).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Children are tracked by each ViewGroup with a back-link in Parent, which AddView and
    /// RemoveView keep in step, and a view's ViewTreeObserver is taken from its parent view at
    /// first use and cached.
    /// </summary>
    public enum ViewStates { Visible = 0, Gone = 8 }
    public enum OverScrollMode { Never = 2 }
    public enum ScrollbarStyles { InsideOverlay = 0 }
    [Flags] public enum MotionEventActions { Up = 1, Mask = 0xff }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper(Context @base) : base(@base) { }
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    /// <summary>Nothing here touches the screen, so no motion event is ever made.</summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
    }

    /// <summary>No layout pass runs here, so global-layout listeners are never called.</summary>
    public class ViewTreeObserver : Java.Lang.Object
    {
        public interface IOnGlobalLayoutListener { void OnGlobalLayout(); }
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { }
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { }
        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener listener) { }
    }

    public class View : Java.Lang.Object
    {
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }

        ViewTreeObserver _observer;

        public View(Context context) { Context = context ?? Android.App.Application.Context; }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewTreeObserver ViewTreeObserver => _observer ?? (_observer = (Parent as View)?.ViewTreeObserver ?? new ViewTreeObserver());
        /// <summary>
        /// Comes from a positive LayoutParameters.Width and is 0 otherwise, whereas Android returns
        /// the width measured by layout, which is 0 until the view has been laid out.
        /// </summary>
        public virtual int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : 0;
        public OverScrollMode OverScrollMode { get; set; }
        public ScrollbarStyles ScrollBarStyle { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;

        public event EventHandler Click;
        public virtual bool PerformClick() { Click?.Invoke(this, EventArgs.Empty); return Click != null; }
        /// <summary>
        /// The listener is dropped, unlike Android, which keeps it and calls it for each touch.
        /// </summary>
        public void SetOnTouchListener(IOnTouchListener listener) { }
        public void Invalidate() { }
        public void SetBackground(Drawable background) { }
        public void SetBackgroundColor(Color color) { }
        public void SetBackgroundResource(int resid) { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetMinimumHeight(int minHeight) { }
        public virtual void ScrollTo(int x, int y) { }
        protected void InitializeScrollbars(TypedArray a) { }
        public virtual T FindViewById<T>(int id) where T : View => Id == id ? this as T : null;
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();
        public ViewGroup(Context context) : base(context) { }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int BottomMargin { get; set; }
        }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        /// <summary>
        /// A child that already has a parent is moved here after RemoveView on the old parent,
        /// whereas Android throws IllegalStateException in that case.
        /// </summary>
        public virtual void AddView(View child) { child.Parent?.RemoveChild(child); _children.Add(child); child.Parent = this; }
        public virtual void RemoveView(View child) { if (_children.Remove(child)) child.Parent = null; }
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

        /// <summary>Finds a descendant by id; a missing id is created as a new <typeparamref name="T"/> (the stand-in for layout inflation).</summary>
        public override T FindViewById<T>(int id)
        {
            var found = Find(id);
            if (found != null) return found as T;
            if (id == 0 || typeof(T).IsAbstract) return null;
            var ctor = typeof(T).GetConstructor(new[] { typeof(Context) });
            if (ctor == null) return null;
            var view = (T)ctor.Invoke(new object[] { Context });
            view.Id = id;
            view.LayoutParameters = new Android.Widget.RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            AddView(view);
            return view;
        }

        View Find(int id)
        {
            if (Id == id) return this;
            foreach (var c in _children) { var f = c is ViewGroup g ? g.Find(id) : c.Id == id ? c : null; if (f != null) return f; }
            return null;
        }
    }

    internal static class ViewParentExtensions
    {
        internal static void RemoveChild(this IViewParent parent, View child) => (parent as ViewGroup)?.RemoveView(child);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context _context;
        LayoutInflater(Context context) { _context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        /// <summary>Gives an empty container standing for the layout; its views appear on first FindViewById.</summary>
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = new Android.Widget.RelativeLayout(_context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) };
            if (attachToRoot) root?.AddView(view);
            // Always the new container, even when attached, whereas Android returns root when
            // attachToRoot is true; resource is ignored.
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object { }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }
    public enum AutoSizeTextType { Uniform = 1 }

    /// <summary>Printed as "[toast] text" when shown; the last shown text is kept in <see cref="LastText"/>.</summary>
    public class Toast : Java.Lang.Object
    {
        Toast(string text) { Text = text; }
        public string Text { get; }
        public static string LastText { get; private set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() { LastText = Text; Console.WriteLine("[toast] " + Text); }
    }

    public class TextView : View
    {
        public enum BufferType { Spannable = 1 }
        string _text = "";
        Java.Lang.ICharSequence _formatted;

        public TextView(Context context) : base(context) { TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 14, Resources.DisplayMetrics); }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public string Text
        {
            get => _text;
            set
            {
                var old = _text; _text = value ?? ""; _formatted = null;
                // TextChanged is raised only when the stored text differs, whereas Android's
                // setText notifies text watchers on every call.
                if (old != _text) TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }
        public Java.Lang.ICharSequence TextFormatted { get => _formatted ?? new Java.Lang.String(_text); set { Text = value?.ToString(); _formatted = value; } }
        public void SetText(string text, BufferType type) => Text = text;
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => TextFormatted = text;
        public float TextSize { get; set; }
        public void SetTextColor(Color color) { }
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        public int MaxLines { get; private set; } = int.MaxValue;
        public void SetLines(int lines) => MaxLines = lines;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        /// <summary>
        /// False leaves MaxLines as it was, whereas Android's setSingleLine(false) sets max lines
        /// back to unlimited.
        /// </summary>
        public void SetSingleLine(bool singleLine) { if (singleLine) MaxLines = 1; }
        public void SetAutoSizeTextTypeWithDefaults(AutoSizeTextType autoSizeTextType) { }
        public IMovementMethod MovementMethod { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public Android.Text.Util.MatchOptions AutoLinkMask { get; set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        /// <summary>Text laid out in lines of roughly Width / (TextSize / 2) characters (no wrap when Width is 0).</summary>
        public Layout Layout => new Layout(_text, Width > 0 ? Math.Max(1, (int)(Width / Math.Max(1f, TextSize * 0.5f))) : int.MaxValue);
        public int LineCount => Math.Min(Layout.LineCount, MaxLines);
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }
        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
        public override bool PerformClick() { Toggle(); return base.PerformClick(); }
    }

    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
    public class Switch : CompoundButton { public Switch(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
    }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public Drawable ProgressDrawable { get; set; }
    }

    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public interface IListAdapter : IJavaObject
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        protected BaseAdapter() { }
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        /// <summary>Nothing here clicks a list row, so ItemClick is never raised.</summary>
        public class ItemClickEventArgs : EventArgs
        {
            public int Position { get; }
        }
    }

    /// <summary>A list without scrolling: rows [FirstVisiblePosition, LastVisiblePosition] are "on screen" (10 at most).</summary>
    public class ListView : AdapterView
    {
        sealed class SavedState : Java.Lang.Object, IParcelable { public int First; }
        IListAdapter _adapter;
        public ListView(Context context) : base(context) { }
        public int VisibleRowCount { get; set; } = 10;
        public IListAdapter Adapter { get => _adapter; set { _adapter = value; FirstVisiblePosition = 0; } }
        public int FirstVisiblePosition { get; private set; }
        public int LastVisiblePosition => Math.Min(_adapter?.Count ?? 0, FirstVisiblePosition + VisibleRowCount) - 1;
        public int Count => _adapter?.Count ?? 0;
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public void SetSelection(int position) => FirstVisiblePosition = Math.Max(0, Math.Min(position, Math.Max(0, Count - 1)));
        public IParcelable OnSaveInstanceState() => new SavedState { First = FirstVisiblePosition };
        public void OnRestoreInstanceState(IParcelable state) { if (state is SavedState s) SetSelection(s.First); }
    }
}
