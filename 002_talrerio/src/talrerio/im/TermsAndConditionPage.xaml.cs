/*
 * Shows terms and conditions in a WebView and sends the user on to the next step. The page is used
 * in two stages. The first instance shows the synopsis, and Accept pushes a second instance built
 * with isCon true that shows the details. Accepting there pushes ValidateEmailPage. The skip
 * button either logs out or, while a grace period remains, skips acceptance by loading permissions
 * and opening SettingPage or HomePage. The static isResendRestricted flag is shared by every
 * instance and is reset on back press and on logout.
 */
using QuasaLio;
using QuasaLio.Helpers;
using QuasaLio.Logger;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsAndConditionPage : BasePage
    {
        /// <summary>
        /// Used in GetInventoryDataDetails for the offline login credentials; the terms constructor
        /// replaces this value with ConfigurationManager.Instance.Configuration.
        /// </summary>
        Configuration configuration = ConfigurationManager.GetCurrentAppConfigration();
        public LoginPage LoginPageRef;
        /// <summary>
        /// Static, so one value is shared by all instances; when true, OnAppearing disables
        /// continue and turns skip into sign out.
        /// </summary>
        public static bool isResendRestricted;
        public bool isContinue = false;
        TermConditions termsConditions;
        /// <summary>
        /// Only read on iOS, where the first navigation is let through so the HTML can load.
        /// </summary>
        bool isWebViewLoaded;
        Common utility = new Common();
        /// <summary>
        /// Constructor
        /// </summary>
        public TermsAndConditionPage()
        {
            InitializeComponent();

            // This constructor sets no terms, so termsConditions stays null, the WebView gets no
            // source and the navigation handler is never attached.
            pageHeader.GetAppHeader().HeaderSetter("Terms & Condition",
                                                     null, null, null, false, false, true);

            SetPageHeader(pageHeader, true);
        }

        public TermsAndConditionPage(TermConditions termsAndConditions, bool isCon = false)
        {
            InitializeComponent();

            pageHeader.GetAppHeader().HeaderSetter(AppResources.TCValidationHeader,
                                                     null, null, null, false, false, true);

            SetPageHeader(pageHeader, true);
            configuration = ConfigurationManager.Instance.Configuration;
            // Only the second-stage page is built with isCon true; it shows the full details and
            // gets the accept-and-continue button text.
            if (isCon == true)
            {
                isContinue = isCon;
                continueBtn.Text = AppResources.AcceptContinue;
            }
            if (termsAndConditions != null)
            {
                termsConditions = termsAndConditions;
                // For example, the first page renders _Synopsis and the page pushed by
                // AcceptTerms_handler renders _Details.
                string htmlString = isContinue ? termsConditions._Details : termsConditions._Synopsis;
                webview.Source = new HtmlWebViewSource { Html = htmlString };
                // Attached only when terms are given, so the parameterless page never redirects
                // links.
                webview.Navigating += WebViewNavigationHandler;
                acceptsLbl.Text = string.Format(AppResources.AcceptTC, termsConditions._PendingGracePeriodDays);
            }

            // The lifted comparison is false when the terms are null, so the label is hidden; with
            // 3 grace days it shows, with 0 it is hidden.
            acceptsLbl.IsVisible = (termsAndConditions?._PendingGracePeriodDays > 0 ? true : false);

            var appInformation = DependencyService.Get<IAppInformation>();
            FormattedString formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = AppResources.Version, FontAttributes = FontAttributes.Bold, FontSize = 16 });
            formattedString.Spans.Add(new Span { Text = appInformation.GetVersion(), FontAttributes = FontAttributes.None, FontSize = 14 });
            VersionLabel.FormattedText = formattedString;
        }

        /// <summary>
        /// web view  handler
        /// </summary>
        void WebViewNavigationHandler(object sender, WebNavigatingEventArgs e)
        {
            // An empty URL cancels navigation so the WebView stays on the terms.
            if (e == null || String.IsNullOrEmpty(e.Url))
            {
                e.Cancel = true;
                return;
            }
            //This is for iOS, because on launch the webview always tries to open the base url
            if (Device.RuntimePlatform == "iOS")
            {
                // Returning without cancelling lets the initial base-URL load through once; every
                // later link goes to the external handler.
                if (!isWebViewLoaded)
                {
                    //this is for the first time interface launch so ignore this.
                    isWebViewLoaded = true;
                    return;
                }
            }
            try
            {
                // Links open outside the app and in-page navigation is cancelled; a malformed URL
                // that makes Uri throw is still cancelled.
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
            catch (Exception)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// On back button pressed
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            // Back press closes the app through the platform service if one is registered;
            // returning true stops the default pop.
            DependencyService.Get<ICloseApplication>()?.CloseApplication();
            isResendRestricted = false;
            return true;
        }

        /// <summary>
        /// On Appearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The lifted comparison is false for null terms, so only an expired grace period (0 or
            // less) or a restricted resend turns skip into sign out.
            if (termsConditions?._PendingGracePeriodDays <= 0 || isResendRestricted == true)
            {
                skipBtn.Text = AppResources.SignOut;
            }
            continueBtn.IsEnabled = !isResendRestricted;
        }

        /// <summary>
        /// On Disappearing
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Skip or sign out
        /// </summary>
        //Assigning Eventhandler to skipbtn 
        protected async void SignOut_Handler(object sender, EventArgs e)
        {
            // Disabling the page while awaiting blocks double taps from starting a second logout
            // or navigation.
            IsEnabled = false;
            // Same test as OnAppearing, plus the button text matching the logout label; otherwise
            // skip proceeds without accepting.
            if (termsConditions?._PendingGracePeriodDays <= 0 || isResendRestricted == true || skipBtn.Text.Equals(AppResources.LogOutButton))
            {
                await HandleLogout();
                IsEnabled = true;
            }
            else
            {
                await GetInventoryDataDetails();
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Handle Accept terms button eventhandler
        /// </summary>
        //Assigning Eventhandler to Continuebtn
        protected async void AcceptTerms_handler(object sender, EventArgs e)
        {
            IsEnabled = false;
            // Second stage pushes ValidateEmailPage with the terms id; first stage pushes a detail
            // copy of this page.
            if (isContinue == true)
            {
                ValidateEmailPage validateEmailPage = new ValidateEmailPage();
                if (termsConditions != null)
                {
                    validateEmailPage.TermsConditionsId = termsConditions.Id;
                }
                validateEmailPage.LoginPageRef = LoginPageRef;
                await Navigation.PushAsync(validateEmailPage);
                IsEnabled = true;
            }
            else
            {
                // LoginPageRef is passed forward because GetInventoryDataDetails reads login
                // details from it on later pages.
                var tAndContinue = new TermsAndConditionPage(termsConditions, true);
                tAndContinue.LoginPageRef = LoginPageRef;
                await Navigation.PushAsync(tAndContinue, false);
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Logout handling method
        /// </summary>
        private async System.Threading.Tasks.Task HandleLogout()
        {
            // Logout is refused while any offline transaction is pending, so the pending offline
            // transactions stay in place.
            List<Db_Entity.OfflineTransaction> offlineTransactions = await DataManager.Instance.GetOfflineTransactions();
            if (offlineTransactions != null && offlineTransactions.Count > 0)
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleNotice, AppResources.CannotLogoutDialigMsg, AppResources.OkButtonTitle);
                return;
            }

            try
            {
                var activeSessions = await DataManager.Instance.UserLoginActiveSession(); // in offline mode this function will return null

                // Only the active session whose AppName is "IM" is ended; sessions for other apps
                // keep their state.
                var activeSession = activeSessions?.FirstOrDefault(obj => ((obj.AppName == "IM") && obj.IsActive == true));
                if (activeSession != null)
                {
                    activeSession.IsActive = false;
                    // Because activeSession is the same object as the list entry, marking it
                    // inactive counts here; the login session is deleted only when no entry
                    // remains active.
                    if (await DataManager.Instance.UserSaveActiveSession(activeSession) > 0)
                    {
                        //delete the user active session if it is the last session
                        if (!activeSessions.Where(x => x.IsActive == true).Any())
                        {
                            await DataManager.Instance.DeleteUserLoginSession();
                        }
                    }
                }
            }
            catch
            {
            }

            //clear token data
            ConfigurationManager.Instance.ClearConfiguration();

            Constants.recentSearchedItems.Clear();

            IsEnabled = false;
            // Returns to the root page; the restriction flag is reset so the next login starts
            // unrestricted.
            await Navigation.PopToRootAsync();
            IsEnabled = true;
            isResendRestricted = false;
        }

        /// <summary>
        /// Permissions are loaded first; without mobile access an alert is shown and nothing else
        /// runs.
        /// </summary>
        public async System.Threading.Tasks.Task GetInventoryDataDetails()
        {
            System.Diagnostics.Stopwatch downloadingStopWatch = new System.Diagnostics.Stopwatch();
            downloadingStopWatch.Reset();
            downloadingStopWatch.Start();
            //Get All Permission
            await utility.GetAllPermissions();
            if (!utility.CanAccessMobile())
            {
                MPLoader.HideLoader();
                await CustomAlertManager.Instance.DisplayAlert(AppResources.NotAuthorized, AppResources.NotAuthorizedMessage, AppResources.OkButtonTitle);
                return;
            }

            // Offline, the stored credentials are used for a local login; an invalid response
            // shows a network alert and stops.
            if (!utility.IsConnectedToInternet())
            {
                LoginDetails logindetails = new LoginDetails() { UserName = configuration.UserName, Password = configuration.Password, UserNameIdentifier = configuration.UserName };
                logindetails = utility.GetAppMode(logindetails);
                var loginResponse = await DataManager.Instance.UserLoginAsync(logindetails);
                if (!MPValidation.isValidLoginResponse(loginResponse))
                {
                    MPLoader.HideLoader();
                    await DisplayAlert(QuasaLio.AppResources.NetworkError, QuasaLio.AppResources.TimeOutMessage, AppResources.OkButtonTitle);
                    return;
                }
                MPLoader.HideLoader();
            }


            downloadingStopWatch.Stop();
            MPLoader.HideLoader();
            // LoginPageRef must be set before this runs; the name is UserName followed by
            // UserNameSuffix, for example "user" plus "_suffix" gives "user_suffix".
            var username = LoginPageRef.logindetails.UserName + LoginPageRef.logindetails.UserNameSuffix;
            // A different user than last time gets the per-user settings reset: quick scan,
            // Bluetooth fob and both location options off, batch mode on.
            if (username != Settings.UsernameForSettings)
            {
                Settings.UsernameForSettings = username;
                Settings.QuickScan = false;
                Settings.BatchMode = true;
                Settings.BluetoothScanfobEnabled = false;
                Settings.SafetyLocationEnabled = false;
                Settings.SentryLocationEnabled = false;
            }

            await DataManager.Instance._SettingService.GetLastSyncDate(Constants.SyncType.All);

            // Online users not yet marked logged in are sent to initial settings instead of home.
            if (DataManager.Instance.IsConnectedToIntrenet() && !Settings.IsLoggedIn)
            {
                await Navigation.PushAsync(new SettingPage("InitUserSettings"));
                return;
            }
            // Stored data is loaded into the configuration before HomePage is shown.
            await DataManager.Instance.SaveDataInConfigurationsFromDb();

            await Navigation.PushAsync(new HomePage(false), false);
        }
    }
}
