// Stands in for Mono.Android's Android.Views, Android.Views.InputMethods and Android.Widget namespaces.
// Views keep their state in memory and draw nothing. As there are no compiled layouts, inflating a layout
// gives an empty container whose FindViewById creates the requested view on first lookup (kept afterwards).
using System;
using System.Collections.Generic;
using System.Linq;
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
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum OverScrollMode { Always = 0, IfContentScrolls = 1, Never = 2 }
    public enum ScrollbarStyles { InsideOverlay = 0, InsideInset = 0x1000000, OutsideOverlay = 0x2000000, OutsideInset = 0x3000000 }
    [Flags] public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Mask = 0xff }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper(Context @base) : base(@base) { }
        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
        void RequestLayout();
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x, float y) { Action = action; X = x; Y = y; }
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public float X { get; }
        public float Y { get; }
        public float GetX() => X;
        public float GetY() => Y;
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> _listeners = new List<IOnGlobalLayoutListener>();
        public interface IOnGlobalLayoutListener { void OnGlobalLayout(); }
        public bool IsAlive => true;
        public event EventHandler GlobalLayout;
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _listeners.Add(listener);
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _listeners.Remove(listener);
        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener listener) => _listeners.Remove(listener);
        /// <summary>Runs the global-layout listeners, as Android does after a layout pass.</summary>
        public void DispatchOnGlobalLayout() { foreach (var l in _listeners.ToArray()) l.OnGlobalLayout(); GlobalLayout?.Invoke(this, EventArgs.Empty); }
    }

    public class View : Java.Lang.Object
    {
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }

        ViewTreeObserver _observer;
        IOnTouchListener _touch;

        public View(Context context) { Context = context ?? Android.App.Application.Context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Context = Android.App.Application.Context; }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewTreeObserver ViewTreeObserver => _observer ?? (_observer = (Parent as View)?.ViewTreeObserver ?? new ViewTreeObserver());
        public virtual int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : 0;
        public virtual int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : 0;
        public int MinimumHeight { get; private set; }
        public Drawable Background { get; set; }
        public OverScrollMode OverScrollMode { get; set; }
        public ScrollbarStyles ScrollBarStyle { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;

        public event EventHandler Click;
        public virtual bool PerformClick() { Click?.Invoke(this, EventArgs.Empty); return Click != null; }
        /// <summary>Delivers a touch to the OnTouchListener, as the host's stand-in for a finger.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => _touch != null && _touch.OnTouch(this, e);
        public void SetOnTouchListener(IOnTouchListener listener) => _touch = listener;
        public void Invalidate() { }
        public void RequestLayout() { }
        public void SetBackground(Drawable background) => Background = background;
        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Resources.GetDrawable(resid);
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;
        public virtual void ScrollTo(int x, int y) { }
        protected void InitializeScrollbars(TypedArray a) { }
        public virtual T FindViewById<T>(int id) where T : View => Id == id ? this as T : null;
        public View FindViewById(int id) => FindViewById<View>(id);
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public virtual void AddView(View child) { child.Parent?.RemoveChild(child); _children.Add(child); child.Parent = this; }
        public void AddView(View child, ViewGroup.LayoutParams layoutParams) { child.LayoutParameters = layoutParams; AddView(child); }
        public virtual void RemoveView(View child) { if (_children.Remove(child)) child.Parent = null; }
        public void RemoveAllViews() { foreach (var c in _children.ToArray()) RemoveView(c); }
        void IViewParent.RequestLayout() { }
        public bool DisallowInterceptTouchEvent { get; private set; }
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { DisallowInterceptTouchEvent = disallowIntercept; Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept); }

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
        public Context Context => _context;
        /// <summary>Gives an empty container standing for the layout; its views appear on first FindViewById.</summary>
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = new Android.Widget.RelativeLayout(_context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) };
            if (attachToRoot) root?.AddView(view);
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object { public bool ShowSoftInput(View view, int flags) => true; }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }
    public enum AutoSizeTextType { None = 0, Uniform = 1 }

    /// <summary>Printed as "[toast] text" when shown; the last shown text is kept in <see cref="LastText"/>.</summary>
    public class Toast : Java.Lang.Object
    {
        Toast(Context context, string text, ToastLength duration) { Context = context; Text = text; Duration = duration; }
        public Context Context { get; }
        public string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public static string LastText { get; private set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(context, text?.ToString(), duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context, context.GetString(resId), duration);
        public void SetText(string text) => Text = text;
        public void Show() { LastText = Text; Console.WriteLine("[toast] " + Text); }
        public void Cancel() { }
    }

    public class TextView : View
    {
        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
        string _text = "";
        Java.Lang.ICharSequence _formatted;

        public TextView(Context context) : base(context) { TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 14, Resources.DisplayMetrics); }
        public TextView(Context context, IAttributeSet attrs) : this(context) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public string Text
        {
            get => _text;
            set
            {
                var old = _text; _text = value ?? ""; _formatted = null;
                if (old != _text) TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, old.Length, _text.Length));
            }
        }
        public Java.Lang.ICharSequence TextFormatted { get => _formatted ?? new Java.Lang.String(_text); set { Text = value?.ToString(); _formatted = value; } }
        public BufferType TextBufferType { get; private set; }
        public void SetText(string text, BufferType type) { Text = text; TextBufferType = type; }
        public void SetText(Java.Lang.ICharSequence text, BufferType type) { TextFormatted = text; TextBufferType = type; }
        public float TextSize { get; set; }
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        public int MaxLines { get; private set; } = int.MaxValue;
        public void SetLines(int lines) => MaxLines = lines;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public bool SingleLine { get; private set; }
        public void SetSingleLine(bool singleLine) { SingleLine = singleLine; if (singleLine) MaxLines = 1; }
        public AutoSizeTextType AutoSizeTextType { get; private set; }
        public void SetAutoSizeTextTypeWithDefaults(AutoSizeTextType autoSizeTextType) => AutoSizeTextType = autoSizeTextType;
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
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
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
        public Drawable Drawable { get; private set; }
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        public void SetImageResource(int resId) => Drawable = Resources.GetDrawable(resId);
    }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public Drawable ProgressDrawable { get; set; }
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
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
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        protected BaseAdapter() { }
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public event EventHandler DataSetChanged;
        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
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
        /// <summary>Asks the adapter for the visible rows, as a layout pass would.</summary>
        public IList<View> LayoutChildren()
        {
            var rows = new List<View>();
            for (int i = FirstVisiblePosition; i <= LastVisiblePosition; i++) rows.Add(_adapter.GetView(i, null, this));
            return rows;
        }
        public bool PerformItemClick(View view, int position, long id) { ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id)); return ItemClick != null; }
    }
}
