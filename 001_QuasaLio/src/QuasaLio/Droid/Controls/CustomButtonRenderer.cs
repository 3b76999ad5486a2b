/*
 * Draws the button for the shared CustomButton control on Android using a rectangular drawable.
 * The drawable takes its fill from the control's background colour and its border from the
 * control's width, colour and corner radius. It is built when the element is attached, and rebuilt
 * only when one of the three border properties changes. Every repaint replaces the native
 * background, clears the padding and reapplies the text colour.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System;
using QuasaLio;

[assembly: ExportRenderer(typeof(talrerio.im.Controls.CustomButton), typeof(QuasaLio.Droid.Controls.CustomButtonRenderer))]
namespace QuasaLio.Droid.Controls
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        /// <summary>
        /// Holds the drawable from the latest Paint call; each Paint replaces it with a new
        /// instance instead of changing the old one.
        /// </summary>
        GradientDrawable _gradientBackground;

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // The cast passes a null Element through unchanged, and a null view leaves the native
            // button as it is.
            var view = (talrerio.im.Controls.CustomButton)Element;
            if (view == null)
                return;

            Paint(view);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == talrerio.im.Controls.CustomButton.CustomBorderColorProperty.PropertyName
                || e.PropertyName == talrerio.im.Controls.CustomButton.CustomBorderRadiusProperty.PropertyName
                || e.PropertyName == talrerio.im.Controls.CustomButton.CustomBorderWidthProperty.PropertyName)
            {
                if (Element != null)
                    Paint((talrerio.im.Controls.CustomButton)Element);
            }
        }

        void Paint(talrerio.im.Controls.CustomButton view)
        {
            _gradientBackground = new GradientDrawable();
            _gradientBackground.SetShape(ShapeType.Rectangle);
            _gradientBackground.SetColor(view.CustomBackgroundColor.ToAndroid());
            // The border width is cast to whole pixels with no dp scaling, so a width of 1.8 gives
            // a 1-pixel stroke, while the radius below is scaled by screen density.
            _gradientBackground.SetStroke((int)view.CustomBorderWidth, view.CustomBorderColor.ToAndroid());
            _gradientBackground.SetCornerRadius(DpToPixels(this.Context, Convert.ToSingle(view.CustomBorderRadius)));
            Control.SetBackground(_gradientBackground);
            Control.SetPadding(0, 0, 0, 0);
            Control.SetTextColor(view.TextColor.ToAndroid());
        }

        /// <summary>
        /// Converts density-independent units to pixels with the context's display metrics; at
        /// density 2.0 a radius of 10 becomes 20 pixels.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
