/*
 * After the first layout, cuts a TextView's text down to a chosen number of lines, appends an
 * expand or collapse label, and makes that label clickable. One ClickableSpanGesture, created with
 * the renderer, is reused for every update.
 */
using Android.Views;
using Android.Widget;
using Android.Text;
using System;
using Android.Text.Method;
using Android.Content.Res;
using Android.Text.Style;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Net;

namespace QuasaLio.Droid.Controls
{
    class OnGlobalLayoutListener : Java.Lang.Object,
    ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Sets the line the text is cut at. 0 means after the first line, a positive value means
        /// after that line, and other values such as -1 keep all of the text.
        /// </summary>
        public int maxLine;
        public String expandText;
        public TextView tv;

        public OnGlobalLayoutListener(CustomRendererTruncateLabel renderer)
        {
            span = new ClickableSpanGesture(renderer);
        }

        private ClickableSpanGesture span;
        public bool viewMore = false;


        public void OnGlobalLayout()
        {
            // The listener removes itself first, so the text change below does not start another
            // truncation when layout runs again.
            this.tv.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
            if (maxLine == 0)
            {
                var lineEndIndex = this.tv.Layout.GetLineEnd(0);
                // Characters are taken from the end of the line to make room for the label. For
                // example, a line ending at index 120 with "Read More" (9 characters) keeps 112
                // characters, then adds " Read More".
                var text = this.tv.Text.Substring(0, lineEndIndex - this.expandText.Length + 1) + " " + this.expandText;
                this.tv.Text = text;
                // LinkMovementMethod is needed for the ClickableSpan to receive clicks.
                this.tv.MovementMethod = LinkMovementMethod.Instance;
                this.tv.SetText(this.addClickablePartTextViewResizable(Android.Text.Html.FromHtml(tv.Text), this.tv, maxLine, expandText, this.viewMore), TextView.BufferType.Spannable);
            }
            else if (maxLine > 0 && this.tv.LineCount >= maxLine)
            {
                var lineEndIndex = this.tv.Layout.GetLineEnd(maxLine - 1);
                var text = this.tv.Text.Substring(0, lineEndIndex - this.expandText.Length + 1) + " " + this.expandText;
                this.tv.Text = text;
                this.tv.MovementMethod = LinkMovementMethod.Instance;
                this.tv.SetText(this.addClickablePartTextViewResizable(Android.Text.Html.FromHtml(tv.Text), this.tv, maxLine, expandText, this.viewMore), TextView.BufferType.Spannable);
            }
            else
            {
                // This branch is taken when the text has fewer lines than maxLine, or maxLine is
                // negative. All text is kept, and the label is appended after the last line.
                var lineEndIndex = this.tv.Layout.GetLineEnd(tv.Layout.LineCount - 1);
                var text = this.tv.Text.Substring(0, lineEndIndex) + " " + this.expandText;
                this.tv.Text = text;
                this.tv.MovementMethod = LinkMovementMethod.Instance;
                this.tv.SetText(this.addClickablePartTextViewResizable(Android.Text.Html.FromHtml(tv.Text), this.tv, lineEndIndex, expandText, this.viewMore), TextView.BufferType.Spannable);
            }
        }

        /// <summary>
        /// Copies the text and attaches the shared span to the first occurrence of the label. If
        /// the label text is not found, no span is set. The span is told the current mode and the
        /// view, so OnClick knows which way to toggle.
        /// </summary>
        private SpannableStringBuilder addClickablePartTextViewResizable(ISpanned strSpanned, TextView tv,
            int maxLine, String spanableText, bool viewMore)
        {
            String str = strSpanned.ToString();
            SpannableStringBuilder ssb = new SpannableStringBuilder(strSpanned.ToString());

            if (str.Contains(spanableText))
            {
                span.viewMore = viewMore;
                span.tv = tv;

                ssb.SetSpan(span, str.IndexOf(spanableText), str.IndexOf(spanableText) + spanableText.Length, 0);
            }
            return ssb;
        }
    }
}
