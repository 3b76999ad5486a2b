// Starts the Android head the way a device does (the [Application], then SplashActivity → MainActivity →
// LoadApplication(new App())) and finds the page on screen. Shared by the host program and the tests.
using System;
using System.IO;
using System.Linq;
using ActivityHost = Android.App.ActivityHost;
using Activity = Android.App.Activity;
using UiThread = Android.OS.UiThread;
using Xamarin.Forms;

namespace QuasaLio.Host
{
    public static class Launcher
    {
        /// <summary>
        /// Points every store of the app at one data folder (the argument, else QUASALIO_DATA, else ./.quasalio-data):
        /// the Android folders, the settings/preferences stand-ins, and SpecialFolder.Personal, which on Android is the
        /// app's files folder and holds the database (.NET on Linux reads it from XDG_DOCUMENTS_DIR, else
        /// $HOME/Documents, and gives "" when that folder does not exist).
        /// </summary>
        public static string PrepareData(string dataDirectory = null)
        {
            var dir = Path.GetFullPath(dataDirectory ?? Environment.GetEnvironmentVariable("QUASALIO_DATA") ?? ".quasalio-data");
            Environment.SetEnvironmentVariable("QUASALIO_DATA", dir);
            ActivityHost.DataDirectory = dir;
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", ActivityHost.FilesDirectory);
            var server = Environment.GetEnvironmentVariable("QUASALIO_SERVER");
            if (!string.IsNullOrEmpty(server)) UseServer(server);
            return dir;
        }

        /// <summary>
        /// Moves every environment of the app's settings file (ServerURLs.json) to the server stand-in at
        /// <paramref name="server"/> (e.g. http://127.0.0.1:5300), keeping each address's path, so that several runs on
        /// one machine each talk to their own server. Set by QUASALIO_SERVER or by the tests.
        /// </summary>
        public static void UseServer(string server)
        {
            var root = new Uri(server);
            string Rebase(string url) => url == null ? null : new Uri(root, new Uri(url).PathAndQuery).ToString();
            foreach (var urls in QuasaLio.BusinessLayer.ConfigurationService.Configuration.Values)
            {
                urls.MobileAPI = Rebase(urls.MobileAPI);
                urls.DeltaAPI = Rebase(urls.DeltaAPI);
                urls.WebAPI = Rebase(urls.WebAPI);
            }
        }

        /// <summary>Boots the head on the calling thread, which becomes the UI thread; returns the top activity.</summary>
        public static Activity Boot() => ActivityHost.Boot(typeof(QuasaLio.Droid.SplashActivity).Assembly);

        /// <summary>The page on screen: the top modal page, else the main page, down through navigation/tab/flyout pages.</summary>
        public static Page CurrentPage
        {
            get
            {
                var main = Application.Current?.MainPage;
                if (main == null) return null;
                Page page = main.Navigation.ModalStack.LastOrDefault() ?? main;
                while (true)
                {
                    var inner = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
                    if (inner == null || inner == page) return page;
                    page = inner;
                }
            }
        }

        /// <summary>Gives the shown page its renderers (as Android does when a page comes on screen), so it is platform-enabled.</summary>
        public static Page ShowCurrentPage()
        {
            var page = CurrentPage;
            if (page != null) Xamarin.Forms.Platform.Android.Platform.CreateRenderers(page, ActivityHost.Current ?? (Android.Content.Context)Android.App.Application.Context);
            return page;
        }

        /// <summary>Called with the page on screen each time <see cref="Settle"/> ran work: the tests keep what showed on the
        /// way, as a result view that closes by itself after two seconds may be gone when a long settle ends.</summary>
        public static Action<Page> Settled;

        /// <summary>Pumps the UI thread until nothing has run for <paramref name="quietMs"/> ms, at most <paramref name="maxSeconds"/>.</summary>
        public static void Settle(int quietMs = 300, double maxSeconds = 5)
        {
            var end = DateTime.UtcNow.AddSeconds(maxSeconds);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end && !UiThread.IsQuitting)
            {
                if (UiThread.RunPending() > 0) { quietSince = DateTime.UtcNow; Settled?.Invoke(ShowCurrentPage()); }
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs) break;
                else System.Threading.Thread.Sleep(10);
            }
        }
    }
}
