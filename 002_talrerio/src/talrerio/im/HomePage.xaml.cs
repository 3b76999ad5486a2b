using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Utility;
using talrerio.im.Entity;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Extension;
using QuasaLio;
using QuasaLio.Extensions;
using System.Linq;
using talrerio.im.Db_Entity;
using Plugin.Connectivity;
using talrerio.im.Helpers;
using System.Threading.Tasks;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage: BasePage
    {
        public Configuration configuration;
        Common utility = new Common();
        public LoginDetails logindetails = new LoginDetails();
        public Session previousSession = new Session();
        public HomePage(Boolean SingleSignOn = false)
        {
            InitializeComponent();
            this.pageHeader.GetAppHeader().HeaderSetter(AppResources.HomeTitle, OnLogoutButtonClicked, OnSettingsButtonClicked, AppResources.LogOutButton, false, false, true);
            this.pageHeader.GetLocationPicker().LocationPickerPopup = this.LocationPickerPopup;
            this.pageHeader.GetLocationPicker().SetIndexChangedListener(Handle_SelectedIndexChanged);
            SetPageHeader(this.pageHeader,true);
            this.configuration = ConfigurationManager.Instance.Configuration;
            // The buttons are set up once in the constructor. OnAppearing runs the same update
            // again after the data loads finish.
            UpdateHomeLocationPicker();
        }

        void UpdateHomeLocationPicker()
        {
            this.pageHeader.GetLocationPicker().UpdatePickerContent();
            UpdateButtonStatus();
        }


        public async Task GetUdfs()
        {
            await DataManager.Instance.GetUdfDetails(configuration.CurrentCompany,
                                                   configuration.Token,
                                                   configuration.AppEndPoint,
                                                   Constants.ALL_UDF_TYPES);
        }

        public async Task GetReferences()
        {
            await DataManager.Instance.GetReferenceDetails(configuration.CurrentCompany,
                                                       configuration.Token,
                                                       configuration.AppEndPoint);
        }
        
       /// <summary>
       /// The picker is refreshed on every appearance because the location may have changed on a
       /// pushed page. The button states are recomputed only after the failed count, UDFs and
       /// references have been awaited, so a failure in any of those calls leaves them as they
       /// were.
       /// </summary>
       protected async override void OnAppearing()
       {
            base.OnAppearing();
            this.pageHeader.GetLocationPicker().UpdatePickerContent();
            await DataManager.Instance.GetFailedTransactionCount(Settings.CurrentLocationID);
            await GetUdfs();
            await GetReferences();
            UpdateButtonStatus();
        }

        private async void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            await HandleLogout();
        }

        private async void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            // Every navigation handler disables the page while the push is awaited, so repeated
            // taps cannot push the same page twice.
            IsEnabled = false;
           SettingPage settingPage = new SettingPage();
            await this.Navigation.PushAsync(settingPage);
            IsEnabled = true;
        }

        private async void OnIssueButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            // The transaction type is stored on the shared configuration before the page is
            // pushed, and it tells OptionSearchPage which flow to run. Each button sets its own
            // value here.
            this.configuration.TransactionType = TransactionType.Issue;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.IssueLabel,null, null);
            
            
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnReturnButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.Return;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.ReturnLabel, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnCheckStockButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.CheckStock;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.CheckStockButton, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnRecieveButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.Receive;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.RecieveButton, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }
        private async void OnTransferButtonClicked(object sender, EventArgs args)
        {
            
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.Transfer;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.TransferButton, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnDestockButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.Destock;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.DestockTitle, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnSupplimentalRestockButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.SupplementalRestock;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.SupplementalRestockTitle, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnCycleCountButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.CycleCount;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.CycleCountTitle, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnReplenishmentButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.FreeIssueReplenishment;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.IssueRepLabel, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }
        private async void OnTransactionButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.ViewTransactions;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.TransactionsButton, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private void updateButtonsAsPerLocation(Loc location)
        {
            SetButtonStatus(checkStockButton, checkStockFrame, utility.CanViewInventory());
            // Buttons keep the enabled state set by earlier calls, so each branch first sets every
            // button it touches, then lets SetButtonStatus override by permission. The check-stock
            // button is decided by permission alone, for every location type.
            if (location._Type == LocationType.FreeIssue)
            {
                issueButton.IsEnabled = returnButton.IsEnabled = destockButton.IsEnabled = supplimentalRestockButton.IsEnabled = cycleCountButton.IsEnabled = false;
                replenishmentButton.IsEnabled = true;

                // Free issue locations allow only receive, replenishment and transfer. Transfer is
                // dimmed here and re-enabled by the permission check below.
                issueFrame.Opacity = returnFrame.Opacity = destockFrame.Opacity = supplimentalRestockFrame.Opacity = cycleCountFrame.Opacity = transferFrame.Opacity = 0.5;
                replenishmentFrame.Opacity = 1;

                
                // These permission checks run after the fixed settings above, so a missing
                // permission always disables receive, replenishment or transfer, whatever the
                // fixed values were.
                SetButtonStatus(recieveButton, receiveFrame, utility.CanReceive());
                SetButtonStatus(replenishmentButton, replenishmentFrame, utility.CanFreeIssue());
                SetButtonStatus(transferButton, transferFrame, utility.CanCreateTransferRequisitions());
            }
            else if (location._Type == LocationType.SafetyExpress || location._Type == LocationType.Sentry)
            {
                // Safety express and sentry locations never allow issue, return, replenishment or
                // transfer. The remaining four buttons depend only on the location-specific
                // permissions below.
                issueButton.IsEnabled = returnButton.IsEnabled = replenishmentButton.IsEnabled = transferButton.IsEnabled = false;

                issueFrame.Opacity = returnFrame.Opacity = replenishmentFrame.Opacity = transferFrame.Opacity = 0.5;

                SetButtonStatus(recieveButton, receiveFrame, utility.CanReceive());
                SetButtonStatus(supplimentalRestockButton, supplimentalRestockFrame, utility.CanPOU_SafetyRestock());
                SetButtonStatus(destockButton, destockFrame, utility.CanPOU_SafetyDestock());
                SetButtonStatus(cycleCountButton, cycleCountFrame, utility.CanCycleCount(location._Type));
            }
            else
            {
                // For any other location type everything except replenishment starts enabled, and
                // each button is then narrowed by its permission. Transfer here needs the outbound
                // create-and-view permission, not the plain create permission used for free issue.
                issueButton.IsEnabled = returnButton.IsEnabled = destockButton.IsEnabled = supplimentalRestockButton.IsEnabled = cycleCountButton.IsEnabled = true;
                replenishmentButton.IsEnabled = false;

                issueFrame.Opacity = returnFrame.Opacity = destockFrame.Opacity = supplimentalRestockFrame.Opacity = cycleCountFrame.Opacity = 1;
                replenishmentFrame.Opacity = 0.5;
                
                SetButtonStatus(issueButton, issueFrame, utility.CanIssue());
                SetButtonStatus(returnButton, returnFrame, utility.CanReturn());
                SetButtonStatus(recieveButton, receiveFrame, utility.CanReceive());
                SetButtonStatus(transferButton, transferFrame, utility.CanCreateAndViewOutBoundTransferRequisitions());
                SetButtonStatus(supplimentalRestockButton, supplimentalRestockFrame, utility.CanRestock());
                SetButtonStatus(destockButton, destockFrame, utility.CanDestock());
                SetButtonStatus(cycleCountButton, cycleCountFrame, utility.CanCycleCount(location._Type));
            }
        }
        async void Handle_SelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            var location = e.SelectedItem as Loc;
            // A selection that is not a Loc is ignored, so the buttons keep their previous state.
            if (location != null)
            {
                updateButtonsAsPerLocation(location);
            }
        }


        void SetButtonStatus(Button button, Frame frame, bool permission)
        {
            // A denied permission always disables the button and dims its frame to half opacity,
            // so the greyed look matches the disabled state.
            if (permission == true)
            {
                button.IsEnabled = true;
                frame.Opacity = 1;
            }
            else
            {
                button.IsEnabled = false;
                frame.Opacity = 0.5;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            App.LoggingService.Debug("HomePage: OnBackButtonPressed()");
            // Returning true consumes the hardware back button, so the home page cannot be popped
            // and the user must log out through the header.
            return true;
        }
        async Task HandleLogout()
        {
            // The whole logout runs only when the tap lock is acquired, so a second tap while it
            // is in progress does nothing. Every exit path, including the early returns, must call
            // TapRelease, or later taps on this page stay blocked.
            if (NavigationExtension.TapLocked())
            {
                var trans = await DataManager.Instance.GetOfflineTransactions();
                // Logout is refused while offline transactions are queued, because the
                // configuration and sessions cleared below would be gone. The alert names the
                // synced locations that hold pending work. If no synced location list exists, the
                // list of names is empty.
                if (trans != null && trans.Count > 0)
                {
                    // Transactions whose location is not in the synced list are still counted, but
                    // they add no name to the message.
                    var locationIds = trans.Select(x => x.LocationID);
                    var locList = configuration.SyncedLocationList?
                        .Where(x => locationIds.Contains(x.ID))
                        .ToList();
                    var locNames = locList != null ? string.Join(", ", locList.Select(x => (x.DisplayName))) : "";

                    await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleNotice,
                                                                  string.Format(AppResources.CannotLogout, locNames),
                                                                  AppResources.OkButtonTitle);
                    NavigationExtension.TapRelease();
                    return;
                }

                // SSO
                try
                {
                    var activeSessions = await DataManager.Instance.UserLoginActiveSession();
                    // multiple active sessions
                    if (activeSessions.Count(x => x.IsActive == true) > 1)
                    {
                        var r = await CustomAlertManager.Instance.DisplayAlert("", AppResources.SSOMultipleLogout, AppResources.Yes, AppResources.No);
                        if (!r)
                        {
                            NavigationExtension.TapRelease();
                            return;
                        }
                    }

                    // Failures while fetching or deleting sessions are swallowed, so the local
                    // sign-out below still happens when the session calls fail, for example while
                    // offline.
                    await DataManager.Instance.DeleteUserLoginSession();
                    await DataManager.Instance.UserDeleteAllActiveSession();
                }
                catch
                {
                    //ignored
                }
                // The local user state is reset before the login page becomes the root, so the
                // next user starts without the previous configuration, recent searches or resend
                // restriction.
                IsEnabled = false;
                ConfigurationManager.Instance.ClearConfiguration();
                Constants.recentSearchedItems.Clear();
                TermsAndConditionPage.isResendRestricted = false;
                // Replacing MainPage drops this page's navigation stack, so back navigation cannot
                // return to the home page after logout.
                Application.Current.MainPage = (new NavigationPage(new LoginPage()));
                IsEnabled = true;
            }
            NavigationExtension.TapRelease();
        }

        /// <summary>
        /// Update Button Status as per Location Type
        /// </summary>

        void UpdateButtonStatus()
        {
            // if restarted, selected location id in picker - null
            var locationPicker = this.pageHeader.GetLocationPicker();
            // When no location has been selected yet, for example after a restart, the buttons
            // keep their XAML defaults until a location is picked.
            var selectedLocation = (Loc)locationPicker.GetSelectedItem();
            if (selectedLocation != null)
            {
                updateButtonsAsPerLocation(selectedLocation);
            }
        }
    }
}
