/*
 * Runs a full-screen barcode scan with the journeyapps DecoratedBarcodeView, driven by a
 * CaptureManager, and offers buttons to toggle the torch, switch between front and back camera,
 * and cancel. OnCreate first wires the views and click handlers and picks the camera from the
 * static MainActivity.camPosition flag. Only then does it create the CaptureManager from the
 * launching intent and start decoding. The lifecycle overrides forward to that manager, and
 * rotation is handled in place by resizing the scan frame, green overlay and bottom-text margin.
 */
using System;

using Android.App;
using Android.Content.Res;
using Android.Hardware;
using Android.OS;
using Android.Views;
using Android.Widget;

using static Com.Journeyapps.Barcodescanner.DecoratedBarcodeView;

using Camera = Android.Hardware.Camera;
using Com.Journeyapps.Barcodescanner;
using Com.Journeyapps.Barcodescanner.Camera;

using Android.Util;

using SupportActionBar = AndroidX.AppCompat.App.ActionBar;
using Android.Content;
using talrerio.im.Android;

namespace QuasaLio.Droid
{
    /// <summary>
    /// Declaring orientation and screen-size changes keeps the activity alive on rotation, so the
    /// CaptureManager is not rebuilt and OnConfigurationChanged has to re-apply the layout sizes
    /// itself.
    /// </summary>
    [Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class CustomScannerActivity : Activity, DecoratedBarcodeView.ITorchListener
    {
        public const int CUSTOMIZED_REQUEST_CODE = 0x0001;
        private CaptureManager capture;
        private DecoratedBarcodeView barcodeScannerView;
        private ImageButton switchFlashlightButton;
        private ImageButton cameraButton;
        private ViewfinderView viewfinderView;
        private TextView txtViewBottomText;
        private RelativeLayout greenOverlay;
        /// <summary>
        /// Flipped by the flashlight button on every tap that passes the flash check, whether or
        /// not the torch was actually switched on.
        /// </summary>
        private bool torchOn;
        Button cancelButton;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Hide();

            SetContentView(Resource.Layout.zxing_capture);
            barcodeScannerView = FindViewById<DecoratedBarcodeView>(Resource.Id.zxing_barcode_scanner);
            barcodeScannerView.SetTorchListener(this);
            greenOverlay = FindViewById<RelativeLayout>(Resource.Id.green_overlay);

            // Both sizing helpers read fields assigned just above, so they must stay after those
            // FindViewById calls.
            setOverlayFrame(Resources.Configuration);

            // This settings object is captured by the button handlers below; a change only takes
            // effect once it is assigned back to BarcodeView.CameraSettings and the view is
            // resumed.
            var cameraSettings = barcodeScannerView.BarcodeView.CameraSettings;
            switchFlashlightButton = FindViewById<ImageButton>(Resource.Id.switch_flashlight);
            cameraButton = FindViewById<ImageButton>(Resource.Id.btn_switch_camera);
            viewfinderView = FindViewById<ViewfinderView>(Resource.Id.zxing_viewfinder_view);
            txtViewBottomText = FindViewById<TextView>(Resource.Id.text_bottom);
            cancelButton = FindViewById<Button>(Resource.Id.zxing_back_button);
            txtViewBottomText.Text = AppResources.ScanAutomatically;
             
            setTextViewMargin(Resources.Configuration);
            
          
            // MainActivity.camPosition persists between scanner launches: true selects the front
            // camera and hides the flashlight button, false selects the back camera and shows it.
            if (MainActivity.camPosition)
            {
                // The CameraFacing enum value is converted to the integer camera id that
                // RequestedCameraId expects.
                cameraSettings.RequestedCameraId = Convert.ToInt32(CameraFacing.Front);
                switchFlashlightButton.Visibility = ViewStates.Gone;
                barcodeScannerView.BarcodeView.CameraSettings = cameraSettings;
                barcodeScannerView.Resume();
            }
            else
            {
                cameraSettings.RequestedCameraId = Convert.ToInt32(CameraFacing.Back);
                switchFlashlightButton.Visibility = ViewStates.Visible;
                barcodeScannerView.BarcodeView.CameraSettings = cameraSettings;
                barcodeScannerView.Resume();
            }

            switchFlashlightButton.Click += (s, e) =>
            {


                if (!hasFlash())
                {

                    var alertDlg = new AlertDialog.Builder(this).Create();
                    alertDlg.SetTitle(AppResources.DialogTitleWarning);
                    alertDlg.SetMessage(AppResources.CameraFlash);
                    alertDlg.SetButton(AppResources.OkButtonTitle, (c, ev) =>
                    {
                        return;
                    });

                    alertDlg.Show();

                    return;
                }
                // The torch is switched on only when it is off and the back camera is in use;
                // every other case turns it off.
                if (!torchOn && !MainActivity.camPosition)
                { barcodeScannerView.SetTorchOn(); }

                else { barcodeScannerView.SetTorchOff(); }
                torchOn = !torchOn;
            };

            cancelButton.Click += (s, e) =>
            {
                base.OnBackPressed();
            };

            cameraButton.Click += (s, e) =>
            {
                // Pausing an active preview first lets Resume reopen the camera with the new id.
                if (barcodeScannerView.BarcodeView.IsPreviewActive)
                {
                    barcodeScannerView.Pause();
                }

                // Front goes to back, and back or any other id goes to front; the choice is
                // written to MainActivity.camPosition so the next scanner launch opens the same
                // camera.
                if (cameraSettings.RequestedCameraId == Convert.ToInt32(CameraFacing.Front))
                {
                    // Use Back Camera
                    cameraSettings.RequestedCameraId = Convert.ToInt32(CameraFacing.Back);
                    switchFlashlightButton.Visibility = ViewStates.Visible;
                    
                    barcodeScannerView.SetTorchOff(); 
                    MainActivity.camPosition = false;
                    barcodeScannerView.BarcodeView.CameraSettings = cameraSettings;
                    barcodeScannerView.Resume();
                }
                else
                {
                    // Use Front Camera
                    cameraSettings.RequestedCameraId = Convert.ToInt32(CameraFacing.Front);
                    
                    switchFlashlightButton.Visibility = ViewStates.Gone;
                    barcodeScannerView.SetTorchOff();

                    MainActivity.camPosition = true;

                    barcodeScannerView.BarcodeView.CameraSettings = cameraSettings;
                    barcodeScannerView.Resume();
                }
            };
          
            // Created last, after the views and camera settings exist; because capture is only
            // assigned here, the lifecycle overrides below null-check it.
            capture = new CaptureManager(this, barcodeScannerView);
            // Reads the scan options from the launching intent, and from any saved state, before
            // Decode starts scanning.
            capture.InitializeFromIntent(Intent, savedInstanceState);
            capture.Decode();

        }
        protected override void OnResume()
        {
            base.OnResume();
            if (capture != null)
                capture.OnResume();


        }
        protected override void OnPause()
        {
            base.OnPause();
            if (capture != null)
                capture.OnPause();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (capture != null)
                capture.OnDestroy();
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (capture != null)
                capture.OnSaveInstanceState(outState);
        }

        bool hasFlash()
        {
            return ApplicationContext.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureCameraFlash);
        }
        public void OnTorchOff()
        {

        }

        public void OnTorchOn()
        {

        }
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            setTextViewMargin(newConfig);
            setOverlayFrame(newConfig);
        }

        /// <summary>
        /// The margins are raw pixels, not density-scaled: 280 in portrait and 75 in landscape; any
        /// other orientation value leaves the margin unchanged.
        /// </summary>
        void setTextViewMargin(Configuration newConfig)
        {
            var txtLayoutParams = (RelativeLayout.LayoutParams)txtViewBottomText.LayoutParameters;
            

            if (newConfig.Orientation == Android.Content.Res.Orientation.Portrait)
            {
                txtLayoutParams.BottomMargin = 280;
                
            }
            else if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                txtLayoutParams.BottomMargin = 75;
            }

        }

        /// <summary>
        /// The frame width is 85% of the display width in portrait, or of the display height in
        /// landscape. For example, 1080 px gives 918. The framing rect is then 70 px narrower (848)
        /// and 120 dp tall (240 px at density 2), while the green overlay is a square of the full
        /// 918.
        /// </summary>
        void setOverlayFrame(Configuration configuration)
        {
            DisplayMetrics displayMetrics = Resources.DisplayMetrics;

            var innerFrameHeight = (int)(120.0f * Resources.DisplayMetrics.Density);

            var innerFrameWidth = 0;

            if (configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                innerFrameWidth = (int)(displayMetrics.HeightPixels * 0.85);

            }
            else
            {
                innerFrameWidth = (int)(displayMetrics.WidthPixels * 0.85);
            }

            barcodeScannerView.BarcodeView.FramingRectSize = new Com.Journeyapps.Barcodescanner.Size(innerFrameWidth - 70 , innerFrameHeight);

            greenOverlay.LayoutParameters.Width = innerFrameWidth;
            greenOverlay.LayoutParameters.Height = innerFrameWidth;
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

    }
}
