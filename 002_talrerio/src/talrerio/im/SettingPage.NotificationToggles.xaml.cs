/*
 * Settings-page logic that keeps the user from switching company or location while offline
 * transactions are pending, and that syncs the notification switches with the server and with the
 * page's `configuration`. A switch change goes from one of the small toggle handlers into
 * HandleNotificationToggle. That method posts the change and, only on success, stores the value in
 * `configuration.Notifications` and, for the same user, in the local user table.
 * UpdateNotificationToggle does the reverse and copies stored values onto the switches.
 * copyInConfigration pushes the page's `configuration` into the shared ConfigurationManager, and
 * GetPrivileges logs in again with the saved credentials.
 */
using System;
using System.Threading.Tasks;
using QuasaLio;
using QuasaLio.Logger;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using Xamarin.Forms;
using talrerio.im.Helpers;
using System.Collections.Generic;
using talrerio.im.Utility;
using System.Linq;

namespace talrerio.im
{
    /// <summary>
    /// This page is all about APP settings.
    /// </summary>
    public partial class SettingPage : BasePage
    {
        /// <summary>
        /// Builds login details from the saved username and password, using the username for both
        /// the name and the identifier, and returns the server's login response.
        /// </summary>
        async Task<ResponseDetails> GetPrivileges()
        {
            var login = new LoginDetails
            {
                UserName = Settings.Username,
                Password = Settings.Password,
                UserNameIdentifier = Settings.Username 
            };
            // GetAppMode returns the details to send, so its result replaces `login` instead of
            // being discarded.
            login = utility.GetAppMode(login);

            return await DataManager.Instance.UserLoginAsync(login);
        }

        /// <summary>
        /// Handle the hardware back button press event.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            HandleBackPress();
            // Returning true marks the press as handled, so the platform's default back navigation
            // does not run and HandleBackPress alone decides what happens.
            return true;
        }

        /// <summary>
        /// Copies the company, location, UDF, sync and same-user fields from the page's
        /// `configuration` into the shared configuration, so the rest of the app sees what was
        /// chosen here.
        /// </summary>
        void copyInConfigration()
        {
            ConfigurationManager.Instance.Configuration.Companies = configuration.Companies;
            ConfigurationManager.Instance.Configuration.RefrenceDetails = configuration.RefrenceDetails;
            ConfigurationManager.Instance.Configuration.LocationList = configuration.LocationList;
            ConfigurationManager.Instance.Configuration.CurrentCompany = configuration.CurrentCompany;
            ConfigurationManager.Instance.Configuration.CompanyID = configuration.CompanyID;
            ConfigurationManager.Instance.Configuration.UserID = configuration.UserID;
            ConfigurationManager.Instance.Configuration.DefaultLocationID = configuration.DefaultLocationID;
            ConfigurationManager.Instance.Configuration.OtherDefaultLocation = configuration.OtherDefaultLocation;
            ConfigurationManager.Instance.Configuration.InvLocIDs = configuration.InvLocIDs;
            ConfigurationManager.Instance.Configuration.IssueUdfDetails = configuration.IssueUdfDetails;
            ConfigurationManager.Instance.Configuration.ReturnUdfDetails = configuration.ReturnUdfDetails;
            ConfigurationManager.Instance.Configuration.CreateTransferUdfDetails = configuration.CreateTransferUdfDetails;
            ConfigurationManager.Instance.Configuration.DefaultLocation = configuration.DefaultLocation;
            ConfigurationManager.Instance.Configuration.IsSameUser = configuration.IsSameUser;
            ConfigurationManager.Instance.Configuration.OtherLocationList = configuration.OtherLocationList;
            ConfigurationManager.Instance.Configuration.SyncedLocationList = configuration.SyncedLocationList;
            ConfigurationManager.Instance.Configuration.deltaSyncType = configuration.deltaSyncType;
            // The page's own LocationList is refreshed too, so it stays in step with the list just
            // copied.
            LocationList = configuration.LocationList;
            ConfigurationManager.Instance.Configuration.DestockUdfDetails = configuration.DestockUdfDetails;
            ConfigurationManager.Instance.Configuration.SupplementalRestockUdfDetails = configuration.SupplementalRestockUdfDetails;
            ConfigurationManager.Instance.Configuration.CycleCountUdfDetails = configuration.CycleCountUdfDetails;
            Settings.cloanUserCredentialInSetting();
        }

        void setTappedListenerOnPickers()
        {
        }


        // method to check theeth offline transactions - Location cannot be changed if there is a pending offline transaction
        async void LocationPicker_Tapped(object sender, EventArgs e)
        {
            App.LoggingService.Debug("Setting Page LocationPicker_Tapped()");

            // A null result is treated like an empty list, so the picker opens.
            List<Db_Entity.OfflineTransaction> pendingTransactions = await DataManager.Instance.GetOfflineTransactions();

            // if there is a pending transaction
            if (pendingTransactions != null && pendingTransactions.Count > 0)
            {
                App.LoggingService.Debug("Setting Page LocationPicker_Tapped() offline trans count: " + pendingTransactions.Count);
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleNotice, AppResources.CannotChangeDefaultLocation, AppResources.OkButtonTitle);
            }
            else
            {
                // The picker opens only when no offline transaction is waiting, so pending work
                // stays tied to the current location.
                locationPicker.OpenPicker(false);
            }

        }

        // method to check theeth offline transactions - Company cannot be changed if there is a pending offline transaction
        async void CompanyPicker_Tapped(object sender, EventArgs e)
        {
            App.LoggingService.Debug("Setting Page LocationPicker_Tapped()");

            List<Db_Entity.OfflineTransaction> pendingTransactions = await DataManager.Instance.GetOfflineTransactions();

            // if there is a pending transaction
            if (pendingTransactions != null && pendingTransactions.Count > 0)
            {
                App.LoggingService.Debug("Setting Page LocationPicker_Tapped() offline trans count: " + pendingTransactions.Count);
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleNotice, AppResources.CannotChangeCompany, AppResources.OkButtonTitle);
            }
            else
            {
                // As with the location picker, the company can only change once the offline queue
                // is empty.
                companyPicker.OpenPicker(false);
            }
        }

        /// <summary>
        /// Each toggle handler ties one switch to one notification description, so adding a switch
        /// means adding a handler and a matching lookup in UpdateNotificationToggle.
        /// </summary>
        async void RRestockNotificationToggle(object sender, ToggledEventArgs e)
        {
            await HandleNotificationToggle(sender as CustomSwitchView, e.Value, talrerio.im.Utility.NotificationDesc.RESTOCK_RECEIVE_NOTIFICATION);
        }

        async void RTransferNotificationToggle(object sender, ToggledEventArgs e)
        {
            await HandleNotificationToggle(sender as CustomSwitchView, e.Value, talrerio.im.Utility.NotificationDesc.TRANS_RECEIVE_NOTIFICATION);
        }

        async void IssueNotificationToggle(object sender, ToggledEventArgs e)
        {
            await HandleNotificationToggle(sender as CustomSwitchView, e.Value, talrerio.im.Utility.NotificationDesc.ISSUE_NOTIFICATION);
        }

        async void ReturnNotificationToggle(object sender, ToggledEventArgs e)
        {
            await HandleNotificationToggle(sender as CustomSwitchView, e.Value, talrerio.im.Utility.NotificationDesc.RETURN_NOTIFICATION);
        }

        async void CycleCountNotificationToggle(object sender, ToggledEventArgs e)
        {
            await HandleNotificationToggle(sender as CustomSwitchView, e.Value, talrerio.im.Utility.NotificationDesc.CYCLE_COUNT_NOTIFICATION);
        }

        async void DestockNotificationToggle(object sender, ToggledEventArgs e)
        {
            await HandleNotificationToggle(sender as CustomSwitchView, e.Value, talrerio.im.Utility.NotificationDesc.DESTOCK_NOTIFICATION);
        }

        async void SRestockNotificationToggle(object sender, ToggledEventArgs e)
        {
            await HandleNotificationToggle(sender as CustomSwitchView, e.Value, talrerio.im.Utility.NotificationDesc.RESTOCK_NOTIFICATION);
        }

        async void FReplenishmentNotificationToggle(object sender, ToggledEventArgs e)
        {
            await HandleNotificationToggle(sender as CustomSwitchView, e.Value, talrerio.im.Utility.NotificationDesc.FREE_ISSUE_NOTIFICATION);
        }

        private async Task HandleNotificationToggle(CustomSwitchView switchBtn, bool newValue, string dbNotification)
        {
            // Only one change runs at a time, and taps made while a request is in flight are
            // ignored. The switch still shows the tapped value, because nothing here resets it.
            if (_isNotificationChanging)
            {
                App.LoggingService.Debug("Notification change in progress");
                return;
            }
         
            _isNotificationChanging = true;
            AppLoaderViewModel.Instance.LoaderVisibility = true;
            AppLoaderViewModel.Instance.LoadingLabelText = AppResources.Updating;

            // The description must already be a key in configuration.Notifications, or the indexer
            // throws. When the new value equals the stored one, no request is sent and the loader
            // is only shown and hidden.
            if (configuration.Notifications[dbNotification] != newValue)
            {
                // Reverse lookup: finds the notification code whose value is this description,
                // because the server is sent the code rather than the description.
                string key = Constants.NotificationCodeDict.FirstOrDefault(x => x.Value.Equals(dbNotification)).Key;
                var response = await DataManager.Instance.PostNotificationChange(key, newValue);

                if (!await MPValidation.IsValidResponse(response, string.Empty, true))
                {
                    // A failed request puts the switch back to its old value. If that raises the
                    // toggle event again, the flag, still set, makes the nested call return at
                    // once, which is why it is cleared only afterwards.
                    switchBtn.IsToggled = !newValue;
                    _isNotificationChanging = false;
                    AppLoaderViewModel.Instance.LoaderVisibility = false;
                    return;
                }

                // The in-memory value is updated only after the server accepted it, so
                // configuration reflects what the server holds.
                configuration.Notifications[dbNotification] = newValue;

                // If same user update USER table too
                if (configuration.IsSameUser)
                {
                    // The local user table is written only for the same user, so another user's
                    // stored values are not changed by this session's configuration.
                    await DataManager.Instance.UpdateNotificationValue(dbNotification, newValue);
                }
            }

            _isNotificationChanging = false;
            AppLoaderViewModel.Instance.LoaderVisibility = false;
        }

        private void UpdateNotificationToggle()
        {
            // Nothing is changed when the dictionary is null, and a description missing from it
            // leaves its switch as it was.
            Dictionary<string, Boolean> notifications = configuration.Notifications;

            if (notifications == null)
                return;

            Boolean isEnabled;
            if (notifications.TryGetValue(talrerio.im.Utility.NotificationDesc.RESTOCK_RECEIVE_NOTIFICATION, out isEnabled))
            {
                // Setting a switch to the stored value means any toggle handler it raises finds no
                // difference in HandleNotificationToggle and sends no request.
                RRRequisition.IsToggled = isEnabled;
            }

            if (notifications.TryGetValue(talrerio.im.Utility.NotificationDesc.TRANS_RECEIVE_NOTIFICATION, out isEnabled))
            {
                RTRequisition.IsToggled = isEnabled;
            }

            if (notifications.TryGetValue(talrerio.im.Utility.NotificationDesc.ISSUE_NOTIFICATION, out isEnabled))
            {
                Issue.IsToggled = isEnabled;
            }

            if (notifications.TryGetValue(talrerio.im.Utility.NotificationDesc.RETURN_NOTIFICATION, out isEnabled))
            {
                Return.IsToggled = isEnabled;
            }

            if (notifications.TryGetValue(talrerio.im.Utility.NotificationDesc.CYCLE_COUNT_NOTIFICATION, out isEnabled))
            {
                CCount.IsToggled = isEnabled;
            }

            if (notifications.TryGetValue(talrerio.im.Utility.NotificationDesc.DESTOCK_NOTIFICATION, out isEnabled))
            {
                Destock.IsToggled = isEnabled;
            }

            if (notifications.TryGetValue(talrerio.im.Utility.NotificationDesc.RESTOCK_NOTIFICATION, out isEnabled))
            {
                SupRestock.IsToggled = isEnabled;
            }

            if (notifications.TryGetValue(talrerio.im.Utility.NotificationDesc.FREE_ISSUE_NOTIFICATION, out isEnabled))
            {
                FIReplenishment.IsToggled = isEnabled;
            }
        }
    }
}
