// Helpers/Settings.cs

using System;
using talrerio.im.Utility;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace talrerio.im.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Every read and write goes through the Plugin.Settings store, so values persist between
        /// launches; CrossSettings.Current is fetched again on each access, not cached.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// Removes every key in the store, so each property falls back to its default: empty
        /// strings, false, BatchMode true, the sync default, or a fresh Guid for the ID settings.
        /// </summary>
        public static void ClearEverything()
        {
            AppSettings.Clear();
        }

        #region Setting Constants

        /// <summary>
        /// These key strings are what gets persisted; renaming one leaves values saved under the
        /// old key unreachable.
        /// </summary>
        private const string UsernameSettingKey = "Username_Setting_Key";
        /// <summary>
        /// Shared empty-string default for the string settings that do not give their own.
        /// </summary>
        private static readonly string SettingsDefault = string.Empty;

        private const string PasswordSettingKey = "Password_Setting_Key";

        private const string RememberMeKey = "Remember_Me_Key";

        /// <summary>
        /// The default sync period comes from Constants.PeriodicSyncDefaultTime and is read once,
        /// when the class is first initialised.
        /// </summary>
        private static readonly int PeriodicSyncTimeDefault = Constants.PeriodicSyncDefaultTime;
        /// <summary>
        /// Shared default of false for all the transaction-type toggles, from RestockRequisition
        /// through IssueReplenishment.
        /// </summary>
        private static readonly bool NotificationsSettingDefault = false;
        private static readonly bool QuickScanDefault = false;
        /// <summary>
        /// Batch mode is the only flag here whose default is true.
        /// </summary>
        private static readonly bool BatchModeScanDefault = true;
        private const string isQuickScanKey = "Is_Quick_Scan_Key";
        private const string CurrentCompanyKey = "current_company_key";
        private const string ParentCompanyKey = "parent_company_key";
        private const string EmailSettingKey = "Email_Setting_Key";
        private const string UsernameWithFailedKey = "Username_WithFailed_Key";
        private const string UsernameForSettingsKey = "Username_For_Setting_Key";
        private const string PeriodicSyncTimeKey = "Periodic_Sync_Time_Key";

        #endregion

        /// <summary>
        /// Each string setting returns its default while nothing is stored; the setter writes
        /// straight to the store with AddOrUpdateValue.
        /// </summary>
        public static string Username
        {
            get
            {
                // GetValueOrDefault hands back the default without storing it, so a read never
                // creates the key.
                return AppSettings.GetValueOrDefault(UsernameSettingKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UsernameSettingKey, value);
            }
        }


        /// <summary>
        /// Store the user name which tried to change the setting
        /// This will be used when password pop up is canceld. where username has been set in user name box
        /// </summary>
        public static string UsernameForSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault(UsernameForSettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UsernameForSettingsKey, value);
            }
        }


        public static string Email
        {
            get
            {
                return AppSettings.GetValueOrDefault(EmailSettingKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(EmailSettingKey, value);
            }
        }

        
        public static string Password
        {
            get
            {
                return AppSettings.GetValueOrDefault(PasswordSettingKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PasswordSettingKey, value);
            }
        }

        /// <summary>
        /// Store the user name to this field when network error occur.
        /// Much of the time, it happends during 2nd time more logs being sent.
        /// </summary>
        public static string UsernameWithFailedTran
        {
            get
            {
                return AppSettings.GetValueOrDefault(UsernameWithFailedKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UsernameWithFailedKey, value);
            }
        }

        public static bool isRememberMe
        {
            get
            {
                return AppSettings.GetValueOrDefault(RememberMeKey, false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(RememberMeKey, value);
            }
        }

        /// <summary>
        /// CurrentCompany and ParentCompany spell out a literal empty default instead of
        /// SettingsDefault; both read as an empty string when unset.
        /// </summary>
        public static string CurrentCompany
        {
            get { return AppSettings.GetValueOrDefault(CurrentCompanyKey, ""); }
            set { AppSettings.AddOrUpdateValue(CurrentCompanyKey, value); }
        }

        public static string ParentCompany
        {
            get { return AppSettings.GetValueOrDefault(ParentCompanyKey, ""); }
            set { AppSettings.AddOrUpdateValue(ParentCompanyKey, value); }
        }

        /// <summary>
        /// Stored as an int; until written, or after ClearEverything, it returns the Constants
        /// default.
        /// </summary>
        public static int PeriodicSyncTime
        {
            get
            {
                return AppSettings.GetValueOrDefault(PeriodicSyncTimeKey, PeriodicSyncTimeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PeriodicSyncTimeKey, value);
            }
        }

        /// <summary>
        /// With no stored value, each read returns a newly generated Guid, so two reads before the
        /// first write give different IDs; CurrentLocationID and UserID behave the same.
        /// </summary>
        public static Guid CurrentCompanyID
        {
            get { return AppSettings.GetValueOrDefault("CurrentCompanyID", Guid.NewGuid()); }
            set { AppSettings.AddOrUpdateValue("CurrentCompanyID", value); }
        }

        /// <summary>
        /// The transaction-type flags below use their own names as literal keys, and each reads
        /// false until set.
        /// </summary>
        public static bool RestockRequisition
        {
            get { return AppSettings.GetValueOrDefault("RestockRequisition", NotificationsSettingDefault); }
            set { AppSettings.AddOrUpdateValue("RestockRequisition", value); }
        }
        public static bool TransferRequisition
        {
            get { return AppSettings.GetValueOrDefault("TransferRequisition", NotificationsSettingDefault); }
            set { AppSettings.AddOrUpdateValue("TransferRequisition", value); }
        }
        public static bool Issue
        {
            get { return AppSettings.GetValueOrDefault("Issue", NotificationsSettingDefault); }
            set { AppSettings.AddOrUpdateValue("Issue", value); }
        }
        public static bool Return
        {
            get { return AppSettings.GetValueOrDefault("Return", NotificationsSettingDefault); }
            set { AppSettings.AddOrUpdateValue("Return", value); }
        }
        public static bool CycleCount
        {
            get { return AppSettings.GetValueOrDefault("CycleCount", NotificationsSettingDefault); }
            set { AppSettings.AddOrUpdateValue("CycleCount", value); }
        }
        public static bool Destock
        {
            get { return AppSettings.GetValueOrDefault("Destock", NotificationsSettingDefault); }
            set { AppSettings.AddOrUpdateValue("Destock", value); }
        }
        public static bool SupplementalRestock
        {
            get { return AppSettings.GetValueOrDefault("SupplementalRestock", NotificationsSettingDefault); }
            set { AppSettings.AddOrUpdateValue("SupplementalRestock", value); }
        }

        public static bool IssueReplenishment
        {
            get { return AppSettings.GetValueOrDefault("IssueReplenishment", NotificationsSettingDefault); }
            set { AppSettings.AddOrUpdateValue("IssueReplenishment", value); }
        }

        public static bool QuickScan
        {
            get { return AppSettings.GetValueOrDefault("QuickScan", QuickScanDefault); }
            set { AppSettings.AddOrUpdateValue("QuickScan", value); }
        }

        public static bool BatchMode
        {
            get { return AppSettings.GetValueOrDefault("BatchMode", BatchModeScanDefault); }
            set { AppSettings.AddOrUpdateValue("BatchMode", value); }
        }

        /// <summary>
        /// AppVersion returns whatever was last written here; nothing in this class fills it in.
        /// </summary>
        public static string AppVersion
        {
            get { return AppSettings.GetValueOrDefault("AppVersion", ""); }
            set { AppSettings.AddOrUpdateValue("AppVersion", value); }
        }

        /// <summary>
        /// The three device-feature flags below default to false and are stored independently of
        /// each other.
        /// </summary>
        public static bool SafetyLocationEnabled
        {
            get { return AppSettings.GetValueOrDefault("SafetyLocationEnabled", false); }
            set { AppSettings.AddOrUpdateValue("SafetyLocationEnabled", value); }
        }

        public static bool SentryLocationEnabled
        {
            get { return AppSettings.GetValueOrDefault("SentryLocationEnabled", false); }
            set { AppSettings.AddOrUpdateValue("SentryLocationEnabled", value); }
        }

        public static bool BluetoothScanfobEnabled
        {
            get { return AppSettings.GetValueOrDefault("BluetoothScanfobEnabled", false); }
            set { AppSettings.AddOrUpdateValue("BluetoothScanfobEnabled", value); }
        }
        /// <summary>
        /// CurrentLocation holds a string and CurrentLocationID a Guid;
        /// cloanUserCredentialInSetting writes both from the configuration's default location
        /// fields.
        /// </summary>
        public static string CurrentLocation
        {
            get { return AppSettings.GetValueOrDefault("CurrentLocation", SettingsDefault); }
            set { AppSettings.AddOrUpdateValue("CurrentLocation", value); }
        }
        public static Guid CurrentLocationID
        {
            get { return AppSettings.GetValueOrDefault("CurrentLocationID", Guid.NewGuid()); }
            set { AppSettings.AddOrUpdateValue("CurrentLocationID", value); }
        }
        public static Guid UserID
        {
            get { return AppSettings.GetValueOrDefault("UserID", Guid.NewGuid()); }
            set { AppSettings.AddOrUpdateValue("UserID", value); }
        }
        /// <summary>
        /// A single string; cloanUserCredentialInSetting fills it from the configuration's
        /// InvLocIDs or, failing that, from the default location ID.
        /// </summary>
        public static string InvLocIds
        {
            get { return AppSettings.GetValueOrDefault("InvLocIds", string.Empty); }
            set { AppSettings.AddOrUpdateValue("InvLocIds", value); }
        }
        /// <summary>
        /// Takes the configuration's OtherDefaultLocation when cloanUserCredentialInSetting runs.
        /// </summary>
        public static string OtherLocationStore
        {
            get { return AppSettings.GetValueOrDefault("OtherLocationStore", SettingsDefault); }
            set { AppSettings.AddOrUpdateValue("OtherLocationStore", value); }
        }
        /// <summary>
        /// Token and AppEndPoint read back an empty string until a value is stored.
        /// </summary>
        public static string Token
        {
            get { return AppSettings.GetValueOrDefault("Token", SettingsDefault); }
            set { AppSettings.AddOrUpdateValue("Token", value); }
        }
        public static string AppEndPoint
        {
            get { return AppSettings.GetValueOrDefault("AppEndPoint", SettingsDefault); }
            set { AppSettings.AddOrUpdateValue("AppEndPoint", value); }
        }
        /// <summary>
        /// To validate the user was login before.
        /// </summary>
        public static bool IsLoggedIn
        {
            get { return AppSettings.GetValueOrDefault("IsLoggedIn", false); }
            set { AppSettings.AddOrUpdateValue("IsLoggedIn", value); }
        }

        #region Configuration Management
        /// <summary>
        /// Copies the in-memory configuration from ConfigurationManager into persisted settings so
        /// it survives a restart; every field is written without checks, overwriting what was
        /// stored.
        /// </summary>
        public static void cloanUserCredentialInSetting()
        {
            var config = ConfigurationManager.Instance.Configuration;
            Settings.Username = config.UserName;
            Settings.Password = config.Password;
            // The remember-me choice is copied together with the credentials, so later reads
            // reflect the configuration at copy time.
            Settings.isRememberMe = config.isRememberMe;
            Settings.ParentCompany = config.ParentCompany;
            Settings.CurrentCompany = config.CurrentCompany;
            Settings.CurrentLocation = config.DefaultLocation;
            // When the configuration has no default location ID, a new random Guid is stored
            // instead, so this setting is always written.
            Settings.CurrentLocationID = config.DefaultLocationID != null ? (Guid)config.DefaultLocationID : Guid.NewGuid();
            // Falls back to the default location ID as text: a configuration with no InvLocIDs and
            // default location ID G stores G's string form.
            Settings.InvLocIds = config.InvLocIDs != null ? config.InvLocIDs : Convert.ToString(config.DefaultLocationID);
            Settings.CurrentCompanyID = config.CompanyID;
            Settings.OtherLocationStore = config.OtherDefaultLocation;
        }
        #endregion
    }
}
