// Stands in for the Android runtime itself: the main-thread looper (Android.OS.UiThread) and the system
// side of the activity manager (Android.App.ActivityHost) that creates activities and drives their lifecycle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.OS
{
    /// <summary>
    /// The single UI thread. Whoever calls <see cref="Bind"/> (or any Run method first) becomes the UI thread;
    /// work posted from anywhere runs only while that thread pumps with RunPending/RunUntilIdle/RunUntil/Run.
    /// </summary>
    public static class UiThread
    {
        sealed class Item { public long Due; public Action Action; }
        static readonly object Gate = new object();
        static readonly List<Item> Queue = new List<Item>();
        static readonly AutoResetEvent Signal = new AutoResetEvent(false);
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static volatile bool _quit;

        public static Thread Thread { get; private set; }
        public static bool IsCurrent => Thread != null && Thread.CurrentThread == Thread;
        public static SynchronizationContext SynchronizationContext { get; } = new UiSynchronizationContext();

        /// <summary>Raised for exceptions thrown by posted work; without a handler the exception escapes the pump.</summary>
        public static event EventHandler<UnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Makes the calling thread the UI thread (once) and installs the UI SynchronizationContext on it.</summary>
        public static void Bind()
        {
            lock (Gate)
            {
                if (Thread == null) Thread = Thread.CurrentThread;
                else if (Thread != Thread.CurrentThread) throw new InvalidOperationException("The UI thread is already bound to another thread.");
            }
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
        }

        public static void Post(Action action) => PostDelayed(action, TimeSpan.Zero);

        public static void PostDelayed(Action action, TimeSpan delay)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            lock (Gate)
            {
                var item = new Item { Due = Clock.ElapsedTicks + (long)(Math.Max(0, delay.TotalSeconds) * Stopwatch.Frequency), Action = action };
                int i = Queue.FindIndex(x => x.Due > item.Due);
                Queue.Insert(i < 0 ? Queue.Count : i, item);
            }
            Signal.Set();
        }

        /// <summary>Runs the action on the UI thread and waits for it (runs inline when already there).</summary>
        public static void Send(Action action)
        {
            if (IsCurrent || Thread == null) { action(); return; }
            System.Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (System.Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw new TargetInvocationException(error);
        }

        static Item TakeDue()
        {
            lock (Gate)
            {
                if (Queue.Count == 0 || Queue[0].Due > Clock.ElapsedTicks) return null;
                var item = Queue[0];
                Queue.RemoveAt(0);
                return item;
            }
        }

        /// <summary>Time until the next queued item is due (null if the queue is empty).</summary>
        public static TimeSpan? NextDue
        {
            get { lock (Gate) return Queue.Count == 0 ? (TimeSpan?)null : TimeSpan.FromSeconds(Math.Max(0, Queue[0].Due - Clock.ElapsedTicks) / (double)Stopwatch.Frequency); }
        }

        /// <summary>Runs every item that is due now, including items they post for now. Returns how many ran.</summary>
        public static int RunPending() => RunPending(long.MaxValue);

        static int RunPending(long endTicks)
        {
            Bind();
            if (!IsCurrent) throw new InvalidOperationException("Only the UI thread can pump.");
            int count = 0;
            Item item;
            while (!_quit && Clock.ElapsedTicks < endTicks && (item = TakeDue()) != null)
            {
                count++;
                try { item.Action(); }
                catch (System.Exception e) when (UnhandledException != null) { UnhandledException(null, new UnhandledExceptionEventArgs(e, false)); }
            }
            return count;
        }

        /// <summary>Pumps until nothing is due, waiting up to <paramref name="settle"/> for work that background tasks post back;
        /// returns after at most 5 s, as a running animation posts a frame every 16 ms and never lets the thread go idle.</summary>
        public static int RunUntilIdle(TimeSpan? settle = null)
        {
            int total = 0;
            var quiet = settle ?? TimeSpan.FromMilliseconds(50);
            long end = Clock.ElapsedTicks + 5 * Stopwatch.Frequency;
            while (!_quit && Clock.ElapsedTicks < end)
            {
                int n = RunPending(end);
                total += n;
                if (n == 0 && !Signal.WaitOne(quiet)) { if (RunPending(end) == 0) break; }
            }
            return total;
        }

        /// <summary>Pumps until the condition holds (checked on the UI thread) or the timeout passes.</summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = Clock.Elapsed + timeout;
            while (true)
            {
                RunPending();
                if (condition()) return true;
                var left = end - Clock.Elapsed;
                if (left <= TimeSpan.Zero || _quit) return condition();
                var next = NextDue;
                Signal.WaitOne(next.HasValue && next.Value < left ? next.Value : left);
            }
        }

        /// <summary>Pumps until <see cref="Quit"/> is called or the token is cancelled.</summary>
        public static void Run(CancellationToken cancellationToken = default)
        {
            using (cancellationToken.Register(() => Signal.Set()))
            {
                while (!_quit && !cancellationToken.IsCancellationRequested)
                {
                    RunPending();
                    var next = NextDue;
                    Signal.WaitOne(next ?? TimeSpan.FromMilliseconds(250));
                }
            }
        }

        public static bool IsQuitting => _quit;
        /// <summary>Stops the pump: Run returns and the other Run methods do nothing until an activity is started again.</summary>
        public static void Quit() { _quit = true; Signal.Set(); }
        internal static void ClearQuit() => _quit = false;

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => UiThread.Send(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Android.App
{
    /// <summary>
    /// What the Android system does for the app: its identity and folders, the Application object, the activity
    /// back stack and lifecycle, permission answers and intents that leave the app. All lifecycle work runs on
    /// <see cref="UiThread"/>.
    /// </summary>
    public static class ActivityHost
    {
        static Application _application;
        static readonly List<Activity> Stack = new List<Activity>();
        static bool _hadActivity;

        static ActivityHost()
        {
            var data = System.Environment.GetEnvironmentVariable("QUASALIO_DATA");
            DataDirectory = Path.GetFullPath(string.IsNullOrEmpty(data) ? ".quasalio-data" : data);
            var assets = System.Environment.GetEnvironmentVariable("QUASALIO_ASSETS");
            AssetsDirectory = Path.GetFullPath(string.IsNullOrEmpty(assets) ? Path.Combine(AppContext.BaseDirectory, "assets") : assets);
        }

        // ---- identity and folders ------------------------------------------------------------------------------
        public static string PackageName { get; set; } = "com.quasalio.im";
        public static string AppLabel { get; set; } = "QuasaLio";
        public static string VersionName { get; set; } = "1.0";
        public static int VersionCode { get; set; } = 1;
        /// <summary>Root of everything the app stores: QUASALIO_DATA, else ./.quasalio-data (full path).</summary>
        public static string DataDirectory { get; set; }
        /// <summary>Where AssetManager.Open reads from: QUASALIO_ASSETS, else an "assets" folder next to the host.</summary>
        public static string AssetsDirectory { get; set; }
        public static string FilesDirectory => Dir(Path.Combine(DataDirectory, "files"));
        public static string ExternalStorageDirectory => Dir(Path.Combine(DataDirectory, "external"));
        public static string ExternalFilesDirectory => Dir(Path.Combine(ExternalStorageDirectory, "Android", "data", PackageName, "files"));
        internal static string Dir(string path) { Directory.CreateDirectory(path); return path; }

        /// <summary>Permissions in this set are answered Denied; all others Granted.</summary>
        public static HashSet<string> DeniedPermissions { get; } = new HashSet<string>();
        /// <summary>Intents whose target is not an activity of this app (viewers, settings...): recorded, not run.</summary>
        public static List<Intent> ExternalIntents { get; } = new List<Intent>();
        /// <summary>Quit the UI pump when the last activity finishes (as the app leaving the screen).</summary>
        public static bool QuitWhenEmpty { get; set; } = true;
        /// <summary>Print each lifecycle call as "[activity] Name.OnX" (default: QUASALIO_TRACE=1).</summary>
        public static bool TraceLifecycle { get; set; } = System.Environment.GetEnvironmentVariable("QUASALIO_TRACE") == "1";
        internal static void Trace(Activity activity, string step) { if (TraceLifecycle) Console.WriteLine("[activity] " + activity.GetType().Name + "." + step); }

        // ---- application ---------------------------------------------------------------------------------------
        public static Application Application
        {
            get
            {
                if (_application == null) StartApplication(typeof(Application));
                return _application;
            }
        }

        /// <summary>Creates the app's Application subclass (ctor () or (IntPtr, JniHandleOwnership)) and calls OnCreate.</summary>
        public static Application StartApplication(Type applicationType)
        {
            if (!typeof(Application).IsAssignableFrom(applicationType)) throw new ArgumentException(applicationType + " is not an Android.App.Application");
            var ctor = applicationType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            _application = ctor != null ? (Application)ctor.Invoke(null)
                : (Application)Activator.CreateInstance(applicationType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer }, null);
            _application.OnCreate();
            return _application;
        }

        /// <summary>
        /// Starts the app as the launcher would: the [Application] class of the assembly (if any), then the
        /// [Activity(MainLauncher = true)] activity. Pumps the UI thread until idle and returns the top activity.
        /// </summary>
        public static Activity Boot(Assembly appAssembly)
        {
            var types = appAssembly.GetTypes();
            var app = types.FirstOrDefault(t => !t.IsAbstract && typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            if (app != null) StartApplication(app);
            var launcher = types.FirstOrDefault(t => !t.IsAbstract && typeof(Activity).IsAssignableFrom(t) && (t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher ?? false))
                ?? throw new InvalidOperationException("No activity with MainLauncher = true in " + appAssembly.GetName().Name);
            LauncherActivity = launcher;
            return Start(launcher);
        }

        public static Type LauncherActivity { get; set; }

        // ---- activities ----------------------------------------------------------------------------------------
        public static IReadOnlyList<Activity> Activities { get { lock (Stack) return Stack.ToArray(); } }
        public static Activity Current { get { lock (Stack) return Stack.LastOrDefault(a => !a.IsFinishing) ?? Stack.LastOrDefault(); } }

        /// <summary>Launches an activity (on the UI thread, which the caller becomes if none is bound), pumps until idle, returns the top activity.</summary>
        public static Activity Start(Type activityType, Intent intent = null)
        {
            UiThread.Bind();
            UiThread.ClearQuit();
            intent = intent ?? new Intent();
            intent.ComponentType = activityType;
            if (intent.Action == null && activityType == LauncherActivity) intent.SetAction(Intent.ActionMain);
            Post(() => Launch(intent, null, -1));
            UiThread.RunUntilIdle();
            return Current;
        }

        /// <summary>Presses the back key on the top activity.</summary>
        public static void Back() { Post(() => Current?.OnBackPressed()); UiThread.RunUntilIdle(); }

        /// <summary>Finishes every activity (as FinishAffinity on the whole task).</summary>
        public static void FinishAll() { foreach (var a in Activities.Reverse()) a.Finish(); }

        static void Post(Action a) => UiThread.Post(a);

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            var type = intent?.ComponentType;
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                lock (ExternalIntents) ExternalIntents.Add(intent);
                Console.WriteLine("[intent] " + intent);
                if (requestCode >= 0 && from is Activity caller) Post(() => caller.DeliverResult(requestCode, Result.Canceled, null));
                return;
            }
            Post(() => Launch(intent, from as Activity, requestCode));
        }

        static void Launch(Intent intent, Activity caller, int requestCode)
        {
            var type = intent.ComponentType;
            var flags = intent.Flags;
            Activity existing;
            lock (Stack) existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            if (existing != null && (flags & ActivityFlags.ClearTop) != 0)
            {
                foreach (var above in Activities.SkipWhile(a => a != existing).Skip(1)) above.Finish();
                if ((flags & ActivityFlags.SingleTop) != 0) { Reuse(existing, intent); return; }
                existing.Finish();
            }
            else if (existing != null && existing == Current && (flags & ActivityFlags.SingleTop) != 0)
            {
                Reuse(existing, intent);
                return;
            }

            var previous = Current;
            if (previous != null && previous.State == Activity.LifeState.Resumed) previous.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            lock (Stack) Stack.Add(activity);
            _hadActivity = true;
            activity.PerformCreate(null);
            if (activity.IsFinishing && activity.State == Activity.LifeState.Created) return;
            activity.PerformStart();
            activity.PerformResume();
            if (previous != null && previous != activity && previous.State == Activity.LifeState.Paused)
            {
                previous.PerformStop(!previous.IsFinishing);
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) previous.Finish();
            }
        }

        static void Reuse(Activity existing, Intent intent)
        {
            bool wasResumed = existing.State == Activity.LifeState.Resumed;
            if (wasResumed) existing.PerformPause();
            existing.CallOnNewIntent(intent);
            BringForward(existing);
        }

        static void BringForward(Activity activity)
        {
            if (activity.State == Activity.LifeState.Stopped) { activity.CallOnRestart(); activity.PerformStart(); }
            if (activity.State != Activity.LifeState.Resumed) activity.PerformResume();
        }

        /// <summary>Called (posted) after Activity.Finish: pauses, removes and destroys it, and returns to the one below.</summary>
        internal static void Teardown(Activity activity)
        {
            if (activity.State == Activity.LifeState.Destroyed) return;
            bool wasTop = activity == Current || Activities.LastOrDefault() == activity;
            if (activity.State == Activity.LifeState.Resumed) activity.PerformPause();
            lock (Stack) Stack.Remove(activity);
            var below = Current;
            if (activity.Caller != null && activity.RequestCode >= 0 && activity.Caller.State != Activity.LifeState.Destroyed)
                activity.Caller.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            if (wasTop && below != null && !below.IsFinishing) BringForward(below);
            if (activity.State == Activity.LifeState.Started || activity.State == Activity.LifeState.Paused)
                activity.PerformStop(false);
            activity.PerformDestroy();
            if (QuitWhenEmpty && _hadActivity && Activities.Count == 0) UiThread.Quit();
        }

        internal static void ScheduleTeardown(Activity activity) => Post(() => Teardown(activity));

        // ---- permissions ---------------------------------------------------------------------------------------
        internal static Content.PM.Permission Check(string permission) =>
            permission != null && DeniedPermissions.Contains(permission) ? Content.PM.Permission.Denied : Content.PM.Permission.Granted;

        /// <summary>Answers a permission request at once (no dialog), through OnRequestPermissionsResult on the UI thread.</summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(Check).ToArray();
            Console.WriteLine("[permission] request " + requestCode + ": " + string.Join(", ", permissions.Zip(results, (p, r) => p + "=" + r)));
            Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}
