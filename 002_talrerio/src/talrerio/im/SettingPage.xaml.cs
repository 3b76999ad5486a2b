/*
 * Code-behind for the settings page. It lets the user pick a company, a default location and a set
 * of extra locations to sync, switch between three tabs, start a refresh, and turn the safety and
 * sentry location types on or off. Picker handlers only change the page's temporary state
 * (TempLocation, TempCompany) and rebuild the extra-location selector through OtherLocationPopup.
 * HandleBackPress then commits that state into the shared configuration and merges the checked
 * locations through SetLocations. It compares the result with _oldCompanyMnemonic and
 * _oldLocationMnemonic to choose between opening SyncApiView and returning home. SetLocations
 * reads _udfViewList[0], so OtherLocationPopup must have run before the page is left.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Diagnostics;
using talrerio.im.Entity;
using Xamarin.Forms;
using QuasaLio;
using Plugin.Connectivity;
using talrerio.im.DM;
using talrerio.im.Utility;
using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;
using Xamarin.Forms.PlatformConfiguration.TizenSpecific;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using talrerio.im.Controls;
using talrerio.im.Helpers;
using QuasaLio.Helpers;
using QuasaLio.Logger;

namespace talrerio.im
{
    public partial class SettingPage : BasePage
    {
        /// <summary>
        /// Rebuilds the extra-location selector for the given default mnemonic. Every location
        /// except the default becomes a PopUpContentModel, and when a synced list exists, locations
        /// already synced start checked. The single resulting UDFEntry becomes the only element of
        /// _udfViewList, which SetLocations later reads at index 0.
        /// </summary>
        private void OtherLocationPopup(string locMnemonic, bool IsTapped = false)
        {
            // Clearing first means repeated calls, one per picker change, replace the selector
            // instead of stacking a second one.
            if (OtherLocationStack.Children.Count > 0)
            {
                OtherLocationStack.Children.Clear();
            }
            _udfViewList = new List<UDFEntry>();
            List<PopUpContentModel> otherLocationList = new List<PopUpContentModel>();

            // Both sides are trimmed, so a mnemonic with surrounding spaces still matches the
            // default and is left out.
            var locationList = configuration.LocationList?.Where(x => x._Mnemonic?.Trim() != locMnemonic?.Trim()).ToList();

            if (configuration?.SyncedLocationList?.Count > 0)
            {
                // Pre-checking matches by ID below; this list only decides which candidates count
                // as already synced.
                var syncedLocationListWithoutDefault = configuration.SyncedLocationList.Where(x => x._Mnemonic != locMnemonic).ToList();
                int i = 0;
                foreach (var otherLoc in locationList)
                {
                    if (otherLoc != null)
                    {
                        // Example: locations A, B, C with default A and synced A, C give B
                        // unchecked at index 0 and C checked at index 1.
                        if (syncedLocationListWithoutDefault.FirstOrDefault(y => y.ID == otherLoc.ID) != null)
                        {
                            otherLocationList.Add(new PopUpContentModel() { AutomationIndex = i, DisplayVal = otherLoc.DisplayName, LocationMnemonic = otherLoc._Mnemonic, isSelected = true });
                        }
                        else
                        {
                            otherLocationList.Add(new PopUpContentModel() { AutomationIndex = i, DisplayVal = otherLoc.DisplayName, LocationMnemonic = otherLoc._Mnemonic });
                        }
                        // The index advances only for non-null locations, so automation indices
                        // stay contiguous.
                        i++;
                    }
                }
            }

            else
            {
                int i = 0;
                foreach (var otherLoc in locationList)
                {
                    // In this branch, locations whose DisplayName is exactly empty are skipped,
                    // and the index advances only when an entry is added.
                    if (otherLoc.DisplayName != "")
                    {
                        otherLocationList.Add(new PopUpContentModel() { AutomationIndex = i++, DisplayVal = otherLoc.DisplayName, LocationMnemonic = otherLoc._Mnemonic });
                    }
                }
            }

            // The entry is built from the candidate list and the shared PopupListContentView, and
            // IsTapped is passed through unchanged.
            UDFEntry otherLocationEntry = new UDFEntry(otherLocationList, PopupListContentView, false, AppResources.OtherDefaultLocationLabel, "", false, IsTapped, "Margin", true)
            {
                AutomationId = string.Format("OtherLocationEntry")
            };


            _udfViewList.Add(otherLocationEntry);

            // ShowUdfs runs only when a synced selection already exists, so an existing choice is
            // shown right away.
            if (configuration?.SyncedLocationList?.Count > 0)
            {
                otherLocationEntry.ShowUdfs();
            }

            OtherLocationStack.Children.Add(otherLocationEntry);
        }
        /// <summary>
        /// Logout goes through the same commit-and-leave path as back navigation.
        /// </summary>
        private async void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            await HandleBackPress();
        }
        /// <summary>
        /// This function handles the cancelation of setting page
        /// </summary>
        /// <returns>No return value.</returns>
        private async Task HandleBackPress()
        {
            // Commits the picked location; with no TempLocation the default becomes empty, and the
            // validation below then keeps the user on the page.
            configuration.DefaultLocation = TempLocation == null ? string.Empty : TempLocation._Mnemonic;
            configuration.DefaultLocationID = TempLocation == null ? Guid.Empty : TempLocation.ID;

            // The stock location is updated before validation, so it changes even when the method
            // then stops on an alert.
            await DataManager.Instance.UpdateStockLocation(configuration.DefaultLocation);

            if (TempCompany != null)
            {
                configuration.CurrentCompany = TempCompany._Mnemonic;
                configuration.CompanyID = TempCompany.ID;
            }

            // Without a default location the page stays open. The message depends on whether any
            // locations exist at all, then on whether safety or sentry is switched off.
            if (string.IsNullOrWhiteSpace(configuration.DefaultLocation))
            {
                if (configuration.AllLocationsList == null || !configuration.AllLocationsList.Any())
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPCompanyAPIFail, AppResources.OkButtonTitle);
                    return;
                }
                if (!Settings.SafetyLocationEnabled || !Settings.SentryLocationEnabled)
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPDeviceLocationOnly, AppResources.OkButtonTitle);
                    return;
                }

                await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPCompanyAPIFail, AppResources.OkButtonTitle);
                return;
            }

            // Temporary locations are written to the database only when there are some.
            if (TempLocations?.Count > 0)
            {
                await BackgroundSyncService.Instance.SaveLocationsInDb(TempLocations);
            }

            // SetLocations must finish first, because it adds the default and the checked
            // locations to SyncedLocationList; OtherLocationList is then that list minus the
            // default.
            await SetLocations();
            configuration.OtherLocationList = configuration.SyncedLocationList?.Where(x => x._Mnemonic != configuration.DefaultLocation).ToList();
            copyInConfigration();

            DateTime lastSyncDate = await DataManager.Instance._SettingService.GetLastSyncDate(Constants.SyncType.All);

            // A sync is needed on first setup, a company change, a default-location change, a
            // newly checked location (set by SetLocations), or when the last sync date equals a
            // fixed sentinel derived from DateTime.MinValue. Example: same company and location
            // but a newly checked extra location sets newlocationAdded, which forces the sync
            // path.
            if (InitUserSetting || !_oldCompanyMnemonic.Equals(configuration.CurrentCompany) || !_oldLocationMnemonic.Equals(configuration.DefaultLocation) || newlocationAdded || lastSyncDate == DateTime.MinValue.AddYears(1899))
            {
                if (DataManager.Instance.IsConnectedToIntrenet())
                {
                    // On a company change, company and location data are wiped before the sync
                    // view fills them again.
                    if (!_oldCompanyMnemonic.Equals(configuration.CurrentCompany))
                    {
                            await DataManager.Instance.DeleteCompanyLevelData();
                            await DataManager.Instance.DeleteLocationLevelData();
                    }

                    // Outside initial setup, the delta sync type is set to Close on both
                    // configuration references the sync view may read.
                    if (!InitUserSetting)
                    {
                        configuration.deltaSyncType = Constants.DeltaSyncType.Close;
                        ConfigurationManager.Instance.Configuration.deltaSyncType = configuration.deltaSyncType;
                    }

                    // SyncApiView takes over navigation from here, so the method returns without
                    // going home.
                    await Navigation.PushAsync(new SyncApiView(true, InitUserSetting));
                    return;
                }
                else
                {
                    // Offline, the committed settings stay in configuration but no sync starts,
                    // and the user is sent home instead.
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.SyncOfflineRestriction, AppResources.OkButtonTitle);
                    this.IsEnabled = false;
                    // Pops back to an existing HomePage instead of stacking a second one;
                    // otherwise pushes a new one without animation. The page is disabled meanwhile
                    // so further taps can't start another navigation.
                    if (utility.DoesPageExistsInNavigationStack(Navigation, typeof(HomePage)))
                    {
                        await utility.PopToPage(Navigation, typeof(HomePage));
                    }
                    else
                    {
                        await Navigation.PushAsync(new HomePage(false), false);
                    }
                    this.IsEnabled = true;
                    return;
                }
            }
            else
            {
                App.LoggingService.Debug(Navigation.NavigationStack.Count.ToString(), 566, "HandleBackPress");
                // No sync is needed here. The offline alert is only informational, and navigation
                // home goes ahead either way.
                configuration.IsSameUser = true;
                if (!DataManager.Instance.IsConnectedToIntrenet())
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.SyncOfflineRestriction, AppResources.OkButtonTitle);
                }
                this.IsEnabled = false;
                if (utility.DoesPageExistsInNavigationStack(Navigation, typeof(HomePage)))
                {
                    await utility.PopToPage(Navigation, typeof(HomePage));
                }
                else
                {
                    await Navigation.PushAsync(new HomePage(false), false);
                }
                this.IsEnabled = true;
                return;
            }
        }
        /// <summary>
        /// Merges the selector's checkbox states into SyncedLocationList. Checked locations not yet
        /// present are added and set newlocationAdded. Unchecked ones that were present lose their
        /// location-level data and are removed. The default is then made present, and InvLocIDs is
        /// rebuilt as the comma-joined IDs. Example: synced A, B with default A; B unchecked and C
        /// checked deletes B's data, leaves A, C, and sets InvLocIDs to "idA,idC".
        /// </summary>
        private async Task SetLocations()
        {
            var currentLocation = configuration.LocationList?.FirstOrDefault(x => x._Mnemonic == configuration.DefaultLocation);
            if (configuration.SyncedLocationList == null)
            {
                configuration.SyncedLocationList = new List<Loc>();
            }
            if (_udfViewList[0]?.SelectedLocations != null)
            {
                if (_udfViewList[0]?.SelectedLocations.Count > 0)
                {
                    foreach (var item in (_udfViewList[0]?.SelectedLocations))
                    {
                        if (item.isSelected == true)
                        {
                            // The mnemonic comes from the selector model and is resolved back to a
                            // Loc in LocationList; unknown mnemonics are ignored.
                            var location = configuration.LocationList.FirstOrDefault(x => x._Mnemonic == item.LocationMnemonic);
                            if (location != null && configuration.SyncedLocationList.FirstOrDefault(x => x._Mnemonic == location._Mnemonic) == null)
                            {
                                newlocationAdded = true;
                                configuration.SyncedLocationList.Add(location);
                            }
                        }
                        else
                        {
                            var otherLocation = configuration.SyncedLocationList.FirstOrDefault(x => x._Mnemonic == item.LocationMnemonic);
                            if (otherLocation != null)
                            {
                                await DataManager.Instance.DeleteLocationLevelData(otherLocation);
                                configuration.SyncedLocationList?.RemoveAll(x => x._Mnemonic == item.LocationMnemonic);
                            }
                        }
                    }

                    // When selections exist, a missing default is inserted at the front so it
                    // leads the list.
                    if (configuration.SyncedLocationList.FirstOrDefault(x => x._Mnemonic == currentLocation._Mnemonic) == null)
                    {
                        configuration.SyncedLocationList?.Insert(0, currentLocation);
                    }
                    configuration.InvLocIDs = string.Join(",", configuration.SyncedLocationList.Select(x => x.ID));
                }
                else
                {
                    // In the remaining branches a missing default is appended at the end.
                    if (configuration.SyncedLocationList.FirstOrDefault(x => x._Mnemonic == currentLocation._Mnemonic) == null)
                    {
                        configuration.SyncedLocationList?.Add(currentLocation);
                    }
                    configuration.InvLocIDs = string.Join(",", configuration.SyncedLocationList.Select(x => x.ID));
                }
            }
            else
            {
                if (configuration.SyncedLocationList.FirstOrDefault(x => x._Mnemonic == currentLocation._Mnemonic) == null)
                {
                    configuration.SyncedLocationList?.Add(currentLocation);
                }
                configuration.InvLocIDs = string.Join(",", configuration.SyncedLocationList.Select(x => x.ID));
            }
        }

        /// <summary>
        /// Binds a freshly filtered location list and makes its first item the default. The method
        /// is async void, so callers carry on at its first await, before any alert here is
        /// dismissed.
        /// </summary>
        private async void BindAfterUpdate(List<Loc> locationList)
        {
            configuration.LocationList = locationList;
            locationPicker.ItemsSource = configuration.LocationList;
            // Cleared first so the default stays empty when no location is available.
            configuration.DefaultLocation = string.Empty;

            if (configuration.LocationList != null)
            {
                TempLocation = configuration.LocationList.FirstOrDefault();
            }

            if (TempLocation != null && configuration.LocationList != null)
            {
                // TempLocation is the list's first item, so this lookup normally yields 0; a
                // negative result also falls back to 0.
                var index = configuration.LocationList.FindIndex(x => x._Mnemonic == TempLocation._Mnemonic);
                locationPicker.SelectedIndex = index >= 0 ? index : 0;
                configuration.DefaultLocation = TempLocation._Mnemonic;
            }
            else
            {
                // Fallback when no TempLocation was found: takes whatever item the picker
                // currently has selected.
                if (locationPicker.ItemsSource.Count > 0)
                {
                    var location = locationPicker.SelectedItem as Loc;
                    if (location != null)
                    {
                        configuration.DefaultLocation = location._Mnemonic;
                    }
                }
            }

            // The baseline moves only when the new default is already synced, so HandleBackPress
            // does not treat it as a location change that forces a sync.
            if (configuration.SyncedLocationList?.FirstOrDefault(x => x._Mnemonic == configuration.DefaultLocation) != null)
            {
                _oldLocationMnemonic = configuration.DefaultLocation;
            }
            locationPicker.UpdateDisplayLabel();
            // Rebuilds the selector so the new default is excluded from the extra-location
            // choices.
            OtherLocationPopup(configuration.DefaultLocation, true);

            // With no locations, TempLocation is cleared so HandleBackPress will commit an empty
            // default and refuse to leave. The alert wording depends on whether any locations
            // existed before filtering and on the safety and sentry switches.
            if (configuration.LocationList == null || configuration.LocationList.Count == 0)
            {
                TempLocation = null;
                if (configuration.AllLocationsList == null || !configuration.AllLocationsList.Any())
                {
                    OtherLocationPopup(configuration.DefaultLocation, false);
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPCompanyAPIFail, AppResources.OkButtonTitle);
                    return;
                }
                if (!Settings.SafetyLocationEnabled || !Settings.SentryLocationEnabled)
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPDeviceLocationOnly, AppResources.OkButtonTitle);
                    return;
                }
                OtherLocationPopup(configuration.DefaultLocation, false);
                await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPCompanyAPIFail, AppResources.OkButtonTitle);
                return;
            }
        }

        /// <summary>
        /// Each tab handler shows exactly one of the three scroll views, gives its own button the
        /// highlight color and resets the other two to the shared inactive color.
        /// </summary>
        private void OnGeneralButtonClicked(object sender, EventArgs args)
        {
            generalScrollView.IsVisible = true;
            notificationScrollView.IsVisible = false;
            helpScrollView.IsVisible = false;
            generalButton.BackgroundColor = Color.FromHex("#2F82B2");
            notificationButton.BackgroundColor = Color.FromHex("#323A45");
            helpButton.BackgroundColor = Color.FromHex("#323A45");
        }

        private void OnNotificationButtonClicked(object sender, EventArgs args)
        {
            generalScrollView.IsVisible = false;
            notificationScrollView.IsVisible = true;
            helpScrollView.IsVisible = false;
            generalButton.BackgroundColor = Color.FromHex("#323A45");
            notificationButton.BackgroundColor = Color.FromHex("#2F82B2");
            helpButton.BackgroundColor = Color.FromHex("#323A45");
        }

        private void OnHelpButtonClicked(object sender, EventArgs args)
        {
            generalScrollView.IsVisible = false;
            notificationScrollView.IsVisible = false;
            helpScrollView.IsVisible = true;
            generalButton.BackgroundColor = Color.FromHex("#323A45");
            notificationButton.BackgroundColor = Color.FromHex("#323A45");
            helpButton.BackgroundColor = Color.FromHex("#2F82B2");
        }

        /// <summary>
        /// A refresh is refused while offline transactions are pending; otherwise the user must
        /// confirm before a SyncApiView opens with both flags false.
        /// </summary>
        private async void OnRefreshButtonClicked(object sender, EventArgs args)
        {
            List<Db_Entity.OfflineTransaction> trans = await DataManager.Instance.GetOfflineTransactions();
            if (trans?.Count > 0)
            {
                App.LoggingService.Debug($"Setting Page LocationPicker_Tapped() offline trans count: {trans.Count}", 745, "OnRefreshButtonClicked");
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleNotice, AppResources.CannotChangeRefreshData, AppResources.OkButtonTitle);
                return;
            }
            if (await CustomAlertManager.Instance.DisplayAlert(AppResources.WarningTitle, AppResources.RefreshWarning, AppResources.BlockedYes, AppResources.BlockedNo))
            {
                await Navigation.PushAsync(new SyncApiView(false, false));
            }
        }

        /// <summary>
        /// A null selection keeps the previous TempLocation, and with none at all nothing happens.
        /// Nothing is committed to configuration until HandleBackPress.
        /// </summary>
        private async void LocationPickerSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            var locationPicker = (Loc)e.SelectedItem;
            if (locationPicker != null)
            {
                TempLocation = locationPicker;
            }
            if (TempLocation == null)
            {
                return;
            }
            // Same baseline rule as in BindAfterUpdate: choosing an already-synced location is not
            // counted as a location change.
            if (configuration.SyncedLocationList?.FirstOrDefault(x => x._Mnemonic == TempLocation._Mnemonic) != null)
            {
                _oldLocationMnemonic = TempLocation._Mnemonic;
            }
            // The selector is rebuilt so the newly chosen location leaves the extra-location
            // choices.
            OtherLocationPopup(TempLocation._Mnemonic, true);
        }

        private async void CompanyPickerSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Company changes are accepted only while connected, since new locations must be
            // fetched; offline, the picker reverts to TempCompany.
            if (DataManager.Instance.IsConnectedToIntrenet())
            {
                var tempCompany = (Company)e.SelectedItem;
                TempCompany = tempCompany;
                await SetCompanyAndLocations(TempCompany, false);
            }
            else
            {
                companyPicker.SelectedItem = TempCompany;
            }
        }

        /// <summary>
        /// Does nothing for a null company or for the company already current. Otherwise it resets
        /// the synced list, writes the company to both configuration holders, clears the default
        /// location and rebinds through BindPandCDetails behind a loader. _oldCompanyMnemonic is
        /// left alone, so HandleBackPress still sees the change and wipes the old data.
        /// </summary>
        private async Task SetCompanyAndLocations(Company tempCompany, bool saveLocInDb)
        {
            if (tempCompany != null && configuration.CurrentCompany != tempCompany._Mnemonic)
            {
                MPLoader.ShowLoader(AppResources.GettingLocationText);
                configuration.SyncedLocationList = new List<Loc>();
                App.LoggingService.Debug($"CompanyPickerSelectedIndexChanged1 _oldCompanyMnemonic: {_oldCompanyMnemonic} current: {configuration.CurrentCompany}", 806, "SetCompanyAndLocations");
                configuration.CurrentCompany = tempCompany._Mnemonic;
                configuration.CompanyID = tempCompany.ID;
                App.LoggingService.Debug($"CompanyPickerSelectedIndexChanged2 _oldCompanyMnemonic: {_oldCompanyMnemonic} current: {configuration.CurrentCompany}", 809, "SetCompanyAndLocations");

                TampConfigration.Instance.configration.CurrentCompany = tempCompany._Mnemonic;
                TampConfigration.Instance.configration.CompanyID = tempCompany.ID;

                configuration.DefaultLocation = string.Empty;

                await BindPandCDetails(false, saveLocInDb);
                MPLoader.HideLoader();
            }
        }

        /// <summary>
        /// Fetches UDF definitions for the given transaction object. udfsobj stays null when the
        /// response is invalid or reports an error, and AddUDFIntoConfiguration is called in every
        /// case, with null on failure.
        /// </summary>
        private async Task GetAllUdfs(string transactionObject, string errorMessage)
        {
            UDFs udfsobj = null;
            ResponseDetails response = await DataManager.Instance.GetUdfDetails(configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, transactionObject);

            if (await MPValidation.IsValidResponse(response, errorMessage, false))
            {
                if (MPValidation.IsResponseMessageOK(response))
                {
                    udfsobj = response.ResponseMessage.Body.UDFs;
                }
                else if (response != null && response.ResponseMessage.Error != null)
                {
                    App.LoggingService.Debug($"Error getting issue udfs: {response.ResponseMessage.Error._ErrorMsg}", 923, "GetAllUdfs");
                }
            }

            DataManager.Instance.AddUDFIntoConfiguration(configuration, udfsobj);
        }

        /// <summary>
        /// Changing the switch is refused while offline transactions are pending: the switch is set
        /// back to the opposite of the new value and a notice is shown. Otherwise the setting is
        /// saved and a loader is shown with a one-second pause. Turning safety off deletes the
        /// location-level data of the first synced safety-express location. The location list is
        /// then rebuilt from AllLocationsList through the sorted and filtered helper.
        /// </summary>
        private async void SafetySwitchToggled(object sender, ToggledEventArgs e)
        {
            List<Db_Entity.OfflineTransaction> trans = await DataManager.Instance.GetOfflineTransactions();
            if (trans?.Count > 0)
            {
                App.LoggingService.Debug($"Setting Page LocationPicker_Tapped() offline trans count: {trans.Count}", 937, "SafetySwitchToggled");
                ((CustomSwitchView)sender).IsToggled = !e.Value;
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleNotice, AppResources.CannotChangeSafetySentry, AppResources.OkButtonTitle);
                return;
            }
            Settings.SafetyLocationEnabled = e.Value;
            MPLoader.ShowLoader(AppResources.GettingLocationText);
            await Task.Delay(1000);
            if (!Settings.SafetyLocationEnabled)
            {
                if (configuration.SyncedLocationList?.Count > 0)
                {
                    var loc = configuration.SyncedLocationList.FirstOrDefault(x => x._Type == Constants.LOCATION_SAFETY_EXPRESS);
                    if (loc != null)
                    {
                        await DataManager.Instance.DeleteLocationLevelData(loc);
                    }
                }
            }
            if (configuration.AllLocationsList != null && configuration.AllLocationsList.Count > 0)
            {
                var softFilteredList = utility.GetSortedFilteredLocationList(configuration.AllLocationsList);
                if (softFilteredList != null)
                {
                    // BindAfterUpdate is not awaited, so the loader below can hide before its
                    // alerts appear.
                    BindAfterUpdate(softFilteredList);
                }
            }
            MPLoader.HideLoader();
        }

        /// <summary>
        /// Same flow as SafetySwitchToggled, applied to the sentry setting and the first synced
        /// location of the sentry type.
        /// </summary>
        private async void SentrySwitchToggled(object sender, ToggledEventArgs e)
        {
            List<Db_Entity.OfflineTransaction> trans = await DataManager.Instance.GetOfflineTransactions();
            if (trans?.Count > 0)
            {
                App.LoggingService.Debug($"Setting Page LocationPicker_Tapped() offline trans count: {trans.Count}", 997, "SentrySwitchToggled");
                ((CustomSwitchView)sender).IsToggled = !e.Value;
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleNotice, AppResources.CannotChangeSafetySentry, AppResources.OkButtonTitle);
                return;
            }
            Settings.SentryLocationEnabled = e.Value;
            MPLoader.ShowLoader(AppResources.GettingLocationText);
            await Task.Delay(1000);
            if (!Settings.SentryLocationEnabled)
            {
                if (configuration.SyncedLocationList?.Count > 0)
                {
                    var loc = configuration.SyncedLocationList.FirstOrDefault(x => x._Type == Constants.LOCATION_SENTRY);
                    if (loc != null)
                    {
                        await DataManager.Instance.DeleteLocationLevelData(loc);
                    }
                }
            }
            if (configuration.AllLocationsList != null && configuration.AllLocationsList.Count > 0)
            {
                var softFilteredList = utility.GetSortedFilteredLocationList(configuration.AllLocationsList);
                if (softFilteredList != null)
                {
                    BindAfterUpdate(softFilteredList);
                }
            }
            MPLoader.HideLoader();
        }
    }
}
