/*
 * Sets up the Xamarin.Forms application: on construction it starts analytics, prepares the
 * database schema through DataManager and shows a login page inside a navigation page with black
 * bars. Lifecycle overrides track sleep state in a static flag. On resume, the app returns to a
 * fresh login page when no active "IM" session exists or when an idle login page is on top of the
 * stack.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using QuasaLio.Helpers;
using QuasaLio.Logger;
using talrerio.im.DM;
using talrerio.im.Db_Entity;

namespace talrerio.im
{
    public partial class App : Application
    {
        /// <summary>
        /// Created lazily by LoggingService on first access.
        /// </summary>
        private static ILogger _loggingService;

        /// <summary>
        /// True between OnSleep and the next OnStart or OnResume; static so other code can read it
        /// without an App instance.
        /// </summary>
        public static bool isAppSleeps;
        /// <summary>Set while the sync screen (SyncApiViewModel) syncs; the periodic sync skips its run then.</summary>
        public static bool IsManualSyncInProgress;

        public App()
        {
            MPAnalytics.Shared.InitAnaLyticsService(null);

            InitializeComponent();

            // Runs before the login page is built.
            InitializeDatabaseSchema();

            MainPage = new NavigationPage(new LoginPage());
            MainPage.SetValue(NavigationPage.BarBackgroundColorProperty, Color.Black);
            MainPage.SetValue(NavigationPage.BarTextColorProperty, Color.White);
        }

        public static ILogger LoggingService
        {
            get
            {
                if (_loggingService == null)
                {
                    _loggingService = new ILoggingService();
                }
                return _loggingService;
            }
        }

        protected override void OnStart()
        {
            isAppSleeps = false;
            LoggingService.Debug("your app starts");
        }

        protected override void OnSleep()
        {
            isAppSleeps = true;
            LoggingService.Debug("your app sleeps");
        }

        protected override async void OnResume()
        {
            isAppSleeps = false;
            LoggingService.Debug("your app resumes");

            bool NavigateToLogin = false;

            if (await IsLogout())
            {
                NavigateToLogin = true;
            }
            else
            {
                var lastPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                if (lastPage != null)
                {
                    var loginPage = lastPage as LoginPage;
                    // A login page that is still busy logging in is left alone, so the attempt in
                    // progress is not replaced.
                    if (loginPage != null && !loginPage.IsLoginBusy)
                    {
                        NavigateToLogin = true;
                    }
                }
            }

            if (NavigateToLogin)
            {
                MainPage = new NavigationPage(new LoginPage());
                MainPage.SetValue(NavigationPage.BarBackgroundColorProperty, Color.Black);
                MainPage.SetValue(NavigationPage.BarTextColorProperty, Color.White);
            }
        }

        private static void InitializeDatabaseSchema()
        {
            DataManager.Instance.InitializeDatabaseSchema();
        }

        private async Task<bool> IsLogout()
        {
            var sessions = await DataManager.Instance.UserLoginActiveSession();
            // Only sessions whose AppName is "IM" count; for example, two sessions for other apps
            // and none for "IM" give 0, so the user counts as logged out.
            return sessions.Count(x => x.AppName == "IM") == 0;
        }
    }
}
