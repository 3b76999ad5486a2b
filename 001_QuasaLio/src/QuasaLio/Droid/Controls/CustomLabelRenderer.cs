/*
 * Limits CustomLabel to at most two lines when the renderer first attaches to an element.
 */
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Xamarin.Forms;
using Android.Text;

[assembly: ExportRenderer(typeof(talrerio.im.Controls.CustomLabel), typeof(QuasaLio.Droid.Controls.CustomLabelRenderer))]
namespace QuasaLio.Droid.Controls
{
    public class CustomLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                Control.SetMaxLines(2);
            }
        }
    }
}
