/*
 * A clickable span that toggles a truncated TextView between its collapsed and expanded forms. The
 * view's Tag must hold the full text, which is put back before the renderer resizes it again.
 */
using Android.Text.Style;
using Android.Views;
using Android.Widget;

namespace QuasaLio.Droid.Controls
{
    class ClickableSpanGesture : ClickableSpan
    {
        public bool viewMore = false;
        public TextView tv;
        private CustomRendererTruncateLabel renderer;
        public ClickableSpanGesture(CustomRendererTruncateLabel rendererRef)
        {
            renderer = rendererRef;
        }

        public override void OnClick(View widget)
        {
            // When expanded, -1 lines is passed with the "Less" label. Otherwise the text is
            // collapsed to 3 lines with "Read More".
            if(viewMore)
            {
                tv.LayoutParameters = tv.LayoutParameters;
                tv.SetText(tv.Tag.ToString(), TextView.BufferType.Spannable);
                tv.Invalidate();
                renderer.doResizeTextView(tv, -1, "Less", false);
            }
            else
			{
                tv.LayoutParameters = tv.LayoutParameters;
                tv.SetText(tv.Tag.ToString(), TextView.BufferType.Spannable);
                tv.Invalidate();
                renderer.doResizeTextView(tv, 3, "Read More", true);
            }

            // The Forms label is invalidated so its layout is measured again after the text
            // change.
            renderer.label.invalidate();
        }
    }
}
