/*
 * Keeps LocationLabel on a single line, and ends text that does not fit with an ellipsis.
 */
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Xamarin.Forms;
using Android.Text;

[assembly: ExportRenderer(typeof(talrerio.im.Controls.LocationLabel), typeof(QuasaLio.Droid.Controls.LocationLabelRenderer))]
namespace QuasaLio.Droid.Controls
{
    public class LocationLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Ellipsize = TextUtils.TruncateAt.End;
                Control.SetMaxLines(1);
            }
        }
    }
}
