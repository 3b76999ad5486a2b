/*
 * Hides the vertical scrollbar of the native ListView for SyncListView.
 */
using System;
using Android.Content;
using Android.Views;
using QuasaLio.Droid.Controls;
using talrerio.im;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(talrerio.im.Controls.SyncListView), typeof(QuasaLio.Droid.Controls.SyncListViewRenderer))]
namespace QuasaLio.Droid.Controls
{
    /// <summary>
    /// Marked Obsolete, so any direct use of the class gives a compiler warning.
    /// </summary>
    [Obsolete]
    public class SyncListViewRenderer : ListViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                Control.VerticalScrollBarEnabled = false;
            }
        }
    }
}
