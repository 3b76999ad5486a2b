/*
 * Starts a ZXing barcode scan with a custom capture activity, as the Forms IBarcodeScanner
 * dependency. Before the scan, it stores the calling search pages and the success callback on the
 * static main activity.
 */
using System;
using Android.Content;
using talrerio.im;
using Com.Google.Zxing.Integration.Android;
using QuasaLio.Helpers;
using Java.Lang;
using Class = Java.Lang.Class;

[assembly: Xamarin.Forms.Dependency(typeof(QuasaLio.Droid.Controls.NativeScanner))]
namespace QuasaLio.Droid.Controls
{
    public class NativeScanner : IBarcodeScanner
    {
        public void openNativeScanner(EventHandler<string> OnScanSuccess, OptionSearchPage optionSearchPage,
            ItemSearchPage itemSearchPage, ReceiveSearchPage receiveSearchPage)
        {
            global::talrerio.im.Android.MainActivity.mainActivity.OptionSearch = optionSearchPage;
            global::talrerio.im.Android.MainActivity.mainActivity.ItemSearch = itemSearchPage;
            global::talrerio.im.Android.MainActivity.mainActivity.ReceiveSearch = receiveSearchPage;
            // Removing and then adding the same handler's Invoke keeps a single subscription.
            // Delegates to the same target and method compare equal, so repeated scans do not fire
            // the callback more than once.
            global::talrerio.im.Android.MainActivity.mainActivity.OnScanSuccess -= OnScanSuccess.Invoke;
            global::talrerio.im.Android.MainActivity.mainActivity.OnScanSuccess += OnScanSuccess.Invoke;
            new IntentIntegrator(global::talrerio.im.Android.MainActivity.mainActivity)
                .SetOrientationLocked(false)
                .SetCaptureActivity(Class.FromType(typeof(CustomScannerActivity)))
                .InitiateScan();
        }

    }
}
