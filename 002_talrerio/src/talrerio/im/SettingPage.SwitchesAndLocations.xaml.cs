/*
 * Keeps the settings page in step with stored state and with the company's inventory locations.
 * When the page appears, each feature switch is set from its persisted Settings value, details are
 * bound and, if the same user has a default location and a sync has happened, the default location
 * is rebound and a warning shows if it is restricted. BindPandCDetails fetches the company's
 * locations and drops restricted ones. It fills configuration and the location picker, then picks
 * a default: the stored mnemonic if it is still listed, otherwise the first entry. Empty or failed
 * results clear the picker or raise an error alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using talrerio.im.Controls;
using QuasaLio;
using QuasaLio.Helpers;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;

namespace talrerio.im
{
    public partial class SettingPage : BasePage
    {
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Switches read straight from Settings, so the page shows persisted values each time
            // it appears, not whatever was last toggled on screen.
            batchMode.IsToggled = Settings.BatchMode;
            quickScan.IsToggled = Settings.QuickScan;
            RRRequisition.IsToggled = Settings.RestockRequisition;
            RTRequisition.IsToggled = Settings.TransferRequisition;
            Issue.IsToggled = Settings.Issue;
            Return.IsToggled = Settings.Return;
            CCount.IsToggled = Settings.CycleCount;
            Destock.IsToggled = Settings.Destock;
            SupRestock.IsToggled = Settings.SupplementalRestock;
            FIReplenishment.IsToggled = Settings.IssueReplenishment;
            SafetySwitch.IsToggled = Settings.SafetyLocationEnabled;
            SentrySwitch.IsToggled = Settings.SentryLocationEnabled;
            BluetoothScanfob.IsToggled = Settings.BluetoothScanfobEnabled;
            UpdateNotificationToggle();

            BindDetails();

            // The last sync time across all sync types gates the location check below.
            var lastSyncDate = await DataManager.Instance._SettingService.GetLastSyncDate(Constants.SyncType.All);

            // The check runs only for the same user with a non-empty default location, and only
            // when the last sync date differs from DateTime.MinValue plus 1899 years.
            if (configuration != null
                && configuration.IsSameUser 
                && !string.IsNullOrEmpty(configuration.DefaultLocation) 
                && lastSyncDate != DateTime.MinValue.AddYears(1899))
            {
                // The lookup uses DefaultLocationID, while the guard above tests the
                // DefaultLocation string.
                var loc = await DataManager.Instance.LocationRepository.Get(x => x.ID == configuration.DefaultLocationID);

                await BindLocationDetails();

                // The alert only appears after BindLocationDetails has finished, and only when the
                // stored default location is flagged Restricted.
                if (loc != null
                    && loc.Restricted)
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, String.Format(AppResources.LocNotAccessible, loc.Name), AppResources.OkButtonTitle);
                }
            }
        }


        public async Task BindPandCDetails(bool isFromRetryCompany, bool saveLocInDb)
        {
            // SyncCompanyID is set to the current CompanyID before the location fetch that uses
            // that company.
            ConfigurationManager.Instance.Configuration.SyncCompanyID = ConfigurationManager.Instance.Configuration.CompanyID;
            List<QuasaLio.BusinessLayer.Entity.DeltaEntities.Location> locs;
            locs = await BackgroundSyncService.Instance.GetInventoryLocations(false, configuration.CompanyID, saveLocInDb);
            this.TempLocations = locs;
            if (TempLocations != null)
            {
                //Adding Restrited check in loc. 
                TempLocations = TempLocations?.Where(x => !x.Restricted).ToList();

                var results = await DataManager.Instance._dAL2SALConverterDelta.DAL2SALLocs(TempLocations);
                // When conversion returns null, both configuration lists keep whatever they held
                // before.
                if (results != null)
                {
                    configuration.AllLocationsList = results.Loc;
                    // AllLocationsList keeps every converted location; LocationList is the sorted,
                    // filtered subset the picker shows.
                    configuration.LocationList = utility.GetSortedFilteredLocationList(results.Loc);
                }
                locationPicker.ItemsSource = configuration.LocationList;

                if (configuration.LocationList == null || configuration.LocationList.Count <= 0)
                {
                    TempLocation = null;

                    MPLoader.HideLoader();

                    // An empty picker list with a non-empty full list, while the safety or sentry
                    // switch is off, gives the device-location-only alert. Any other empty case
                    // gives the company API failure alert.
                    if (configuration.AllLocationsList != null && configuration.AllLocationsList.Any() && (!Settings.SafetyLocationEnabled || !Settings.SentryLocationEnabled))
                    {
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPDeviceLocationOnly, AppResources.OkButtonTitle);
                    }
                    else
                    {
                        OtherLocationPopup(configuration.DefaultLocation);
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPCompanyAPIFail, AppResources.OkButtonTitle);
                    }

                    locationPicker.UpdateDisplayLabel();
                }
                else
                {
                    if (!string.IsNullOrEmpty(configuration.DefaultLocation))
                    {
                        // Matching is by _Mnemonic against the stored default location string.
                        this.TempLocation = configuration.LocationList?.FirstOrDefault(x => x._Mnemonic == configuration?.DefaultLocation);
                        if (TempLocation == null)
                        {
                            this.TempLocation = configuration?.LocationList?.FirstOrDefault();
                            
                            // The list is non-empty here, so index 0 exists; the chosen item's
                            // mnemonic becomes the new default.
                            locationPicker.SelectedIndex = 0;
                            var loc = locationPicker.SelectedItem as Loc;
                            if (loc != null)
                                configuration.DefaultLocation = loc._Mnemonic;
                        }
                        else
                        {
                            // TempLocation came from this same list, so IndexOf returns a valid
                            // index.
                            locationPicker.SelectedIndex = configuration.LocationList.IndexOf(TempLocation);
                        }
                       
                        locationPicker.UpdateDisplayLabel();
                    }
                    else
                    {
                        this.TempLocation = configuration?.LocationList?.FirstOrDefault();
                        locationPicker.SelectedIndex = 0;
                        var loc = locationPicker.SelectedItem as Loc;
                        if (loc != null)
                            configuration.DefaultLocation = loc._Mnemonic;
                        locationPicker.UpdateDisplayLabel();
                    }

                    // The stock location is updated with the final default, whichever branch chose
                    // it.
                    await DataManager.Instance.UpdateStockLocation(configuration.DefaultLocation);
                    OtherLocationPopup(configuration.DefaultLocation, true);
                }
            }
            else
            {
                // A null fetch result clears both configuration lists, the picker and the default
                // location before showing the company error.
                var locsList = new List<Loc>();
                locationPicker.ItemsSource = locsList;
                configuration.AllLocationsList = locsList;
                configuration.LocationList = locsList;
                locationPicker.ItemsSource = configuration.LocationList;
                configuration.DefaultLocation = string.Empty;
                locationPicker.UpdateDisplayLabel();
                MPLoader.HideLoader();
                await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPCompanyError, AppResources.OkButtonTitle);
                OtherLocationPopup(configuration.DefaultLocation);
            }
        }
    }
}
