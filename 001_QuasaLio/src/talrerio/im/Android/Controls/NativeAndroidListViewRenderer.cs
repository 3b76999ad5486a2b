/*
 * Renders NativeListView through a native Android ListView fed by NativeAndroidListViewAdapter.
 * Native row taps are forwarded to the element's NotifyItemSelected, and ItemSearchPage messages
 * make the renderer save or restore the list's scroll state.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using talrerio.im.Controls;
using talrerio.im.Utility;
using QuasaLio;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ListView = Xamarin.Forms.ListView;

[assembly: ExportRenderer(typeof(talrerio.im.Controls.NativeListView), typeof(talrerio.im.Android.Controls.NativeAndroidListViewRenderer))]
namespace talrerio.im.Android.Controls
{
    public class NativeAndroidListViewRenderer : ListViewRenderer
    {
        private NativeAndroidListViewAdapter adapter;
        private IParcelable state;

        public NativeAndroidListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                // Unhooks the old element's click handler so a replaced element does not leave a
                // second handler firing.
                Control.ItemClick -= OnItemClick;
            }

            if (e.NewElement != null)
            {
                adapter = new NativeAndroidListViewAdapter(Xamarin.Forms.Forms.Context as global::Android.App.Activity, e.NewElement as NativeListView);
                Control.Adapter = adapter;
                Control.ItemClick += OnItemClick;
            }

            // Unsubscribing first keeps exactly one subscription even when OnElementChanged runs
            // several times.
            MessagingCenter.Unsubscribe<ItemSearchPage, string>(this, MessageKeys.ListViewScrollState);
            MessagingCenter.Subscribe<ItemSearchPage, string>(this, MessageKeys.ListViewScrollState, (sender, arg) =>
            {

                // Any value other than Save restores; state stays null until a Save message has
                // arrived.
                if (arg == ListViewState.Save)
                {
                    state = Control.OnSaveInstanceState();
                }
                else
                {
                    Control.OnRestoreInstanceState(state);
                }
            });
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == NativeListView.ItemsProperty.PropertyName)
            {
                // A change to Items rebuilds the adapter so the list shows the new collection.
                Control.Adapter = new NativeAndroidListViewAdapter(Xamarin.Forms.Forms.Context as global::Android.App.Activity, Element as NativeListView);
            }

            // Runs on every property change; for example, with 30 items the selection moves to 22
            // minus numberOfVisibleItems.
            NativeListView element = Element as NativeListView;
            if (element.Items.Count() > 0)
            {
                int shiftDown = element.Items.Count() - 10;
                Control.SetSelection(shiftDown - NativeAndroidListViewAdapter.numberOfVisibleItems + 2);
            }
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The item index is the row position minus one, so position 1 selects the first item.
            if (((NativeListView)Element).Items.ToList().Count > 0)
                ((NativeListView)Element).NotifyItemSelected(((NativeListView)Element).Items.ToList()[(int)e.Position - 1]);
        }
    }
}
