/*
 * Android renderer for CustomEditorControl. It can make the editor read-only but still multi-line
 * and scrollable, and it lets the editor scroll inside a scrolling parent. Setup runs only on the
 * first attach. Later changes to isEdit or IsFocused apply the read-only input type again.
 */
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using talrerio.im.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Colors = Android.Graphics.Color;
using OrientationType = Android.Content.Res.Orientation;

[assembly: ExportRenderer(typeof(talrerio.im.Controls.CustomEditorControl), typeof(QuasaLio.Droid.Controls.CustomEditorRenderer))]
namespace QuasaLio.Droid.Controls
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context) : base(context)
        {
        }


        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // An OldElement of null means first attach, so the native view is configured only once
            // per renderer.
            if (e.OldElement == null)
            {
                var nativeEditText = (Control as EditText);
                var element = (CustomEditorControl)e.NewElement;
                if (element != null && !element.isEdit)
                {
                    // A Null input type stops the soft keyboard and typing. SetSingleLine(false)
                    // keeps the text wrapping over several lines.
                    nativeEditText.InputType = InputTypes.Null;
                    nativeEditText.SetSingleLine(false);
                }
                Control.OverScrollMode = OverScrollMode.Never;
                Control.ScrollBarStyle = ScrollbarStyles.InsideOverlay;
                // The touch listener stops parent scroll views from taking the gesture, so the
                // editor's own text can scroll.
                Control.SetOnTouchListener(new DroidTouchListener());

                //Background remove for EditorField
                Control.SetBackgroundResource(Resource.Drawable.my_custom_edittext);
                Control.VerticalScrollBarEnabled = true;
                Control.MovementMethod = ScrollingMovementMethod.Instance;
                Control.ScrollBarStyle = ScrollbarStyles.InsideOverlay;
                // An empty styled-attribute array is enough to initialise default scrollbars.
                // Without initialisation, VerticalScrollBarEnabled has no drawable to show. The
                // TypedArray must be recycled after use.
                var array = Control.Context.Theme.ObtainStyledAttributes(new int[0]);
                this.InitializeScrollbars(array);
                array.Recycle();

            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // IsFocused is included so that the Null input type is applied again whenever focus
            // changes. The native control is never switched back to an editable input type here.
            if (e.PropertyName == "isEdit" || e.PropertyName == "IsFocused")
            {
                var element = (CustomEditorControl)sender;
                var nativeEditText = Control;
                if (element != null && !element.isEdit)
                {
                    nativeEditText.InputType = InputTypes.Null;
                    nativeEditText.SetSingleLine(false);
                }
            }            
        }
    }

    public class DroidTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Asks the parent to stop intercepting touches while the finger is down, and releases the
        /// parent again at the end of the gesture. It returns false so the EditText still handles
        /// the touch itself.
        /// </summary>
        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            v.Parent?.RequestDisallowInterceptTouchEvent(true);
            // The test is a bit mask against the Up value, so it also passes for other action
            // codes that have that bit set.
            if ((e.Action & MotionEventActions.Up) != 0 && (e.ActionMasked & MotionEventActions.Up) != 0)
            {
                v.Parent?.RequestDisallowInterceptTouchEvent(false);
            }
            return false;
        }
    }
}
