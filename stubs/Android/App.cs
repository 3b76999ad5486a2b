// Stands in for Mono.Android's Android.App namespace: Application, Activity (lifecycle driven by ActivityHost),
// manifest attributes, action bar, dialogs (printed to the console), alarms, pending intents and notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public int Priority { get; set; }
    }

    public class Application : ContextWrapper
    {
        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() : base((Context)null) { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The application context (the running Application object, created on first use).</summary>
        public static Context Context => ActivityHost.Application;

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (Callbacks) Callbacks.Add(callback); }
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (Callbacks) Callbacks.Remove(callback); }
        internal void Dispatch(Action<IActivityLifecycleCallbacks> call) { IActivityLifecycleCallbacks[] list; lock (Callbacks) list = Callbacks.ToArray(); foreach (var c in list) call(c); }
    }

    /// <summary>
    /// An activity. ActivityHost creates it and calls the lifecycle methods in Android's order; the base
    /// implementations report to the Application's lifecycle callbacks, as Android's do.
    /// </summary>
    public class Activity : ContextThemeWrapper
    {
        internal enum LifeState { New, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal LifeState State = LifeState.New;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        ActionBar _actionBar;
        View _content;

        public Activity() : base((Context)null) { }

        public Intent Intent { get; set; }
        public Application Application => ActivityHost.Application;
        /// <summary>
        /// Never null here, and Hide does nothing, unlike Android, where ActionBar is null when the
        /// activity's theme has no action bar.
        /// </summary>
        public ActionBar ActionBar => _actionBar ?? (_actionBar = new ActionBar());
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public bool IsFinishing { get; private set; }

        public virtual void SetContentView(int layoutResID) => _content = LayoutInflater.Inflate(layoutResID, null);
        View Content => _content ?? (_content = new Android.Widget.FrameLayout(this));
        public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);

        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
        public virtual void Finish() { if (IsFinishing) return; IsFinishing = true; ActivityHost.ScheduleTeardown(this); }
        /// <summary>
        /// Android finishes this activity and the ones below it in its task that share its
        /// affinity. This stub finishes every activity in ActivityHost.Activities, in reverse list
        /// order and whatever its affinity, then this one, whose IsFinishing guard makes a second
        /// Finish a no-op.
        /// </summary>
        public void FinishAffinity() { foreach (var a in ActivityHost.Activities.Reverse()) a.Finish(); Finish(); }
        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityHost.StartActivity(this, intent, requestCode);
        public void RequestPermissions(string[] permissions, int requestCode) => ActivityHost.RequestPermissions(this, permissions, requestCode);

        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() => Application.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnRestart() { }
        protected virtual void OnResume() => Application.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() => Application.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application.Dispatch(c => c.OnActivityDestroyed(this));
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        protected virtual void OnSaveInstanceState(Bundle outState) => Application.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));
        public virtual void OnBackPressed() => Finish();
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        internal void PerformCreate(Bundle state) { ActivityHost.Trace(this, "OnCreate"); State = LifeState.Created; OnCreate(state); OnPostCreate(state); }
        internal void PerformStart() { ActivityHost.Trace(this, "OnStart"); State = LifeState.Started; OnStart(); }
        internal void PerformResume() { ActivityHost.Trace(this, "OnResume"); State = LifeState.Resumed; OnResume(); OnPostResume(); }
        internal void PerformPause() { ActivityHost.Trace(this, "OnPause"); State = LifeState.Paused; OnPause(); }
        /// <summary>
        /// Android 9 and later call OnSaveInstanceState after onStop; this stub calls it before,
        /// only when saveState is true, and keeps no reference to the fresh Bundle it passes.
        /// </summary>
        internal void PerformStop(bool saveState) { if (saveState) OnSaveInstanceState(new Bundle()); ActivityHost.Trace(this, "OnStop"); State = LifeState.Stopped; OnStop(); }
        internal void PerformDestroy() { ActivityHost.Trace(this, "OnDestroy"); State = LifeState.Destroyed; OnDestroy(); }
        internal void CallOnRestart() { ActivityHost.Trace(this, "OnRestart"); OnRestart(); }
        internal void CallOnNewIntent(Intent intent) { ActivityHost.Trace(this, "OnNewIntent"); OnNewIntent(intent); }
        internal void DeliverResult(int requestCode, Result resultCode, Intent data) { ActivityHost.Trace(this, "OnActivityResult(" + requestCode + ", " + resultCode + ")"); OnActivityResult(requestCode, resultCode, data); }
    }

    public class ActionBar : Java.Lang.Object
    {
        public void Hide() { }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2 }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { }
        public string Title { get; private set; }
        public void SetTitle(string title) => Title = title;
        public virtual void Show() { }
    }

    /// <summary>Printed as "[alert] title: message [buttons]" (nothing here presses a button).</summary>
    public class AlertDialog : Dialog
    {
        readonly Dictionary<DialogButtonType, string> _buttons = new Dictionary<DialogButtonType, string>();

        public AlertDialog(Context context) : base(context) { }
        public string Message { get; private set; }
        public void SetMessage(string message) => Message = message;
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);
        /// <summary>
        /// The handler is dropped, so no click callback ever runs, unlike Android, which calls it
        /// when the button is pressed; setting the same button type twice keeps only the last text.
        /// </summary>
        public void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler) => _buttons[which] = text;

        public override void Show()
        {
            base.Show();
            Console.WriteLine("[alert] " + Title + ": " + Message + " [" + string.Join(" | ", _buttons.Values) + "]");
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;
            public Builder(Context context) { _dialog = new AlertDialog(context); }
            public Builder SetTitle(string title) { _dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { _dialog.SetMessage(message); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(DialogButtonType.Positive, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(DialogButtonType.Negative, text, handler); return this; }
            public AlertDialog Create() => _dialog;
            public AlertDialog Show() { _dialog.Show(); return _dialog; }
        }
    }

    /// <summary>No alarms are ever set on a desktop, so cancelling does nothing.</summary>
    public class AlarmManager : Java.Lang.Object { public void Cancel(PendingIntent operation) { } }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, UpdateCurrent = 0x8000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        enum Kind { Activity, Broadcast }
        readonly Kind _kind;
        PendingIntent(Kind kind, Intent intent) { _kind = kind; Intent = intent; }
        public Intent Intent { get; }
        /// <summary>
        /// requestCode and flags are ignored, so every call returns a new, unrelated object; on
        /// Android, calls with an equal intent and request code share one PendingIntent, and
        /// UpdateCurrent replaces its extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Activity, intent);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Broadcast, intent);
        public override string ToString() => "PendingIntent{" + _kind + " " + Intent + "}";
    }

    public enum NotificationImportance { Default = 3 }
    public enum NotificationVisibility { Public = 1 }
    [Flags] public enum NotificationDefaults { Vibrate = 2 }

    public class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";
        public Bundle Extras { get; } = new Bundle();
        public override string ToString() => Extras.GetString(ExtraTitle) + ": " + Extras.GetString(ExtraText);
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// Name and importance are discarded, and the sound, vibration and light setters below
        /// store nothing, whereas Android keeps them on the channel.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
        public string Description { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
        public void SetVibrationPattern(long[] pattern) { }
        public void EnableVibration(bool vibration) { }
        public void EnableLights(bool lights) { }
    }

    /// <summary>The status bar: posted notifications are kept in <see cref="Active"/> and printed as "[notification] ...".</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        public Dictionary<int, Notification> Active { get; } = new Dictionary<int, Notification>();
        public Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();
        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;
        /// <summary>
        /// Posts whatever it is given and prints it; nothing checks that a channel was created,
        /// whereas Android 8.0 and later discard a notification without a valid channel for apps
        /// targeting API 26 or later.
        /// </summary>
        public void Notify(int id, Notification notification) { lock (Active) Active[id] = notification; Console.WriteLine("[notification] #" + id + " " + notification); }
        public void Cancel(int id) { lock (Active) Active.Remove(id); }
        public void CancelAll() { lock (Active) Active.Clear(); }
    }
}
