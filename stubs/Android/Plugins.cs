// Stands in for the Android-side parts of the third-party libraries the head uses: the ZXing barcode scanner
// (integration and embedded view), Matcha background service, Plugin.CurrentActivity, and the Android init
// classes of the cached-image, hyperlink-label and popup plugins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Com.Google.Zxing.Integration.Android
{
    /// <summary>Starts the capture activity set with SetCaptureActivity for a result (request code <see cref="RequestCode"/>);
    /// without one the intent has no target, so it is recorded as external and answered Canceled.</summary>
    public class IntentIntegrator : Java.Lang.Object
    {
        public const int RequestCode = 0x0000c0de;
        public const string ScanAction = "com.google.zxing.client.android.SCAN";
        readonly Activity _activity;
        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();
        Type _captureActivity;

        public IntentIntegrator(Activity activity) { _activity = activity; }
        public IntentIntegrator SetOrientationLocked(bool locked) { _extras["SCAN_ORIENTATION_LOCKED"] = locked; return this; }
        public IntentIntegrator SetCaptureActivity(Java.Lang.Class captureActivity) { _captureActivity = captureActivity.Type; return this; }

        public Intent CreateScanIntent()
        {
            var intent = new Intent(_activity, _captureActivity).SetAction(ScanAction);
            foreach (var kv in _extras)
                if (kv.Value is bool b) intent.PutExtra(kv.Key, b); else intent.PutExtra(kv.Key, kv.Value?.ToString());
            return intent;
        }

        public void InitiateScan() => _activity.StartActivityForResult(CreateScanIntent(), RequestCode);

        public static IntentResult ParseActivityResult(int resultCode, Intent intent) =>
            resultCode == (int)Result.Ok && intent != null
                ? new IntentResult(intent.GetStringExtra("SCAN_RESULT"), intent.GetStringExtra("SCAN_RESULT_FORMAT"))
                : new IntentResult(null, null);
    }

    public class IntentResult : Java.Lang.Object
    {
        public IntentResult(string contents, string formatName) { Contents = contents; FormatName = formatName; }
        public string Contents { get; }
        public string FormatName { get; }
        public override string ToString() => "Format: " + FormatName + "\nContents: " + Contents;
    }
}

namespace Com.Journeyapps.Barcodescanner.Camera
{
    public class CameraSettings : Java.Lang.Object
    {
        public int RequestedCameraId { get; set; } = -1;
    }
}

namespace Com.Journeyapps.Barcodescanner
{
    using Com.Journeyapps.Barcodescanner.Camera;

    public class Size : Java.Lang.Object
    {
        public Size(int width, int height) { }
    }

    /// <summary>The camera preview; a desktop has no camera, so only the settings and the active flag are kept.</summary>
    public class BarcodeView : Android.Views.ViewGroup
    {
        public BarcodeView(Context context) : base(context) { }
        public CameraSettings CameraSettings { get; set; } = new CameraSettings();
        public bool IsPreviewActive { get; private set; }
        public Size FramingRectSize { get; set; }
        public void Resume() => IsPreviewActive = true;
        public void Pause() => IsPreviewActive = false;
    }

    public class ViewfinderView : Android.Views.View
    {
        public ViewfinderView(Context context) : base(context) { }
    }

    public class DecoratedBarcodeView : FrameLayout
    {
        public interface ITorchListener { void OnTorchOn(); void OnTorchOff(); }
        ITorchListener _torchListener;

        public DecoratedBarcodeView(Context context) : base(context)
        {
            BarcodeView = new BarcodeView(context); AddView(BarcodeView);
            AddView(new ViewfinderView(context));
        }
        public BarcodeView BarcodeView { get; }
        public void SetTorchListener(ITorchListener listener) => _torchListener = listener;
        public void SetTorchOn() => _torchListener?.OnTorchOn();
        public void SetTorchOff() => _torchListener?.OnTorchOff();
        public void Resume() => BarcodeView.Resume();
        public void Pause() => BarcodeView.Pause();
    }

    /// <summary>
    /// Runs a capture screen. With no camera, a decode is delivered by the host through <see cref="Scan"/>,
    /// which returns the result to the caller as the library does (extras SCAN_RESULT, SCAN_RESULT_FORMAT).
    /// </summary>
    public class CaptureManager : Java.Lang.Object
    {
        readonly Activity _activity;
        readonly DecoratedBarcodeView _view;

        public CaptureManager(Activity activity, DecoratedBarcodeView barcodeView) { _activity = activity; _view = barcodeView; }
        /// <summary>The capture manager that is decoding now, if any.</summary>
        public static CaptureManager Active { get; private set; }
        public void InitializeFromIntent(Intent intent, Bundle savedInstanceState) { }
        public void Decode() => Active = this;
        public void OnResume() => _view?.Resume();
        public void OnPause() => _view?.Pause();
        public void OnDestroy() { if (Active == this) Active = null; }
        public void OnSaveInstanceState(Bundle outState) { }

        public void ReturnResult(string text, string format = "QR_CODE")
        {
            if (Active == this) Active = null;
            _activity.SetResult(Result.Ok, new Intent(Com.Google.Zxing.Integration.Android.IntentIntegrator.ScanAction)
                .PutExtra("SCAN_RESULT", text).PutExtra("SCAN_RESULT_FORMAT", format));
            _activity.Finish();
        }

        /// <summary>Delivers a decoded barcode to the active capture screen (on the UI thread). False if none is decoding.</summary>
        public static bool Scan(string text, string format = "QR_CODE")
        {
            var manager = Active;
            if (manager == null) return false;
            UiThread.Post(() => manager.ReturnResult(text, format));
            return true;
        }
    }
}

namespace Matcha.BackgroundService
{
    public interface IPeriodicTask
    {
        TimeSpan Interval { get; set; }
        Task<bool> StartJob();
    }

    /// <summary>
    /// Runs each added task's StartJob on a thread-pool timer every Interval (first run one Interval after start),
    /// never two runs of one task at once; a task that returns false is not run again.
    /// </summary>
    public class BackgroundAggregatorService
    {
        static readonly object Gate = new object();
        static readonly List<Func<IPeriodicTask>> Schedules = new List<Func<IPeriodicTask>>();
        static readonly List<Runner> Runners = new List<Runner>();

        public static BackgroundAggregatorService Instance { get; } = new BackgroundAggregatorService();
        public static bool IsRunning { get { lock (Gate) return Runners.Count > 0; } }

        public static void Add<T>(Func<T> schedule) where T : IPeriodicTask { lock (Gate) Schedules.Add(() => schedule()); }
        public void Clear() { lock (Gate) Schedules.Clear(); }

        public static void StartBackgroundService()
        {
            lock (Gate)
            {
                StopRunners();
                foreach (var schedule in Schedules) Runners.Add(new Runner(schedule()));
            }
        }

        public static void StopBackgroundService() { lock (Gate) StopRunners(); }
        static void StopRunners() { foreach (var r in Runners) r.Dispose(); Runners.Clear(); }

        /// <summary>Runs every running task once now and waits for them (for hosts and tests). Returns how many ran.</summary>
        public static async Task<int> RunNowAsync()
        {
            Runner[] runners;
            lock (Gate) runners = Runners.ToArray();
            var ran = await Task.WhenAll(runners.Select(r => r.RunAsync())).ConfigureAwait(false);
            return ran.Count(x => x);
        }

        sealed class Runner : IDisposable
        {
            readonly IPeriodicTask _task;
            readonly Timer _timer;
            int _busy;
            volatile bool _stopped;

            public Runner(IPeriodicTask task)
            {
                _task = task;
                var period = task.Interval < TimeSpan.FromSeconds(1) ? TimeSpan.FromSeconds(1) : task.Interval;
                _timer = new Timer(_ => { var ignored = RunAsync(); }, null, period, period);
            }

            public async Task<bool> RunAsync()
            {
                if (_stopped || Interlocked.Exchange(ref _busy, 1) == 1) return false;
                try
                {
                    if (!await _task.StartJob().ConfigureAwait(false)) Dispose();
                }
                catch (Exception e) { Console.WriteLine("[background] " + _task.GetType().Name + " failed: " + e); }
                finally { Volatile.Write(ref _busy, 0); }
                return true;
            }

            public void Dispose() { _stopped = true; _timer.Dispose(); }
        }
    }
}

namespace Matcha.BackgroundService.Droid
{
    public static class BackgroundAggregator
    {
        public static void Init(Activity activity) { }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Application application);
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    /// <summary>Follows the foreground activity through the Application's lifecycle callbacks once Init was called.</summary>
    public class CurrentActivityImplementation : Java.Lang.Object, ICurrentActivity, Application.IActivityLifecycleCallbacks
    {
        WeakReference<Activity> _activity;
        bool _registered;

        public Activity Activity
        {
            get => _activity != null && _activity.TryGetTarget(out var a) ? a : null;
            set => _activity = value == null ? null : new WeakReference<Activity>(value);
        }

        public void Init(Application application)
        {
            if (_registered) return;
            _registered = true;
            application.RegisterActivityLifecycleCallbacks(this);
        }

        public void Init(Activity activity, Bundle bundle) { Init(activity.Application); Activity = activity; }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
        public void OnActivityStarted(Activity activity) => Activity = activity;
        public void OnActivityResumed(Activity activity) => Activity = activity;
        public void OnActivityPaused(Activity activity) => Activity = activity;
        public void OnActivityStopped(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
        public void OnActivityDestroyed(Activity activity) { if (Activity == activity) Activity = null; }
    }
}

namespace FFImageLoading.Forms.Droid
{
    /// <summary>Android init of the cached-image plugin; the image view itself lives in the plugin's Forms assembly.</summary>
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer) { }
    }
}

namespace HyperLink.FormsPlugin.Droid
{
    /// <summary>Android side of the hyperlink label plugin: a label renderer with the plugin's Init hook.</summary>
    public class HyperLinkRenderer : Xamarin.Forms.Platform.Android.LabelRenderer
    {
        public static void Init() { }
    }
}

namespace Rg.Plugins.Popup
{
    /// <summary>Android init of the popup plugin.</summary>
    public static class Popup
    {
        public static void Init(Context context) { }
    }
}
