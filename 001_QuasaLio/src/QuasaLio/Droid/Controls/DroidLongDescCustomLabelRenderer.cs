/*
 * Renders LongDescCustomLabel as a link-detecting TextView that starts collapsed to two lines. It
 * reports back to the label's expandable parent whether a "read more" control is needed. Property
 * changes from the shared label drive the expand and collapse, and trigger line-count checks after
 * layout or orientation changes.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using QuasaLio.Droid.Controls;
using talrerio.im.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using OrientationType = Android.Content.Res.Orientation;

[assembly: ExportRenderer(typeof(talrerio.im.Controls.LongDescCustomLabel), typeof(QuasaLio.Droid.Controls.LongDescLabelRenderer))]
namespace QuasaLio.Droid.Controls
{
    public class LongDescLabelRenderer : LabelRenderer
    {
        /// <summary>
        /// Holds the last Forms element cast to its custom type. It is refreshed from Element
        /// before each use.
        /// </summary>
        public LongDescCustomLabel label;

        public LongDescLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            if (this.Control != null && e.NewElement != null)
            {
                label = (LongDescCustomLabel)e.NewElement;

                // The native control is replaced with a fresh NoScrollTextView before the two-line
                // limit is applied.
                HyperLinkText(label);

                this.Control.SetLines(2);
            }
        }



        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            base.OnElementPropertyChanged(sender, e);

            // A change to Lines rebuilds the native view. The new view has no line limit, so only
            // the two-line case needs SetLines. Any other value sets the height to WrapContent so
            // all lines show.
            if (e.PropertyName == LongDescCustomLabel.LinesProperty.PropertyName)
            {
                label = (LongDescCustomLabel)this.Element;

                HyperLinkText(label);

                if (label.NumberOfLines == 2)
                    this.Control.SetLines(label.NumberOfLines);
                else
                {
                    var params1 = this.Control.LayoutParameters;
                    params1.Height = ViewGroup.LayoutParams.WrapContent;
                    this.Control.LayoutParameters = params1;
                }

                label.invalidate();
                
            }
            else if (e.PropertyName == LongDescCustomLabel.CheckLineCountProperty.PropertyName)
            {
                if (Control != null)
                {
                    label = (LongDescCustomLabel)this.Element;

                    // LineCount is only meaningful after the view has been laid out. ShowReadMore
                    // becomes true when the text needs more than 2 lines.
                    int lines = this.Control.LineCount;
                    if (label.longDescExpandableLabelRef != null)
                    {
                        if (lines > 2)
                        {
                            label.longDescExpandableLabelRef.ShowReadMore = true;
                        }
                        else
                        {
                            label.longDescExpandableLabelRef.ShowReadMore = false;
                        }
                    }
                }

            }
            else if (e.PropertyName == LongDescCustomLabel.OrientationChangedProperty.PropertyName)
            {                
                if (Control != null)
                {
                    label = (LongDescCustomLabel)this.Element;

                    int lines = this.Control.LineCount;
                    if (label.longDescExpandableLabelRef != null)
                    {
                        if (lines > 2)
                        {
                            label.longDescExpandableLabelRef.ShowReadMore = true;
                        }
                        else
                        {
                            label.longDescExpandableLabelRef.ShowReadMore = false;
                        }
                    }
                }

            }
        }

        int totalLines;

        /// <summary>
        /// Estimates the line count as the rendered text width divided by the view width, rounded
        /// up. For example, text 900 px wide in a 400 px view gives ceil(2.25) = 3, which is more
        /// than 2, so ShowReadMore becomes true.
        /// </summary>
        private void addGloablLayoutListener(object sender, EventArgs v)
        {
            if (this.Control != null)
            {
                Android.Graphics.Rect bounds = new Android.Graphics.Rect();
                Android.Graphics.Paint textPaint = new Android.Graphics.Paint
                {
                    TextSize = this.Control.TextSize
                };
                textPaint.GetTextBounds(this.Control.Text, 0, this.Control.Text.Length, bounds);
                totalLines = (int)Math.Ceiling((float)bounds.Width() / (float)this.Control.Width);

                if (label.longDescExpandableLabelRef != null)
                {
                    if (totalLines > 2)
                    {
                        label.longDescExpandableLabelRef.ShowReadMore = true;
                    }
                    else
                    {
                        label.longDescExpandableLabelRef.ShowReadMore = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new NoScrollTextView on each call and installs it as the native control.
        /// AutoLinkMask All turns URLs, emails, phone numbers and map addresses into links. The
        /// font size is treated as dip.
        /// </summary>
        public void HyperLinkText(LongDescCustomLabel label)
        {
            NoScrollTextView tv = new NoScrollTextView(Forms.Context);

            ViewGroup.LayoutParams lp_tv_2 = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            tv.LayoutParameters = lp_tv_2;
            tv.SetTextColor(Android.Graphics.Color.ParseColor("#12256A"));
            tv.AutoLinkMask = Android.Text.Util.MatchOptions.All;
            tv.Text = label.Text;
            tv.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)label.FontSize);
            tv.SetBackgroundColor(Android.Graphics.Color.Transparent); 
            this.SetNativeControl(tv);

            
        }
    }

    /// <summary>
    /// One-shot layout listener. After the first layout where the text view has text, it
    /// unregisters itself and sets ShowReadMore from the real line count.
    /// </summary>
    class GlobalLayout : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        public NoScrollTextView tv; LongDescCustomLabel longDesc; public GlobalLayout(NoScrollTextView textView, LongDescCustomLabel longDescLabel)
        {
            tv = textView;
            longDesc = longDescLabel;
        }
        public void OnGlobalLayout()
        {
            // The lock object is static, so every instance shares it and these callbacks run one
            // at a time.
            lock (padlock)
            {
                if (tv != null && !string.IsNullOrEmpty(tv.Text))
                {
                    // Removing the listener first keeps the check to a single run, even though
                    // later layouts would call it again.
                    tv.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);

                    var text = tv.Text;
                    var lines = tv.LineCount;

                    if (longDesc.longDescExpandableLabelRef != null)
                    {
                        if (lines > 2)
                        {
                            longDesc.longDescExpandableLabelRef.ShowReadMore = true;
                        }
                        else
                        {
                            longDesc.longDescExpandableLabelRef.ShowReadMore = false;
                        }
                    }
                }
            }

        }

        private static readonly object padlock = new object();
    }

    /// <summary>
    /// Overrides ScrollTo with an empty body, so the TextView never scrolls its own content and the
    /// collapsed text stays anchored at its first line.
    /// </summary>
    public class NoScrollTextView : TextView
    {
        public NoScrollTextView(Context context) : base(context)
        {
        }
        public override void ScrollTo(int x, int y)
        {
        }
    }
}
