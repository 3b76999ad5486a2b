/*
 * Registers Android renderers for several shared Xamarin.Forms controls and one dependency
 * service. Most renderers only adjust the native view once it exists: auto-sized text for the
 * shrinkable label, no background for the flat editor and entry, and a drawable resource for the
 * progress bar. The truncating label renderer replaces its native view with a NoScrollTextView
 * that holds the label's text, and limits that view to two lines. It also watches property changes
 * that switch between two lines and a wrap-content height, or that recount lines to set
 * ShowReadMore on the label's expandableLabelRef. CheckPermission opens the system settings
 * screen.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using QuasaLio;
using QuasaLio.Controls;
using QuasaLio.Helpers;
using System;
using QuasaLio.Droid.Controls;
using talrerio.im.Controls;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Text;
using Android.Text.Style;
using static Android.Widget.Switch;
using Android.Graphics;
using static Android.Views.View;
using Android.Text.Method;
using ProgressBar = Xamarin.Forms.ProgressBar;

[assembly: ExportRenderer(typeof(ShinkableLabel), typeof(QuasaLio.Droid.Controls.ShinkableLabelRenderer))]
[assembly: ExportRenderer(typeof(FlatEditor), typeof(QuasaLio.Droid.Controls.FlatEditorRenderer))]
[assembly: ExportRenderer(typeof(FlatEntry), typeof(QuasaLio.Droid.Controls.FlatEntryRenderer))]
[assembly: ExportRenderer(typeof(CustomProgressBar), typeof(QuasaLio.Droid.Controls.CustomProgressBarRenderer))]
[assembly: ExportRenderer(typeof(CustomTruncateLabel), typeof(CustomRendererTruncateLabel))]
[assembly: Xamarin.Forms.Dependency(typeof(QuasaLio.Droid.Controls.CheckPermission))]
namespace QuasaLio.Droid.Controls
{
    [System.Obsolete]
    public class ShinkableLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Uniform auto-sizing scales the text size on both axes so the text fits the
                // view's bounds instead of being clipped.
                Control.SetAutoSizeTextTypeWithDefaults(Android.Widget.AutoSizeTextType.Uniform);
            }
        }
    }

    class FlatEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged (ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged (e);
            // Removing the native background also removes the platform's default underline and
            // padding drawable, so the editor looks flat.
            if (Control != null)
                Control.SetBackground (null);
        }
    }

    class FlatEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged (ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged (e);
            // Same treatment as the editor: a null background leaves the entry with no underline.
            if (Control != null)
                Control.SetBackground (null);
        }
    }

    public class CustomProgressBarRenderer : ProgressBarRenderer
    {
        public CustomProgressBarRenderer()
        {
            }
        protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Swaps in the app's horizontal progress drawable; this happens only when the
                // native bar has already been created.
                Control.ProgressDrawable = Resources.GetDrawable(Resource.Drawable.appcolor_progress_horizontal);
            }

        }
    }

    public class CheckPermission : ICheckPermission
    {
        public CheckPermission()
        {
        }

        /// <summary>
        /// Opens the general system settings screen through the Forms context; this method itself
        /// neither reads nor requests the camera permission.
        /// </summary>
        public void CheckCameraPermissions()
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionSettings);
            Xamarin.Forms.Forms.Context.StartActivity(intent);
        }
    }

    class CustomRendererTruncateLabel : LabelRenderer
    {
        private OnGlobalLayoutListener globalLayoutListener;
        private CustomRendererTruncateLabel rendererRef;
        public talrerio.im.Controls.CustomTruncateLabel label;
        /// <summary>
        /// Line count for the collapsed state; NumberOfLines is compared with it to choose between
        /// a clamped view and a wrap-content view.
        /// </summary>
        private int MAX_LINES = 2;
        /// <summary>
        /// Estimated number of wrapped lines, written by addGloablLayoutListener from the measured
        /// text width.
        /// </summary>
        int totalLines;
        private ElementChangedEventArgs<Label> element;

        public CustomRendererTruncateLabel(Context context) : base(context)
        {
            globalLayoutListener = new OnGlobalLayoutListener(this);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            rendererRef = this;


            // Runs only when both a native view and a new element exist; the label is kept in a
            // field because the property handlers reach expandableLabelRef through it.
            if (Control != null && e.NewElement != null)
            {
                element = e; 
                label = (CustomTruncateLabel)e.NewElement;
                // HyperLinkText replaces Control with a new view, so SetLines must run afterwards
                // to apply to the view that is actually shown.
                HyperLinkText(label);
                Control.SetLines(MAX_LINES);
            }

        }

   

        /// <summary>
        /// Estimates the line count as the text's single-line pixel width divided by the view
        /// width, rounded up. For example, text 950 pixels wide in a 400-pixel view gives
        /// ceil(2.375) = 3, which is above MAX_LINES and turns the read-more link on.
        /// </summary>
        private void addGloablLayoutListener(object sender, System.EventArgs v)
        {
            if (Control != null)
            {
                Android.Graphics.Rect bounds = new Android.Graphics.Rect();

                Paint textPaint = new Paint
                {
                    TextSize = Control.TextSize
                };

                textPaint.GetTextBounds(Control.Text, 0, Control.Text.Length, bounds);
                totalLines = (int)Math.Ceiling((float)bounds.Width() / (float)Control.Width);
              
                if (label.expandableLabelRef != null)
                {
                    if (totalLines > MAX_LINES)
                    {
                        label.expandableLabelRef.ShowReadMore = true;
                    }
                    else
                    {
                        label.expandableLabelRef.ShowReadMore = false;
                    }
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // A Lines change first rebuilds the native view, so it picks up the label's current
            // text, colour and size before it is sized.
            if (e.PropertyName == CustomTruncateLabel.LinesProperty.PropertyName)
            {
                label = (CustomTruncateLabel)Element;
                HyperLinkText(label);
           

                // When the requested count equals MAX_LINES the view is clamped to that many
                // lines. Any other value sets a wrap-content height, so the newly built view,
                // which has no line limit, shows all of its text.
                if (label.NumberOfLines == MAX_LINES)
                {
                    Control.SetLines(label.NumberOfLines);
                }
                else
                {
                    var layoutParams = Control.LayoutParameters;
                    layoutParams.Height = Android.Views.ViewGroup.LayoutParams.WrapContent;
                    Control.LayoutParameters = layoutParams;
                }
                label.invalidate();
            }
            else if (e.PropertyName == CustomTruncateLabel.CheckLineCountProperty.PropertyName)
            {

                if (Control != null)
                {
                    label = (CustomTruncateLabel)Element;

                    // Uses the line count from the TextView's actual layout, which is 0 before the
                    // first layout pass; more than two lines turns ShowReadMore on.
                    int lineCount = Control.LineCount;

                    if (label.expandableLabelRef != null)
                    {
                        if (lineCount > 2)
                        {
                            label.expandableLabelRef.ShowReadMore = true;
                        }
                        else
                        {
                            label.expandableLabelRef.ShowReadMore = false;
                        }
                    }
                }
            }
            else if (e.PropertyName == CustomTruncateLabel.OrientationChangedProperty.PropertyName)
            {
                // Orientation changes repeat the same check because a new width changes how the
                // text wraps.
                if (Control != null)
                {
                    label = (CustomTruncateLabel)Element;

                    int lineCount = Control.LineCount;

                    if (label.expandableLabelRef != null)
                    {
                        if (lineCount > 2)
                        {
                            label.expandableLabelRef.ShowReadMore = true;
                        }
                        else
                        {
                            label.expandableLabelRef.ShowReadMore = false;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The full text is stored in Tag only on the first call, so later calls keep the original.
        /// The settings are then copied into the one shared listener before it is registered, so
        /// that listener always holds the settings of the latest call.
        /// </summary>
        public void doResizeTextView(TextView tv, int maxLine, String expandText, bool viewMore)
        {
            if (tv.Tag == null)
            {
                tv.Tag = tv.Text;
            }
            ViewTreeObserver vto = tv.ViewTreeObserver;
            globalLayoutListener.maxLine = maxLine;
            globalLayoutListener.expandText = expandText;
            globalLayoutListener.tv = tv;
            globalLayoutListener.viewMore = viewMore;
            vto.AddOnGlobalLayoutListener(globalLayoutListener);
        }

        /// <summary>
        /// Builds a NoScrollTextView that fills the width and wraps its height, copies the label's
        /// text, colour and font size (as dp) into it, and makes it the native control in place of
        /// the previous one.
        /// </summary>
        private void HyperLinkText(CustomTruncateLabel label)
        {
            NoScrollTextView lableName = new NoScrollTextView(Forms.Context);
            lableName.LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            lableName.SetTextColor(label.TextColor.ToAndroid());
            lableName.Text = label.Text;
            lableName.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)label.FontSize);
            SetNativeControl(lableName);
        }
    }




    /// <summary>
    /// Layout listener for a text view showing a short description; it sets ShowReadMore on the
    /// long-description label according to how many lines that view lays out.
    /// </summary>
    class ShortDescGlobalLayout : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        public NoScrollTextView tv;
        CustomTruncateLabel longDesc;
        public ShortDescGlobalLayout(NoScrollTextView textView, CustomTruncateLabel longDescLabel)
        {
            tv = textView;
            longDesc = longDescLabel;
        }

        public void OnGlobalLayout()
        {
            if (tv != null && !String.IsNullOrEmpty(tv.Text))
            {
                // Unregistering before the check makes it run only once; it is skipped while the
                // text is null or empty, so a later layout that has text can still trigger it.
                tv.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);

                int lineEndIndex = tv.LineCount;
                if (longDesc.expandableLabelRef != null)
                {
                    if (lineEndIndex > 2)
                    {
                        longDesc.expandableLabelRef.ShowReadMore = true;
                    }
                    else
                    {
                        longDesc.expandableLabelRef.ShowReadMore = false;
                    }
                }
            }
        }
    }
}
