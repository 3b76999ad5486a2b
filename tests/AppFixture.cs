// The one app and one server that all app tests share. The Android stand-in keeps static singletons and one UI thread,
// so the app boots once per process: the fixture starts the server stand-in (fresh data, free port), boots the head on
// a UI thread of its own (as the host program does) and lets tests drive it with the host's commands, in turn.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Newtonsoft.Json.Linq;
using QuasaLio.Host;
using Xamarin.Forms;
using Xunit;
using ActivityHost = Android.App.ActivityHost;

namespace QuasaLio.Tests
{
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    public sealed class AppFixture : IDisposable
    {
        public int Port { get; }
        public string ServerUrl { get; }
        public string StateFile { get; }
        public string DataDir { get; }
        public string ServerLog => Path.Combine(root, "server.log");
        /// <summary>What the program showed right after boot, before any test acted.</summary>
        public Page BootPage { get; private set; }
        public Screen BootScreen { get; private set; }
        public IReadOnlyList<Android.App.Activity> BootActivities { get; private set; }

        readonly string root = Path.Combine(Path.GetTempPath(), "quasalio-e2e-" + Guid.NewGuid().ToString("N"));
        readonly Process server;
        readonly CancellationTokenSource stop = new CancellationTokenSource();
        readonly Thread ui;
        /// <summary>What the page and the alerts showed while the last command settled (UI thread only).</summary>
        readonly List<string> seen = new List<string>();

        public AppFixture()
        {
            Directory.CreateDirectory(root);
            DataDir = Path.Combine(root, "app");
            StateFile = Path.Combine(root, "server", "state.json");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServerUrl = "http://127.0.0.1:" + Port;

            var dll = FindServer();
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Path.GetDirectoryName(dll), UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { dll, "--Urls", ServerUrl, "--DataFile", StateFile, "--SeedFile", Path.Combine(Path.GetDirectoryName(dll), "seed.json") }) start.ArgumentList.Add(a);
            server = Process.Start(start);
            var log = TextWriter.Synchronized(new StreamWriter(Path.Combine(root, "server.log")) { AutoFlush = true });
            server.OutputDataReceived += (s, e) => { if (e.Data != null) log.WriteLine(e.Data); };
            server.ErrorDataReceived += (s, e) => { if (e.Data != null) log.WriteLine(e.Data); };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            if (!SpinWait.SpinUntil(() => PortOpen() || server.HasExited, TimeSpan.FromSeconds(60)) || server.HasExited)
                throw new InvalidOperationException("the server stand-in did not start (" + dll + "), see " + Path.Combine(root, "server.log"));

            Launcher.UseServer(ServerUrl);
            System.Environment.SetEnvironmentVariable("QUASALIO_ANIMATIONS", "0");   // the device's animations off, as UI tests on a phone run
            var ready = new TaskCompletionSource<bool>();
            ui = new Thread(() =>
            {
                try
                {
                    Launcher.PrepareData(DataDir);
                    UiThread.Bind();
                    UiThread.UnhandledException += (s, e) => Console.WriteLine("[error] " + e.ExceptionObject);
                    Program.SubscribeAlerts(this);
                    Launcher.Settled = page => { var text = Shown(); if (seen.LastOrDefault() != text) seen.Add(text); };
                    Launcher.Boot();
                    UiThread.RunUntil(() => Launcher.ShowCurrentPage() is talrerio.im.LoginPage, TimeSpan.FromSeconds(30));
                    BootPage = Launcher.CurrentPage;
                    BootActivities = ActivityHost.Activities;
                    BootScreen = QuasaLio.Host.Screen.Capture(BootPage);
                    Launcher.Settle(500, 30);
                    ready.SetResult(true);
                }
                catch (Exception e) { ready.SetException(e); return; }
                while (!stop.IsCancellationRequested)
                {
                    UiThread.Run(stop.Token);
                    if (UiThread.IsQuitting) Thread.Sleep(20);
                }
            }) { IsBackground = true, Name = "UI thread" };
            ui.Start();
            if (!ready.Task.Wait(TimeSpan.FromSeconds(120))) throw new TimeoutException("the app did not boot");
        }

        bool PortOpen()
        {
            try { using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, Port); return true; } }
            catch (SocketException) { return false; }
        }

        /// <summary>The server stand-in's dll: in the artifacts layout (…/bin/Server/debug) or in stubs/Server/bin/Debug/net10.0.</summary>
        static string FindServer()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var found = new[] { Path.Combine(dir.FullName, "Server"), Path.Combine(dir.FullName, "stubs", "Server", "bin") }
                    .Where(Directory.Exists).SelectMany(d => Directory.GetFiles(d, "StandInServer.dll", SearchOption.AllDirectories))
                    .Where(f => File.Exists(Path.Combine(Path.GetDirectoryName(f), "seed.json")))
                    .OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault();
                if (found != null) return found;
            }
            throw new FileNotFoundException("StandInServer.dll not found above " + AppContext.BaseDirectory + " (build the solution)");
        }

        /// <summary>Runs the function on the UI thread (inline when already there) and returns its result.</summary>
        public T Ui<T>(Func<T> f, double seconds = 300)
        {
            if (UiThread.IsCurrent) return f();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                UiThread.Post(() => { try { result = f(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                if (!done.Wait(TimeSpan.FromSeconds(seconds))) throw new TimeoutException("the UI thread did not answer within " + seconds + " s");
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Ui(Action a, double seconds = 300) => Ui(() => { a(); return 0; }, seconds);

        /// <summary>Starts the task on the UI thread and pumps until it completes; then lets the app settle.</summary>
        public T Ui<T>(Func<Task<T>> f, double seconds = 60) => Ui(() =>
        {
            var t = f();
            if (!UiThread.RunUntil(() => t.IsCompleted, TimeSpan.FromSeconds(seconds))) throw new TimeoutException("the task did not complete within " + seconds + " s");
            Launcher.Settle();
            return t.GetAwaiter().GetResult();
        });

        public void Ui(Func<Task> f, double seconds = 60) => Ui(async () => { await f(); return 0; }, seconds);

        /// <summary>
        /// Runs host command lines (type/tap/row/pick/toggle/answer/back/offline/online/scan/wait/until) as the host does;
        /// throws on a failure. A target that is not on the page yet (a list still loading, an alert still coming) is
        /// waited for up to 20 s, as a finger waits for it.
        /// </summary>
        public void Do(params string[] commands)
        {
            foreach (var command in commands)
                Ui(() =>
                {
                    // the app's loader ("Please wait...") covers the page: a finger waits until it goes
                    if (Fingers.Any(command.StartsWith)) UiThread.RunUntil(() => !Screen().Items.Any(i => i.Name == "loadingLabel"), TimeSpan.FromSeconds(20));
                    var end = DateTime.UtcNow.AddSeconds(20);
                    do { seen.Clear(); Program.Execute(command); }
                    while (Program.LastError != null && NotThereYet(command, Program.LastError) && DateTime.UtcNow < end);
                    if (Program.LastError != null) throw new InvalidOperationException("'" + command + "': " + Program.LastError + "\n" + Shown());
                    // the app's own alert fades out before its answer goes on
                    if (command.StartsWith("answer")) UiThread.RunUntil(() => !Screen().Items.Any(i => i.Kind == "alert"), TimeSpan.FromSeconds(5));
                });
        }

        static readonly string[] Fingers = { "tap ", "type ", "row ", "check ", "pick ", "toggle ", "focus " };

        /// <summary>The command failed before it acted, for want of its target (a pick may already have opened its list).</summary>
        static bool NotThereYet(string command, string error) =>
            error.StartsWith("[error] nothing on the page matches") || error.StartsWith("[error] the button is disabled")
            || error.StartsWith("[error] no ") && !command.StartsWith("pick");

        public Page Page => Ui(() => Launcher.ShowCurrentPage());
        public Screen Screen() => Ui(() => QuasaLio.Host.Screen.Capture(Launcher.ShowCurrentPage()));

        /// <summary>The pending alerts and action sheets (title — message) and the app's own alert popup.</summary>
        public List<string> Alerts => Ui(() => Program.Alerts.Select(a => a.Title + " — " + a.Message)
            .Concat(Program.Sheets.Select(s => s.Title + " — " + string.Join(" | ", s.Buttons)))
            .Concat(QuasaLio.Host.Screen.Capture(Launcher.ShowCurrentPage()).Items.Where(i => i.Kind == "alert").Select(i => i.Text)).ToList());

        /// <summary>The page shows the app's loader (MPLoader's "Please wait..." and its text) or a running activity indicator.</summary>
        public bool Busy() => Ui(() => QuasaLio.Host.Screen.Capture(Launcher.ShowCurrentPage()).Items.Any(i => i.Kind == "busy" || i.Name == "loadingLabel"));

        /// <summary>The page as the host prints it plus the pending alerts.</summary>
        public string Shown() => Ui(() => QuasaLio.Host.Screen.Capture(Launcher.ShowCurrentPage()) + string.Join("\n", Alerts));

        /// <summary>Pumps until the condition (checked on the UI thread) holds or the time passes.</summary>
        public bool Until(Func<bool> condition, double seconds = 30) =>
            Ui(() => UiThread.RunUntil(() => { Launcher.ShowCurrentPage(); return condition(); }, TimeSpan.FromSeconds(seconds)), seconds + 60);

        /// <summary>Until the page or an alert shows the text (case-insensitive), or showed it while the last command settled.</summary>
        public bool Until(string text, double seconds = 30) =>
            Until(() => seen.Append(Shown()).Any(shown => shown.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0), seconds);

        /// <summary>The rows of a local table (the app's own SQLite connection).</summary>
        public List<T> Rows<T>() where T : new() => Ui(() => QuasaLio.Database.TalreRioDatabase.Instance.database.Table<T>().ToListAsync());

        /// <summary>The server stand-in's state (its state file, rewritten after every change).</summary>
        public JObject ServerState() =>
            JObject.Parse(File.ReadAllText(StateFile), new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });

        /// <summary>
        /// Brings the app from wherever it is to HomePage, logged in as the user: online, back out of open pages, log out
        /// another user, log in, close the first-login settings and wait for the first sync; pending alerts are accepted.
        /// </summary>
        public void LoginAs(string user, string password) => Reach(user, password);

        /// <summary>Brings the app from wherever it is to a LoginPage (online, backing out of pages, logging out).</summary>
        public void LogOut() => Reach(null, null);

        void Reach(string user, string password) => Ui(() =>
        {
            Plugin.Connectivity.CrossConnectivity.SetOffline(false);
            var answered = new List<string>();
            bool typed = false;
            int answeredAtLogin = 0;
            var end = DateTime.UtcNow.AddSeconds(180);
            while (true)
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("LoginAs " + user + " is stuck:\n" + Shown() + "\nanswered: " + string.Join("; ", answered));
                Launcher.Settle();
                var alerts = Alerts;
                if (alerts.Count > 0) { answered.Add(alerts[0]); Do("answer ok"); continue; }
                switch (Launcher.ShowCurrentPage())
                {
                    case talrerio.im.HomePage _:
                        if (user != null && (typed || string.Equals(talrerio.im.Helpers.Settings.Username, user, StringComparison.OrdinalIgnoreCase))) return;
                        Do("tap Log Out");
                        break;
                    case talrerio.im.LoginPage _ when Busy(): UiThread.RunUntil(() => !Busy(), TimeSpan.FromSeconds(2)); break;   // still logging in
                    case talrerio.im.LoginPage _:
                        if (user == null) return;
                        // a login still on its way (no alert yet) is waited for: the next page or its alert
                        if (typed && (answered.Count > answeredAtLogin
                            || !UiThread.RunUntil(() => !(Launcher.ShowCurrentPage() is talrerio.im.LoginPage) || Alerts.Count > 0, TimeSpan.FromSeconds(60))))
                            throw new InvalidOperationException("LoginAs " + user + " failed: " + string.Join("; ", answered));
                        if (typed) break;
                        Do("type userName " + user, "type password " + password, "tap loginButton");
                        (typed, answeredAtLogin) = (true, answered.Count);
                        break;
                    case talrerio.im.SettingPage _ when Busy(): UiThread.RunUntil(() => !Busy(), TimeSpan.FromSeconds(2)); break;   // still loading companies/locations
                    case talrerio.im.SettingPage _: Do("tap Close"); break;
                    case talrerio.im.SyncApiView sync when ((QuasaLio.BusinessLayer.ViewModels.SyncApiViewModel)sync.BindingContext).ShowBackButton: Do("back"); break;   // the manual sync screen, idle
                    case talrerio.im.SyncApiView _: UiThread.RunUntil(() => !(Launcher.ShowCurrentPage() is talrerio.im.SyncApiView) || Program.Alerts.Count > 0, TimeSpan.FromSeconds(2)); break;
                    case talrerio.im.TermsAndConditionPage _: Do("tap skipBtn"); break;
                    default: Do("back"); break;
                }
            }
        }, 300);

        public void Dispose()
        {
            try { Ui(() => { ActivityHost.FinishAll(); Launcher.Settle(100, 3); }, 30); } catch (Exception) { }
            stop.Cancel();
            ui.Join(TimeSpan.FromSeconds(10));
            try { Matcha.BackgroundService.BackgroundAggregatorService.StopBackgroundService(); } catch (Exception) { }
            try { server.Kill(true); server.WaitForExit(10000); } catch (Exception) { }
            try { Directory.Delete(root, true); } catch (Exception) { }
        }
    }
}
