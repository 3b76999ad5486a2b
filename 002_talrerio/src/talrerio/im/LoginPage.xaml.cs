/*
 * The login screen authenticates a user, then routes them through terms acceptance, a
 * mobile-access check and data setup into the app. The constructor resets scanner preferences
 * after a version change, restores remembered credentials, and looks for a stored session shared
 * with another app. If that session exists, login starts on its own. Both that path and the login
 * button run LoginUserFlow, which clears stale failed transactions, calls LoginUser, records a
 * session and an "IM" active-session row, checks access, then runs TermsAndConditionsFlow. That
 * flow pushes the terms page or goes to GetInventoryDataDetails, which opens settings or the home
 * page and starts periodic sync.
 */
using QuasaLio;
using QuasaLio.BusinessLayer.Helpers;
using QuasaLio.Helpers;
using QuasaLio.Logger;
using System;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im.DM;
using talrerio.im.Entity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.LatestVersion;
using FFImageLoading.Forms;
using Plugin.Multilingual;
using Plugin.GoogleAnalytics;
using talrerio.im.Helpers;
using System.Diagnostics;
using talrerio.im.Utility;
using Plugin.Connectivity;
using Xamarin.Essentials;
using talrerio.im.Controls;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : BasePage
	{
        /// <summary>
        /// When true, LoginUserFlow reloads the entry fields from saved Settings before logging in.
        /// Nothing in this class sets it to true.
        /// </summary>
        public bool isTerms = false;
        Utility.Common utility = new Utility.Common();
        Configuration configuration = ConfigurationManager.GetCurrentAppConfigration();
        /// <summary>
        /// Set to true when LoginUserFlow starts and reset when it reaches its end.
        /// </summary>
        public Boolean IsLoginBusy = false;
        private Entity.ResponseDetails responseTerms;
        /// <summary>
        /// Rebuilt on every LoginUser call. TermsAndConditionsFlow reads its UserName and session
        /// creation reads its UserNameSuffix, so LoginUser must run before either.
        /// </summary>
        public LoginDetails logindetails = new LoginDetails();
        public bool isEmailVerified;
        public Configuration _configuration;
        /// <summary>
        /// Decides where credentials come from. When null, the entry fields are used and a new
        /// session is saved after login. When not null, the stored session's name, password, id and
        /// token are reused.
        /// </summary>
        public Db_Entity.Session previousSession = null;

        public LoginPage()
		{
            
            InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
            App.LoggingService.Debug("setting login page internet error layout", 40, ".ctor");
            // Hands the page's offline layout to the base page so it can show the no-connection
            // state.
            setInternetErrorLayout(loginInternetErrorLayout);
            _configuration = talrerio.im.Helpers.ConfigurationManager.Instance.Configuration;


            // The same version string builds the label below and drives the version-change check.
            IAppInformation appInformation = DependencyService.Get<IAppInformation>();
            FormattedString formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = AppResources.Version, FontAttributes = FontAttributes.Bold, FontSize = 16 });
            formattedString.Spans.Add(new Span { Text = appInformation.GetVersion(), FontAttributes = FontAttributes.None, FontSize = 14 });
            VersionLabel.FormattedText = formattedString;

            // When the installed version differs from the last one recorded, scanner-related
            // preferences return to their defaults. Quick scan, Bluetooth scan fob, safety
            // location and sentry location are switched off and batch mode is switched on.
            // GetInventoryDataDetails applies the same defaults when the user changes.
            if (talrerio.im.Helpers.Settings.AppVersion != appInformation.GetVersion())
            {
                talrerio.im.Helpers.Settings.QuickScan = false;
                talrerio.im.Helpers.Settings.BatchMode = true;
                talrerio.im.Helpers.Settings.BluetoothScanfobEnabled = false;
                talrerio.im.Helpers.Settings.SafetyLocationEnabled = false;
                talrerio.im.Helpers.Settings.SentryLocationEnabled = false;
            }
            // Recorded after the comparison, so the reset happens once per version change rather
            // than on every launch.
            talrerio.im.Helpers.Settings.AppVersion = appInformation.GetVersion();
            rememberMe.IsToggled = talrerio.im.Helpers.Settings.isRememberMe;
            // Mirrors every switch change into the configuration's RememberMe flag.
            rememberMe.EventToggle += rememberMeToggled;
            // Not awaited. The constructor continues once this method reaches its first await, so
            // the fields it fills may replace the remembered credentials set below.
            CheckUserSessionFromDB();
            stacklayout.IsVisible = true;

            if (talrerio.im.Helpers.Settings.isRememberMe)
            {
                userName.Text = talrerio.im.Helpers.Settings.Username;
                password.Text= talrerio.im.Helpers.Settings.Password;
                rememberMe.IsToggled = talrerio.im.Helpers.Settings.isRememberMe;
            }
        }
        private async void CheckUserSessionFromDB()
        {
            try
            {
                var canOpen = await Xamarin.Essentials.Launcher.CanOpenAsync("FieldServiceApp://");
                if (canOpen == true)
                {
                    previousSession = await DataManager.Instance.UserLoginSession();
                    if (previousSession != null)
                    {
                        // The fields are only filled when the stored session had remember-me on.
                        // Login still proceeds either way, because LoginUser takes its credentials
                        // from previousSession and not from the fields.
                        if (previousSession.IsRememberMe == true)
                        {
                            this.userName.Text = previousSession.UserNameSuffix;
                            this.password.Text = previousSession.Password;
                           
                        }
                        rememberMe.IsToggled = previousSession.IsRememberMe;
                        // Runs the same flow as the login button, without user input.
                        checkLogin();
                    }
                }
                else
                {
                    await DataManager.Instance.DeleteUserLoginSession();
                }
            }
            catch (Exception)
            {
                // Any failure while reading the session leaves the form visible for a manual
                // login.
                stacklayout.IsVisible = true;
            }
        }

        /// <summary>
        /// Returns the first active-session row whose AppName is "IM". It returns null if no row
        /// matches or if reading the rows throws.
        /// </summary>
        private async Task<Db_Entity.ActiveSession> CheckAppActiveSessionState()
        {
            try
            {
                var TimeToCheck = await DataManager.Instance.UserLoginActiveSession();
                var activeSession = TimeToCheck.FirstOrDefault(x => x.AppName == "IM");
                return activeSession;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fire-and-forget wrapper, so synchronous callers such as CheckUserSessionFromDB can start
        /// the login flow.
        /// </summary>
        protected async void checkLogin()
        {
            await LoginUserFlow();
        }

        async void onLoginButtonClicked(object sender, EventArgs e)
        {
            // Blank or whitespace-only input stops here with an alert, before any session lookup.
            if (string.IsNullOrWhiteSpace(userName.Text) || string.IsNullOrWhiteSpace(password.Text))
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.LoginError, AppResources.UsernameAndPwdRequired, AppResources.OkButtonTitle);
            }
            else
            {
                var canOpen = await Xamarin.Essentials.Launcher.CanOpenAsync("FieldServiceApp://");
                previousSession = await DataManager.Instance.UserLoginSession();
                
                // The typed name is compared with the stored suffixed name, ignoring case. For
                // example, typing "USER1" against a stored "user1" logs in, while a different name
                // shows the alert and stops.
                if (previousSession != null && canOpen == true)
                {
                    if (string.Compare(userName.Text, previousSession.UserNameSuffix, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        await LoginUserFlow();
                    }
                    else
                    {
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.AppName, "Your session is active with another user credentials in FS app. Please logoff your session from FS app.", AppResources.OkButtonTitle);
                    }
                }
                else
                {
                    // Without the scheme or a stored session, the stored session is removed and
                    // previousSession cleared. LoginUser then uses the typed credentials and
                    // LoginUserFlow saves a fresh session.
                    await DataManager.Instance.DeleteUserLoginSession();
                    previousSession = null;
                    await LoginUserFlow();
                }
            }
        }

        /// <summary>
        /// Fetches terms for the current company and the user last passed to LoginUser. A missing
        /// value at any level of the response counts as "no terms" and goes straight to data
        /// loading. The loader is hidden on every branch before moving on.
        /// </summary>
        async Task TermsAndConditionsFlow()
        {
            MPLoader.ShowLoader(AppResources.GetTermsConditions);
            responseTerms = await DataManager.Instance.GetTermsAndConditions(configuration.CurrentCompany, logindetails.UserName,configuration.Token, configuration.AppEndPoint);
            if(responseTerms != null && responseTerms?.ResponseMessage?.Body?.TermsConditions != null)
            { 
                if (responseTerms?.ResponseMessage?.Body?.TermsConditions?.TermConditions != null)
                {
                    TermsAndConditionPage termsPage = new TermsAndConditionPage(responseTerms?.ResponseMessage?.Body?.TermsConditions?.TermConditions);
                    // Gives the terms page a way back to this page so it can continue the login
                    // sequence.
                    termsPage.LoginPageRef = this;
                    MPLoader.HideLoader();
                    await Navigation.PushAsync(termsPage, false);
                }
                else//NO terms and conditions Page
                {
                    MPLoader.HideLoader();
                    await GetInventoryDataDetails();


                }
            }
            else
            {
                MPLoader.HideLoader();
                await GetInventoryDataDetails();
            }

        }

        /// <summary>
        /// Builds the credentials from the stored session when one exists, otherwise from the entry
        /// fields. The server call receives them only after GetAppMode has processed them.
        /// </summary>
        async Task<ResponseDetails> LoginUser()
        {
            if (previousSession != null)
            {
                logindetails = new LoginDetails
                {
                    UserName = previousSession.UserNameSuffix,
                    Password = previousSession.Password,
                    UserNameIdentifier = previousSession.UserNameSuffix
                };
            }
            else
            {
                logindetails = new LoginDetails
                {
                    UserName = userName.Text,
                    Password = password.Text,
                    UserNameIdentifier = userName.Text
                };
            }
            // The returned object replaces logindetails. Its UserNameSuffix is later appended to
            // the server user name when a new session is saved.
            logindetails = utility.GetAppMode(logindetails);
           
            return await DataManager.Instance.UserLoginAsync(logindetails);
        }

        public async Task LoginUserFlow()
        {
            IsLoginBusy = true;
            // Restores the saved credentials into the fields, because later steps read
            // userName.Text and password.Text.
            if (isTerms == true)
            {
                userName.Text = Settings.Username;
                password.Text = Settings.Password;
            }
            MPLoader.ShowLoader(AppResources.LoggingInText);
            ResponseDetails response = new ResponseDetails();
            // Failed transactions are kept only for the user recorded in UsernameWithFailedTran.
            // When any other name logs in, every stored failed transaction is removed one by one
            // before the login call.
            if (userName.Text != Settings.UsernameWithFailedTran)
            {
                var allfailedTransactionWithData = await DataManager.Instance.GetFailedTransactionsWithDetails();
                if (allfailedTransactionWithData?.Count > 0)
                {
                    foreach (var failedTransactionWithData in allfailedTransactionWithData)
                    {
                        await DataManager.Instance.RemoveFailedTransactionWithDetails(failedTransactionWithData);
                    }
                }
            }
            response = await LoginUser();
            if (MPValidation.isValidLoginResponse(response))
            {
                Stopwatch loadingStopWatch = new Stopwatch();
                loadingStopWatch.Reset();
                loadingStopWatch.Start();

                var configuration = ConfigurationManager.GetCurrentAppConfigration();
                configuration.UserName = previousSession != null ? previousSession.UserNameSuffix : userName.Text;
                configuration.Password = password.Text;
                configuration.isRememberMe = rememberMe.IsToggled;
                // Email and parent company are copied only when the response carries a user
                // object.
                if (response?.ResponseMessage?.Body?.User != null)
                {
                    configuration.Email = response?.ResponseMessage?.Body?.User?._Email;
                    configuration.ParentCompanyId = response.ResponseMessage.Body.User._CompanyId;
                }
                Guid? spSessionID;
                string spsessiontoken;
                // A new session is created only on a fresh login whose response includes the user.
                // The else branch reuses the stored session's name, password, id and token.
                if (previousSession == null && response?.ResponseMessage?.Body?.User != null)
                {
                    Db_Entity.Session session = new Db_Entity.Session
                    {
                        Id = Guid.NewGuid(),
                        UserName = Convert.ToString(response.ResponseMessage.Body.User._UserName),
                        FirstName = Convert.ToString(response.ResponseMessage.Body.User._FN),
                        LastName = Convert.ToString(response.ResponseMessage.Body.User._LN),
                        Password = password.Text,
                        Email = Convert.ToString(response.ResponseMessage.Body.User._Email),
                        Token = Convert.ToString(response.ResponseMessage.Body.User._Token),
                        UserNameSuffix = Convert.ToString(response.ResponseMessage.Body.User._UserName) + Convert.ToString(logindetails.UserNameSuffix),
                        IsRememberMe = rememberMe.IsToggled
                    };
                    // Not awaited, so the save may still be running while the settings below are
                    // written.
                    DataManager.Instance.UserLoginSaveSession(session);
                    talrerio.im.Helpers.Settings.Username = session.UserNameSuffix;
                    talrerio.im.Helpers.Settings.Password = session.Password;
                   
                    talrerio.im.Helpers.Settings.isRememberMe = session.IsRememberMe;
                    spSessionID = session.Id;
                    spsessiontoken = session.Token;
                }
                else
                {
                    talrerio.im.Helpers.Settings.Username = previousSession.UserNameSuffix;
                    talrerio.im.Helpers.Settings.Password = previousSession.Password;
                    spSessionID = previousSession.Id;
                    spsessiontoken = previousSession.Token;
                }

                // Tags this app's session id and token with AppName "IM", the name
                // CheckAppActiveSessionState looks up. The created and modified dates start out
                // equal.
                Db_Entity.ActiveSession activeSession = new Db_Entity.ActiveSession
                {
                    ID = spSessionID,
                    AppName = "IM",
                    IsActive = true,
                    SessionId = spsessiontoken,
                    CreatedDate = DateTime.Now,
                    ModifieDate = DateTime.Now
                };
                await DataManager.Instance.UserSaveActiveSession(activeSession);
                // Permissions must be loaded before CanAccessMobile is asked. A user without
                // mobile access gets an alert and the form again, and never reaches the terms
                // step.
                await utility.GetAllPermissions();
                if (!utility.CanAccessMobile())
                {
                    MPLoader.HideLoader();
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.NotAuthorized, AppResources.NotAuthorizedMessage, AppResources.OkButtonTitle);
                    stacklayout.IsVisible = true;
                    return;
                }
                MPLoader.HideLoader();
                await TermsAndConditionsFlow();
            }
            else
            {
                // On a failed login, an offline device gets the offline-credentials message.
                // Otherwise the response itself decides the alert shown.
                if (utility.IsConnectedToInternet() == false)
                {
                    MPLoader.HideLoader();
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.LoginFailed, AppResources.OfflineInvalidCredentials, AppResources.OkButtonTitle);
                }
                else
                {
                    await MPValidation.ShowAlertOnLoginAsync(response);
                }
                stacklayout.IsVisible = true;
            }
            IsLoginBusy = false;
        }

        /// <summary>
        /// Keeps the configuration's RememberMe equal to the switch state.
        /// </summary>
        private void rememberMeToggled(object sender, ToggledEventArgs e)
        {
            if (e.Value == true)
            {
                talrerio.im.Helpers.ConfigurationManager.Instance.Configuration.RememberMe = true;
            }
            else
            {
                talrerio.im.Helpers.ConfigurationManager.Instance.Configuration.RememberMe = false;
            }
        }

        /// <summary>
        /// Sizes the status bar spacer: 30 on iPhone X-class iOS devices, 20 on other iOS devices,
        /// 0 elsewhere.
        /// </summary>
        protected override async void OnAppearing()
        {
			base.OnAppearing();

			//StatusBar Height for iPhoneX
			IMPDeviceInfo idevice = DependencyService.Get<IMPDeviceInfo>();
			if (Device.RuntimePlatform == "iOS")
			{
				if (idevice.IsiPhoneX())
				{
					StatusBar.HeightRequest = 30;
				}
				else
				{
					StatusBar.HeightRequest = 20;
				}
			}
			else
			{
				StatusBar.HeightRequest = 0;
			}
			if (DataManager.Instance.IsConnectedToIntrenet())
			{
				//Check for new version
				var offlinetransactions = await DataManager.Instance.GetOfflineTransactions();
				// The update prompt appears only when no offline transactions are pending, so this
				// method never closes the app for an update while transactions are queued.
				if ((offlinetransactions?.Count ?? 0) <= 0)
				{
					if (await CrossLatestVersion.Current.IsUsingLatestVersion() == false)
					{
						if (await CustomAlertManager.Instance.DisplayAlert(AppResources.NewVersion, AppResources.NewVersionMessage, AppResources.Yes, AppResources.No) == true)
						{
							//stop the periodic sync process before closeapplication     
							var umaTimer = DependencyService.Get<IPeriodicSync>();
							umaTimer.StopPeriodicSync();
							await CrossLatestVersion.Current.OpenAppInStore();
							var closeApp = DependencyService.Get<ICloseApplication>();
							closeApp.CloseApplication();
						}
					}
				}
			}
		}

        /// <summary>
        /// Rechecks permissions, since this is also reached after the terms page. It then applies
        /// per-user setting defaults and chooses the next page.
        /// </summary>
        public async Task GetInventoryDataDetails()
        {
            Stopwatch downloadingStopWatch = new Stopwatch();
            downloadingStopWatch.Reset();
            downloadingStopWatch.Start();

            await utility.GetAllPermissions();
            if (!utility.CanAccessMobile())
            {
                MPLoader.HideLoader();
                await CustomAlertManager.Instance.DisplayAlert(AppResources.NotAuthorized, AppResources.NotAuthorizedMessage, AppResources.OkButtonTitle);
                return;
            }

            downloadingStopWatch.Stop();
            MPLoader.HideLoader();
            // The first login by a different user name resets scanner preferences to the same
            // defaults used after a version change, and records that name.
            if (userName.Text != Settings.UsernameForSettings)
            {
                Settings.UsernameForSettings = userName.Text;
                Settings.QuickScan = false;
                Settings.BatchMode = true;
                Settings.BluetoothScanfobEnabled = false;
                Settings.SafetyLocationEnabled = false;
                Settings.SentryLocationEnabled = false;
            }
            // An online user who is not yet logged in is sent to first-time settings. Otherwise,
            // configurations are loaded from the local database, the home page is pushed, an
            // online device auto-syncs, and periodic sync starts. An offline first login therefore
            // takes the home-page path.
            if (DataManager.Instance.IsConnectedToIntrenet() && !Settings.IsLoggedIn)
            {
                await Navigation.PushAsync(new SettingPage("InitUserSettings"));
            }
            else
            {
                await DataManager.Instance.SaveDataInConfigurationsFromDb();
               
                await Navigation.PushAsync(new HomePage(false),false);

                if (DataManager.Instance.IsConnectedToIntrenet())
                {
                    await DataManager.Instance.AutoSyncPostLogin();
                }
                
                var umaTimer = DependencyService.Get<IPeriodicSync>();
                umaTimer.InitialisePeriodicSync();
            }
            // Shows the form again, so it is visible if the user navigates back to this page.
            stacklayout.IsVisible = true;
        }

    }
}
