/*
 * Loads the user's companies and locations into the settings page's two pickers, keeps the page's
 * switches in step with connectivity, and saves those switches when the page closes. The
 * constructor wires up the pickers, takes a cloned configuration and starts one of two loads
 * depending on the navigation data. The plain load reads only local data. The init load first
 * fetches companies, code types and locations from the server. Both run BindCompanyDetails before
 * BindLocationDetails, because the company it selects sets the CompanyID that the location fetch
 * uses. Lists are written into the clone, while the chosen company is also pushed into
 * TampConfigration and the shared ConfigurationManager configuration.
 */
using QuasaLio;
using QuasaLio.Helpers;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : BasePage
    {
        /// <summary>
        /// Working copy taken with Clone() in the constructor and taken again in
        /// DeltaFetchCompaniesAndLocations. The binding methods write company and location lists
        /// into this object, not into the shared configuration.
        /// </summary>
        public Configuration configuration;

        List<UDFEntry> _udfViewList;

        private Utility.Common utility = new Utility.Common();

        Loc TempLocation;
        /// <summary>
        /// Set once in the constructor from configuration.LocationList. BindLocationDetails later
        /// assigns new lists to configuration.LocationList, so this field keeps the earlier
        /// reference.
        /// </summary>
        public List<Loc> LocationList;
        Company TempCompany;
        /// <summary>
        /// Both values are captured only while still null, on the first BindCompanyDetails call.
        /// BindLocationDetails also overwrites _oldLocationMnemonic when the session has a
        /// mnemonic.
        /// </summary>
        string _oldCompanyMnemonic;
        string _oldLocationMnemonic;
        bool _isNotificationChanging = false;
        private List<QuasaLio.BusinessLayer.Entity.DeltaEntities.Location> TempLocations;
        bool newlocationAdded = false;

        private bool initUserSetting = false;
        /// <summary>
        /// Raises a property change so bound views can react. It is true only when the navigation
        /// data converts to the exact string "InitUserSettings".
        /// </summary>
        public bool InitUserSetting
        {
            get
            {
                return initUserSetting;
            }
            set
            {
                initUserSetting = value;
                OnPropertyChanged(nameof(InitUserSetting));
            }
        }

        public SettingPage(object navigationData = null)
        {
            InitializeComponent();

            if (!DataManager.Instance.IsConnectedToIntrenet())
            {
                OnInternetDisconnected();
            }

            // Convert.ToString on a null object gives an empty string, so the default null
            // navigation data yields false.
            InitUserSetting = Convert.ToString(navigationData) == "InitUserSettings";

            // Both pickers share the same LocationPickerPopup instance.
            companyPicker.CustomPickerPopUp = LocationPickerPopup;
            companyPicker.TapEventChanged += CompanyPicker_Tapped;
            companyPicker.SelectedIndexChanged += CompanyPickerSelectedIndexChanged;

            locationPicker.CustomPickerPopUp = LocationPickerPopup;
            locationPicker.TapEventChanged += LocationPicker_Tapped;
            locationPicker.SelectedIndexChanged += LocationPickerSelectedIndexChanged;

            pageHeader.GetAppHeader().HeaderSetter(AppResources.SettingsTitle, new EventHandler(OnLogoutButtonClicked), null, AppResources.CloseLabel);
            SetPageHeader(pageHeader, false);

            this.generalScrollView.IsVisible = true;
            this.notificationScrollView.IsVisible = false;
            this.helpScrollView.IsVisible = false;

            setTappedListenerOnPickers();
            this.configuration = ConfigurationManager.Instance.Configuration.Clone();
            this.LocationList = this.configuration.LocationList;

            SafetySwitch.EventToggle += SafetySwitchToggled;
            SentrySwitch.EventToggle += SentrySwitchToggled;

            // Not awaited: the constructor cannot await, so loading continues after the page is
            // built and its exceptions are observed by RunLoad.
            if (InitUserSetting)
                RunLoad(DeltaFetchCompaniesAndLocations());
            else
                RunLoad(LoadCompanyAndLocations());
        }


        /// <summary>
        /// Async void wrapper so the constructor can start a load without awaiting it. Any
        /// exception from either load path ends here: the loader is hidden because the failing step
        /// may have left it shown, and a generic failure alert is displayed.
        /// </summary>
        private async void RunLoad(Task load)
        {
            try
            {
                await load;
            }
            catch (Exception ex)
            {
                App.LoggingService.Debug($"Loading companies and locations failed: {ex}");
                MPLoader.HideLoader();
                await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPCompanyAPIFail, AppResources.OkButtonTitle);
            }
        }

        /// <summary>
        /// BindCompanyDetails hides the loader when it finishes, so the loader is shown again with
        /// the location text before locations are bound.
        /// </summary>
        async Task LoadCompanyAndLocations()
        {
            await BindCompanyDetails();
            MPLoader.ShowLoader(AppResources.GettingLocationText);
            await BindLocationDetails();
        }

        /// <summary>
        /// Re-clones the configuration, replacing the clone made in the constructor. Companies are
        /// requested with sendLastSynDate false, which is a full fetch rather than a delta.
        /// GetInventoryLocations must run after BindCompanyDetails because it needs the company ID
        /// that method returns.
        /// </summary>
        async Task DeltaFetchCompaniesAndLocations()
        {
            MPLoader.ShowLoader(AppResources.GettingCompaniesText);
            this.configuration = ConfigurationManager.Instance.Configuration.Clone();
            await BackgroundSyncService.Instance.GetCompanies(sendLastSynDate: false, companyID: ConfigurationManager.Instance.Configuration.ParentCompanyId, saveCompanyInconfig: true);
            await BackgroundSyncService.Instance.GetCodeTypeSystem("inventorylocationtype");
            var companyId = await BindCompanyDetails();
            MPLoader.ShowLoader(AppResources.GettingLocationText);
            await BackgroundSyncService.Instance.GetInventoryLocations(sendLastSyncDate: false, companyID: companyId, saveLocations: true);
            await BindLocationDetails();
            MPLoader.HideLoader();
        }

        /// <summary>
        /// Copies each switch state into Helpers.Settings whenever the page leaves view, so toggles
        /// persist without an explicit save.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Helpers.Settings.BatchMode = this.batchMode.IsToggled;
            Helpers.Settings.QuickScan = this.quickScan.IsToggled;
            Helpers.Settings.RestockRequisition = this.RRRequisition.IsToggled;
            Helpers.Settings.TransferRequisition = this.RTRequisition.IsToggled;
            Helpers.Settings.Issue = this.Issue.IsToggled;
            Helpers.Settings.Return = this.Return.IsToggled;
            Helpers.Settings.CycleCount = this.CCount.IsToggled;
            Helpers.Settings.Destock = this.Destock.IsToggled;
            Helpers.Settings.SupplementalRestock = this.SupRestock.IsToggled;
            Helpers.Settings.IssueReplenishment = this.FIReplenishment.IsToggled;
            Helpers.Settings.SafetyLocationEnabled = this.SafetySwitch.IsToggled;
            Helpers.Settings.SentryLocationEnabled = this.SentrySwitch.IsToggled;
            Helpers.Settings.BluetoothScanfobEnabled = this.BluetoothScanfob.IsToggled;
        }

        /// <summary>
        /// The refresh button stays disabled in init mode even when online; every other control
        /// listed is re-enabled.
        /// </summary>
        public override void OnInternetConnected()
        {
            base.OnInternetConnected();
            if (!InitUserSetting)
            {
                this.refreshButton.IsEnabled = true;
                this.refreshButton.Opacity = 1;
            }
            else
            {
                this.refreshButton.IsEnabled = false;
                this.refreshButton.Opacity = 0.5;
            }
            this.SafetySwitch.IsEnabled = true;
            this.SafetySwitch.Opacity = 1;
            this.SentrySwitch.IsEnabled = true;
            this.SentrySwitch.Opacity = 1;
            this.locationPicker.IsEnabled = true;
            this.locationPicker.Opacity = 1;
            this.OtherLocationStack.IsEnabled = true;
            this.OtherLocationStack.Opacity = 1;
            this.companyPicker.IsEnabled = true;
            this.companyPicker.Opacity = 1;
            this.notificationScrollView.IsEnabled = true;
            this.notificationScrollView.Opacity = 1;
            this.RRRequisition.IsEnabled = true;
            this.RTRequisition.IsEnabled = true;
            this.Issue.IsEnabled = true;
            this.Return.IsEnabled = true;
            this.CCount.IsEnabled = true;
            this.Destock.IsEnabled = true;
            this.SupRestock.IsEnabled = this.FIReplenishment.IsEnabled = true;
        }

        public override void OnInternetDisconnected()
        {
            base.OnInternetDisconnected();
            this.refreshButton.IsEnabled = false;
            this.refreshButton.Opacity = 0.5;
            this.SafetySwitch.IsEnabled = false;
            this.SafetySwitch.Opacity = 0.5;
            this.SentrySwitch.IsEnabled = false;
            this.SentrySwitch.Opacity = 0.5;
            this.OtherLocationStack.IsEnabled = false;
            this.OtherLocationStack.Opacity = 0.5;
            this.companyPicker.IsEnabled = false;
            this.companyPicker.Opacity = 0.5;
            this.notificationScrollView.IsEnabled = false;
            this.notificationScrollView.Opacity = 0.5;
            this.RRRequisition.IsEnabled = false;
            this.RTRequisition.IsEnabled = false;
            this.Issue.IsEnabled = false;
            this.Return.IsEnabled = false;
            this.CCount.IsEnabled = false;
            this.Destock.IsEnabled = false;
            this.SupRestock.IsEnabled = this.FIReplenishment.IsEnabled = false;
        }


        /// <summary>
        /// Blank first or last names leave the labels' existing text in place, while the username
        /// is assigned as is, including null.
        /// </summary>
        void BindDetails()
        {
            talrerio.im.Entity.User userDetails = configuration.UserDetails;
            if (userDetails != null)
            {
                if (!string.IsNullOrEmpty(userDetails._Firstname))
                {
                    this.firstName.Text = userDetails._Firstname;
                }
                if (!string.IsNullOrEmpty(userDetails._Lastname))
                {
                    this.lastName.Text = userDetails._Lastname;
                }
                this.username.Text = userDetails._UserName;
            }
        }

        /// <summary>
        /// Chooses which company to select. If there is an active session and CurrentCompany is
        /// empty, the company is matched on the session's ParentCompanyId; otherwise it is matched
        /// on the CurrentCompany mnemonic. It returns the shared configuration's CompanyID, which
        /// keeps its previous value when no companies were loaded.
        /// </summary>
        async Task<Guid> BindCompanyDetails()
        {
            MPLoader.ShowLoader(AppResources.GettingCompaniesText);
            // The parent company ID is read from the shared configuration rather than the clone.
            var companyResponse = await DataManager.Instance._dAL2SALConverterDelta.DAL2SALCompaniesBasedOnHierarchy(ConfigurationManager.Instance.Configuration.ParentCompanyId);
            configuration.Companies = companyResponse?.Company;
            int companyIndex = 0;
            if (configuration != null && configuration.Companies != null)
            {
                var activeSessionList = await DataManager.Instance.UserLoginActiveSession();
                // Only the first active session is considered.
                var currentActiveSession = activeSessionList.FirstOrDefault();
                if (currentActiveSession != null)
                {
                    var session = await DataManager.Instance.GetSession(currentActiveSession.SessionId);
                    if (session != null && string.IsNullOrEmpty(configuration.CurrentCompany))
                    {
                        // Guid.Parse throws on a value that is not a GUID; that exception reaches
                        // RunLoad's handler.
                        companyIndex = configuration.Companies.FindIndex(x => x.ID == Guid.Parse(session.ParentCompanyId));
                    }
                    else
                    {
                        companyIndex = configuration.Companies.FindIndex(x => x._Mnemonic == configuration.CurrentCompany);
                    }
                }
                else
                {
                    companyIndex = configuration.Companies.FindIndex(x => x._Mnemonic == configuration.CurrentCompany);
                }
            }
            if (configuration != null && configuration.Companies != null && configuration.Companies.Count > 0)
            {
                // FindIndex returns -1 when nothing matches. For example, with a CurrentCompany
                // that is not in a list of 3 companies, -1 becomes 0 and the first company is
                // selected.
                companyIndex = companyIndex >= 0 ? companyIndex : 0;
                companyPicker.ItemsSource = configuration.Companies;
                companyPicker.SelectedIndex = companyIndex;
                TempCompany = configuration.Companies[companyIndex];
                if (TempCompany != null)
                {
                    // The selected company is written into TampConfigration and the shared
                    // configuration as well as the picker, so later calls such as the location
                    // fetch see it.
                    TampConfigration.Instance.configration.CurrentCompany = TempCompany._Mnemonic;
                    TampConfigration.Instance.configration.CompanyID = TempCompany.ID;
                    ConfigurationManager.Instance.Configuration.CompanyID = TempCompany.ID;
                }
            }
            // Runs only on the first bind, so later rebinds keep the values that were in effect
            // when the page opened.
            if (_oldCompanyMnemonic == null)
            {
                App.LoggingService.Debug($"Saving _oldCompanyMnemonic: {_oldCompanyMnemonic}");
                _oldCompanyMnemonic = configuration.CurrentCompany;
            }
            if (_oldLocationMnemonic == null)
            {
                App.LoggingService.Debug($"Saving _oldLocationMnemonic: {_oldLocationMnemonic}");
                _oldLocationMnemonic = configuration.DefaultLocation;
            }
            MPLoader.HideLoader();
            return ConfigurationManager.Instance.Configuration.CompanyID;
        }
        /// <summary>
        /// First removes synced locations that are no longer usable. It then converts and sorts the
        /// usable locations and selects the default one. If nothing remains, it shows an alert
        /// instead. It returns the clone's DefaultLocation.
        /// </summary>
        async Task<string> BindLocationDetails()
        {

            List<QuasaLio.BusinessLayer.Entity.DeltaEntities.Location> dbLocations = await DataManager.Instance.LocationRepository.GetAllWithChildren();

            // Pruning is skipped when either list is empty or null, so an empty database never
            // wipes the synced list.
            if (dbLocations?.Count() > 0 && configuration.SyncedLocationList?.Count() > 0)
            {
                // A location counts as usable only if it is unrestricted and has no DeleteDate.
                // For example, if synced A and B are both in the database but B is now restricted,
                // B's local data is deleted and B is removed from SyncedLocationList. A synced
                // location missing from the database entirely is treated the same way.
                var vailableLocIds = new HashSet<Guid>(dbLocations.Where(x => !x.Restricted && x.DeleteDate == null).Select(s => s.ID));
                List<Loc> dbDeletedLocations = configuration.SyncedLocationList.Where(m => !vailableLocIds.Contains(m.ID))?.ToList();
                if (dbDeletedLocations?.Count() > 0)
                {
                    foreach (var loc in dbDeletedLocations)
                    {
                        await DataManager.Instance.DeleteLocationLevelData(loc);
                    }
                }
                configuration.SyncedLocationList.RemoveAll(m => !vailableLocIds.Contains(m.ID));
            }

            dbLocations = dbLocations.Where(x => !x.Restricted && x.DeleteDate == null).ToList();
            Locs locs = await DataManager.Instance._dAL2SALConverterDelta.DAL2SALLocs(dbLocations);
            configuration.LocationList = locs?.Loc;
            // AllLocationsList keeps the converter's full output. The next line replaces
            // LocationList with a sorted, filtered list, so the two can differ.
            configuration.AllLocationsList = locs?.Loc;
            configuration.LocationList = utility.GetSortedFilteredLocationList(configuration.LocationList);
            if (configuration.LocationList?.Count > 0)
            {
                // A mnemonic stored on the login session takes precedence as the default location.
                // Without one, the clone's current DefaultLocation is passed to
                // UpdateStockLocation.
                var session = await DataManager.Instance.UserLoginSession();
                if (!string.IsNullOrEmpty(session?.Mnemonic))
                {
                    configuration.DefaultLocation = session.Mnemonic;
                    _oldLocationMnemonic = session.Mnemonic;
                }
                else
                {
                    await DataManager.Instance.UpdateStockLocation(configuration.DefaultLocation);
                }
                // An unmatched default falls back to index 0, the first location in sorted order.
                int locIndex = configuration.LocationList.FindIndex(x => x._Mnemonic == configuration.DefaultLocation);
                locIndex = locIndex < 0 ? 0 : locIndex;
                var locName = configuration?.LocationList?[locIndex];
                // Called with the selected location's mnemonic and true here, and with the clone's
                // DefaultLocation and false in the empty-list branch.
                OtherLocationPopup(locName._Mnemonic, true);
                TempLocation = configuration.LocationList[locIndex];
                locationPicker.ItemsSource = configuration.LocationList;
                locationPicker.SelectedIndex = locIndex;
                MPLoader.HideLoader();
            }
            else
            {
                MPLoader.HideLoader();
                OtherLocationPopup(configuration.DefaultLocation, false);
                // If the converter produced locations but none survived filtering, and Safety or
                // Sentry location is disabled, the device-location-only message is shown. Any
                // other empty case shows the general company failure message.
                if (configuration.AllLocationsList != null && configuration.AllLocationsList.Any()
                    && (!Helpers.Settings.SafetyLocationEnabled || !Helpers.Settings.SentryLocationEnabled))
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPDeviceLocationOnly, AppResources.OkButtonTitle);
                else
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPCompanyAPIFail, AppResources.OkButtonTitle);
            }

            // May return a default that is not in the picker, because in the empty branch
            // DefaultLocation is left unchanged.
            return this.configuration.DefaultLocation;
        }

    }
}
