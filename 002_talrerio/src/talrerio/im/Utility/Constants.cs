using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace talrerio.im.Utility
{
    /// <summary>
    /// Constants used in the application.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Constants Containing the Enterprise Code Syetems used in the app.
        /// </summary>
        public struct CodeTypeSystems
        {
            /// <summary>
            /// Comma-separated with no spaces. Splitting on ',' yields exact names, and a space
            /// added after a comma would become part of the next name.
            /// </summary>
            public const string All = "inventoryLocationtype,UOMOthersCode,InventoryType,AttachmentType,LocationType,RequisitionStateType,InventoryTransactionType,TransferRequisitionTransactionType,RestockRequisitionTransactionItemType,ReplenishmentMethodType,RequisitionType,PaymentType,FrameworkObjects,BusinessObjects,SupplierType,CurrencyCode,InventoryStatus,TransactionState,TransactionObjects,OperationType,UOMWeightCode,UOMLengthCode,UOMVolumeCode";
            /// <summary>
            /// All lower case, while the matching entry in All is inventoryLocationtype; matching
            /// one against the other needs a case-insensitive comparison.
            /// </summary>
            public const string InventoryLocation = "inventorylocationtype";
        }

        /// <summary>
        /// Constants Containing the Business Entities used in the app.
        /// </summary>
        public struct BusinessEntity
        {
            public const string SystemTables = "System Tables";
            public const string Catalog = "Catalog";
            public const string Inventory = "Inventory";
            /// <summary>
            /// The value is spelled Requisitions while this member and SyncType.Requistions are
            /// spelled Requistions, so the string does not parse back to that enum member.
            /// </summary>
            public const string Requistions = "Requisitions";
        }

        /// <summary>
        /// Delta sync types.
        /// </summary>
        public enum DeltaSyncType
        {
            /// <summary>
            /// Explicit values. Keep them fixed wherever they are stored or sent, since renumbering
            /// changes what a saved number means.
            /// </summary>
            Close = 1,
            Periodic = 2,
            Manual = 3
        }

        /// <summary>
        /// Syncronization Types
        /// </summary>
        public enum SyncType
        {
            /// <summary>
            /// Only the first value is explicit; the rest count up from it: Catalog 2, Inventory 3,
            /// Requistions 4, All 5, OnHand 6. Inserting or reordering a member shifts every value after it.
            /// </summary>
            SystemTables = 1,
            Catalog,
            Inventory,
            Requistions,
            All,
            OnHand
        }

        /// <summary>
        /// Codes of the error responses built when a web-service call fails: 1000 for a network
        /// failure, 1100 for the database (the ranges of QuasaLio.Logger.MPErrorCodes).
        /// </summary>
        public enum WSExceptions
        {
            MPException = 1000,
            DBException = 1100
        }

        /// <summary>
        /// Constants Containing the response code OK used in the app.
        /// </summary>
        public static readonly string RESPONSE_CODE_OK = "200";

        #region UDF Types

        /// <summary>
        /// Constants Containing all the UDF types used in the app.
        /// </summary>
        public static readonly string ALL_UDF_TYPES = "IssueNoReq,ReturnNoReq,Transfer,TransferRequisitionReceive,Destock,SupplementalRestock,CycleCount,RestockRequisitionReceive,TransferRequisitionHeader";

        /// <summary>
        /// Constants Containing the issue UDF type used in the app.
        /// </summary>
        public static readonly string UDF_TYPE_ISSUE = "IssueNoReq";

        /// <summary>
        /// Constants Containing the  UDF type return used for db.
        /// </summary>
        public static readonly string UDF_TYPE_RETURN = "ReturnNoReq";

        /// <summary>
        /// Constants Containing the transfer UDF type used in the app.
        /// </summary>
        public static readonly string UDF_TYPE_Transfer = "Transfer";

        /// <summary>
        /// Constants Containing the Transfer Recieve UDF type used in the app.
        /// </summary>
        public static readonly string UDF_TYPE_TransferRecieve = "TransferRequisitionReceive";

        /// <summary>
        /// Constants Containing the Restock Recieve UDF type used in the app.
        /// </summary>
        public static readonly string UDF_TYPE_RestockRecieve = "RestockRequisitionReceive";

        /// <summary>
        /// Constants Containing the destock UDF type used in the app.
        /// </summary>
        public static readonly string UDF_TYPE_DESTOCK = "Destock";

        /// <summary>
        /// Constants Containing the restock UDF type used in the app.
        /// </summary>
        public static readonly string UDF_TYPE_RESTOCK = "SupplementalRestock";

        /// <summary>
        /// Constants Containing the cycle count UDF type used in the app.
        /// </summary>
        public static readonly string UDF_TYPE_CYCLECOUNT = "CycleCount";

        /// <summary>
        /// Req Bound Type.
        /// </summary>
        public static readonly string REQ_BOUND_TYPE = "Outbound,Inbound";
        #endregion

        #region Requsitions

        /// <summary>
        /// All Transfer and Restock Req 
        /// </summary>
        public static readonly string ALL_REQ = "TransferReq,RestockReq";

        /// <summary>
        /// These are the two entries of ALL_REQ, listed here in reverse order; keep the spellings
        /// identical.
        /// </summary>
        public static readonly string RESTOCK_REQ = "RestockReq";
        public static readonly string TRANSFER_REQ = "TransferReq";
        /// <summary>
        /// Same text as the last entry of ALL_UDF_TYPES, so this value is also a UDF type name.
        /// </summary>
        public static readonly string CREATE_TRANSFER_REQ = "TransferRequisitionHeader";
        public static readonly string OUTBOUND_TRANSFER_REQ = "OutboundTransfer";
        public static readonly string SUPPLEMENTAL_RESTOCK = "SupplementalRestock";
        public static readonly string ITEM_SEARCH = "ItemSearch";

        /// <summary>
        /// Same text as RequistionState.InProgress and Released; changing only one set makes the
        /// two disagree.
        /// </summary>
        public static readonly string REQ_STATE_IN_PROGRESS = "InProgress";
        public static readonly string REQ_STATE_RELEASED = "Released";

        /// <summary>
        /// This will be the list size for Requisition added to each list.
        /// </summary>
        public static readonly int REQUEST_LIST_SIZE_MAX = 100;
        /// <summary>
        /// Same cap of 100 as REQUEST_LIST_SIZE_MAX; the two are separate values and can be changed
        /// independently.
        /// </summary>
        public static readonly int REQUEST_LIST_SIZE_MAX_INV = 100;

        #endregion
        /// <summary>
        /// Recently searched items.
        /// </summary>
        public static ObservableCollection<SearchedTextModel> recentSearchedItems = new ObservableCollection<SearchedTextModel>();
        /// <summary>
        /// A mutable static shared by the whole process; it starts false on every launch and keeps
        /// any value assigned to it until the process ends.
        /// </summary>
        public static bool IsPermission = false;

        /// <summary>
        /// Periodic Sync default Time will be 15 min.
        /// </summary>
        public static int PeriodicSyncDefaultTime = 15;
        /// <summary>
        /// Process-wide flags that start false on each launch; nothing here saves them across
        /// restarts.
        /// </summary>
        public static bool IsLocationsSynced = false;
        public static bool IsCompanySynced = false;

        #region Folders

        public const string ComponentItemsImagesFolder = "ComponentItemsImagesFolder";
        public const string KitsImagesFolder = "KitsImagesFolder";
        public const string ItemAttachmentImagesFolder = "ItemAttachmentImagesFolder";
        public const string KitAttachmentImagesFolder = "KitAttachmentImagesFolder";


        #endregion Folders

        #region AppPackageName
        /// <summary>
        /// These are const values, so they are copied into callers at compile time. Other
        /// assemblies see a change only after they are rebuilt.
        /// </summary>
        public const string ServicePackageName = "com.talrerio.database";
        public const string MPPackageName = "com.zalrizo.talrerio";
        public const string FSPackageName = "com.zalrizo.fieldservice";
        /// <summary>
        /// File name only, with no directory part.
        /// </summary>
        public const string DataBaseFileName = "TalreRioSQLite.db";
        public const string AppName = "IM";

        /// <summary>
        /// Includes "://", so a path can be appended directly.
        /// </summary>
        public const string FieldServiceSchema = "FieldServiceApp://";
        /// <summary>
        /// The update location from field servie.
        /// </summary>
        public const string UpdateLocationFromFS = "UpdateLocationFromFS";

        /// <summary>
        /// The reinit shared database.
        /// </summary>
        public const string ReInitSharedDatabase = "InitSharedDatabase";

        /// <summary>
        /// Reinit application shared database instance
        /// </summary>
        public const string ReInitSharedDatabaseInstance = "ReInitSharedDatabaseInstance";

        #endregion AppPackageName

        #region Permission Code

        /// <summary>
        /// Maps each server permission code to a PermissionDesc key. Keys must be unique: a
        /// duplicate makes this initializer throw during Constants' type initialization, and every
        /// later use of Constants then fails. Lookups use the default comparer, so codes must match
        /// exactly, including case. The codes ending in 'x' are distinct keys from their unsuffixed
        /// twins, so the same receive code can grant a receive key and, with the suffix, a view
        /// key.
        /// </summary>
        public static readonly Dictionary<string, string> PermissionCodeDict = new Dictionary<string, string>()
        {
            {"I_ViewInventory_EF04" , PermissionDesc.CAN_VIEW_INVENTORY},
            {"AU_VU_MU_AllowMobileAccess_728B" , PermissionDesc.CAN_ACCESS_MOBILE},
            {"I_VI_M_S_CycleCount_BD8F" , PermissionDesc.CAN_CYCLE_COUNT_STOREROOM},
            {"I_VI_M_S_Destock_B315" , PermissionDesc.CAN_DESTOCK},
            {"I_VI_M_POU_SS_Destock_21EF" , PermissionDesc.CAN_POU_SECURE_DESTOCK},
            {"I_VI_M_POU_S_Destock_43B4" , PermissionDesc.CAN_POU_SAFETY_DESTOCK},
            {"I_VI_M_S_IssueItemsatstoreroom_4288" , PermissionDesc.CAN_ISSUE},
            {"P_VRR_M_ReceiveItems_1422" , PermissionDesc.CAN_RECEIVE_RESTOCK_REQUISITION},
            {"R_VTR_M_ReceiveItemsatStoreroom_AAC4" , PermissionDesc.CAN_RECEIVE_TRANS_REQUISITION},
            {"I_VI_M_S_ReturnItemsatstoreroom_2D5B" , PermissionDesc.CAN_RETURN},
            {"I_VI_M_S_SupplementalRestock_849B" , PermissionDesc.CAN_RESTOCK},
            {"I_VI_M_POU_SS_SupplementalRestock_336" , PermissionDesc.CAN_POU_SECURE_SUPPLEMENTALRESTOCK},
            {"I_VI_M_POU_S_SupplementalRestock_14F5" , PermissionDesc.CAN_POU_SAFETY_SUPPLEMENTALRESTOCK},
            {"P_VRR_M_ReceiveItems_1422x" , PermissionDesc.CAN_VIEW_RESTOCK_REQUISITIONS},
            {"R_VTR_M_ReceiveItemsatStoreroom_AAC4x" , PermissionDesc.CAN_VIEW_TRANS_REQUISITIONS},
            {"I_VI_M_RestrictedToSelfServiceIssueReturn_A2F6" , PermissionDesc.CAN_ISSUE_TO},
            {"P_VRR_M_CreateRequisition_4324" , PermissionDesc.CAN_FREE_ISSUE},
            {"I_VI_M_S_CycleCount_BlindCycleCount_F896" , PermissionDesc.CAN_NON_BLIND_CYLCLE_COUNT_STOREROOM},
            {"C_VI_IAL_ResolveIteamAlias_2249" , PermissionDesc.CAN_RESOLVE_ALIAS},
            {"I_VI_M_POU_S_CycleCount_305F" , PermissionDesc.CAN_CYCLE_COUNT_SAFETY},
            { "R_VTR_M_TransferItemsatStoreroom_DE3F", PermissionDesc.CAN_VIEW__OUTBOUND_TRANS_REQUISITIONS},
            { "R_VTR_M_CreateRequisition_6741", PermissionDesc.CAN_CREATE_TRANS_REQUISITIONS}
        };

        #endregion

        #region  Notifications

        /// <summary>
        /// Gets the notification code dictionary.
        /// </summary>
        /// <value>The notification code dictionary.</value>
        public static readonly System.Collections.Generic.Dictionary<string, string> NotificationCodeDict = new System.Collections.Generic.Dictionary<string, string>()
        {
           {"Mobile Issue", NotificationDesc.ISSUE_NOTIFICATION },
           {"Mobile Return", NotificationDesc.RETURN_NOTIFICATION },
           {"Mobile Cycle Count", NotificationDesc.CYCLE_COUNT_NOTIFICATION },
           {"Mobile Restock Receive", NotificationDesc.RESTOCK_RECEIVE_NOTIFICATION },
           {"Mobile Transfer Receive", NotificationDesc.TRANS_RECEIVE_NOTIFICATION },
           {"Mobile Destock", NotificationDesc.DESTOCK_NOTIFICATION },
           {"Mobile Supplemental Restock", NotificationDesc.RESTOCK_NOTIFICATION },
           {"Mobile Free Issue Replenishment", NotificationDesc.FREE_ISSUE_NOTIFICATION }

        };

        #endregion

        /// <summary>
        /// The replaceable characters dict.
        /// </summary>
        public static readonly Dictionary<char, char> ReplaceableCharactersDict = new Dictionary<char, char>
        {
            {'“', '"'}, {'”', '"'}, {'—', '-'}, {'‘', '\''}, {'’', '\''},{'–','-'},{'‚','\''},{'„','"'},{'×','x'},{'º','°'}
        };

        /// <summary>
        /// Differs from ListPageSize only by case; both are 10, and changing one does not change
        /// the other.
        /// </summary>
        public const int listPageSize = 10;

        /// <summary>
        /// Constants Containing the custom service url used in the app.
        /// </summary>
        public const string CustomUrl = "http://devapi.example/ObtabexApi.svc/ProcessJson";

        /// <summary>
        /// The list page size.
        /// </summary>
		public const int ListPageSize = 10;

        /// <summary>
        /// The home page value.
        /// </summary>
		public const string HomePageValue = "talrerio.im.HomePage";

        /// <summary>
        /// Constants Containing the Dev Url Text used in the app.
        /// </summary>
        public const string Dev = "Dev";

        /// <summary>
        /// Constants Containing the Dev Idendifire Url used in the app.
        /// </summary>
        public const string DevIdentifire = "@@@";

        /// <summary>
        /// Constants Containing the Test Url Text used in the app.
        /// </summary>
        public const string Test = "Test";

        /// <summary>
        /// Constants Containing the Test Idendifire Url used in the app.
        /// </summary>
        public const string TestIdentifire = "@@";

        /// <summary>
        /// Constants Containing the QA Url Text used in the app.
        /// </summary>
        public const string QA = "QA";

        /// <summary>
        /// Constants Containing the QA Idendifire Url used in the app.
        /// </summary>
        public const string QAIdentifire = "###";

        /// <summary>
        /// Constants Containing the Custom Url Text used in the app.
        /// </summary>
        public const string Custom = "Custom";

        /// <summary>
        /// Constants Containing the Custom Idendifire Url used in the app.
        /// </summary>
        public const string CustomIdentifire = "#@#";

        /// <summary>
        /// Constants Containing the Http Url used in the app.
        /// </summary>
        public const string Http = "http://";

        /// <summary>
        /// Constants Containing the Append Url used in the app.
        /// </summary>
        public const string AppendUrl = "/ObtabexApi.svc/ProcessJson";

        /// <summary>
        /// Constants Containing the Production url text used in the app.
        /// </summary>
        public const string Production = "Production";

		/// <summary>
		/// The progress completion.
		/// </summary>
		public const int ProgressCompletion = 2000;

        /// <summary>
        /// The issue view delay
        /// </summary>
		public const int QuickIssueViewRemoveDelay = 2000;
        /// <summary>
        /// The quick issue quantity
        /// </summary>
		public const int QuickIssueQuantity = 1;
        /// <summary>
        /// The quick return quantity
        /// </summary>
		public const int QuickReturnQuantity = 1;

        /// <summary>
        /// The gray color.
        /// </summary>
		public static Color GrayColor = Color.FromHex("#828F99");
		/// <summary>
		/// Parsed once during type initialization. Like GrayColor, it is not readonly, so any code
		/// can reassign it for the rest of the process.
		/// </summary>
		public static Color GreenColor = Color.FromHex("#2CAD6B");

        public const string LoaderVisibility = "LoaderVisibility";
        public const string Run = "Run";

        #region Location Code

        /// <summary>
        /// Same text as LocationType.SafetyExpress, Sentry and FreeIssue; change both sets
        /// together, or comparisons between them stop matching.
        /// </summary>
        public static readonly string LOCATION_SAFETY_EXPRESS = "Safety Express";
        public static readonly string LOCATION_SENTRY = "Sentry";
        public static readonly string LOCATION_FREE_ISSUE = "Free Issue";

        #endregion Location Code

        #region Loader

        /// <summary>
        /// Format string: {0} takes the image width with its unit, e.g. "100%" or "240px". Any
        /// literal brace added to this markup must be doubled, or string.Format will treat it as a
        /// placeholder. The HTML comment inside is sent as part of the page.
        /// </summary>
        public const string LoaderHtmlString = @"<html style='padding:0px; margin:0px;'>
                                 <body style='padding:0px; margin:0px; position: relative; top: 0; left: 0;' >
                                  <img src=""StripeProgress.gif"" style='width: {0}; height: 100%; position: relative; top: 0; left: 0;'/>
                                  <!--<p style='position: absolute; top: -10px; left: 45px; color :#f9f9f9; font-size: 16px; text-shadow: 1px 1px #474747; font-family: Sans-Serif;'>Updating<p>-->
                                 </body>
                                </html>";

        #endregion

        #region Google Analytics Parameter
        /// <summary>
        /// The ga tracking identifier.
        /// </summary>
        public const string GATrackingId = "UA-00000000-0";
		/// <summary>
		/// The custom user name.
		/// </summary>
		public const string CustomUsername = "V007";

        #endregion

        #region Mesenger Key

        /// <summary>
        /// The settings screen.
        /// </summary>
        public const string SettingsScreen = "Settings";

        /// <summary>
        /// The init user settings.
        /// </summary>
        public const string InitUserSettings = "InitUserSettings";

        /// <summary>
        /// The page header title changed.
        /// </summary>
        public const string PageHeaderTitleChanged = "PageHeaderTitleChanged";

        /// <summary>
        /// The sync button enable.
        /// </summary>
        public const string SyncButtonEnable = "SyncButtonEnable";

        /// <summary>
        /// The set alarm sync service.
        /// </summary>
        public const string SetAlarmSyncService = "SetAlarmSyncService";

        /// <summary>
        /// The stop alarm sync service.
        /// </summary>
        public const string StopAlarmSyncService = "StopAlarmSyncService";

        #endregion
    }

    /// <summary>
    /// Permission Description
    /// </summary>
    public class PermissionDesc
    {
		/// <summary>
		/// These are static readonly, not const. PermissionCodeDict reads them through this class's
		/// own type initializer, which runs before their first use.
		/// </summary>
		public static readonly string CAN_VIEW_INVENTORY = "canViewInventory";
		public static readonly string CAN_ACCESS_MOBILE = "canMobileAccess";
		public static readonly string CAN_CYCLE_COUNT_STOREROOM = "canCycleCountStoreRoom";
		public static readonly string CAN_DESTOCK = "canDestock";
        public static readonly string CAN_ISSUE = "canIssue";
		public static readonly string CAN_RECEIVE_RESTOCK_REQUISITION = "canReceiveRestockRequisitions";
		public static readonly string CAN_RECEIVE_TRANS_REQUISITION = "canReceiveTransferRequisitions";
        public static readonly string CAN_RETURN = "canReturn";
		public static readonly string CAN_RESTOCK = "canRestock";
		public static readonly string CAN_VIEW_RESTOCK_REQUISITIONS = "canViewRestockRequisitions";
        public static readonly string CAN_VIEW_TRANS_REQUISITIONS = "canViewTransferRequisitions";
		public static readonly string CAN_ISSUE_TO = "canIssueTo";
        public static readonly string CAN_FREE_ISSUE = "canFreeIssue";
		public static readonly string CAN_NON_BLIND_CYLCLE_COUNT_STOREROOM = "canNonBlindCycleCountStoreRoom";
        public static readonly string CAN_RESOLVE_ALIAS = "canResolveAlias";
        public static readonly string CAN_CYCLE_COUNT_SAFETY = "canCycleCountSafety";
        public static readonly string CAN_VIEW_OUTBOUND_TRANSFER = "canTransferTransferRequisitions";
        /// <summary>
        /// The double underscore is part of the identifier that PermissionCodeDict uses.
        /// </summary>
        public static readonly string CAN_VIEW__OUTBOUND_TRANS_REQUISITIONS = "canViewOutboundTransferRequisitions";
        public static readonly string CAN_CREATE_TRANS_REQUISITIONS = "canCreateTransferRequisitions";

        #region POU

        /// <summary>
        /// Point-of-use variants. Each has its own server code in PermissionCodeDict, separate from
        /// the codes for CAN_RESTOCK and CAN_DESTOCK.
        /// </summary>
        public static readonly string CAN_POU_SECURE_SUPPLEMENTALRESTOCK = "canPOU_Secure_SupplementalRestock";
        public static readonly string CAN_POU_SAFETY_SUPPLEMENTALRESTOCK = "canPOU_Safety_SupplementalRestock";

        public static readonly string CAN_POU_SECURE_DESTOCK = "canPOU_Secure_Destock";
        public static readonly string CAN_POU_SAFETY_DESTOCK = "canPOU_Safety_Destock";

        #endregion
    }

    /// <summary>
    /// Notification Code Description
    /// </summary>
    public class NotificationDesc
    {
        /// <summary>
        /// Every value is distinct, so each value in NotificationCodeDict points back to exactly
        /// one label.
        /// </summary>
        public static readonly string ISSUE_NOTIFICATION = "issueNotification";
        public static readonly string RETURN_NOTIFICATION = "returnNotification";
        public static readonly string CYCLE_COUNT_NOTIFICATION = "cycleCountNotification";
        public static readonly string RESTOCK_RECEIVE_NOTIFICATION = "restockReceiveNotification";
        public static readonly string TRANS_RECEIVE_NOTIFICATION = "transferReceiveNotification";
        public static readonly string DESTOCK_NOTIFICATION = "destockNotification";
        public static readonly string RESTOCK_NOTIFICATION = "restockNotification";
        public static readonly string FREE_ISSUE_NOTIFICATION = "freeIssueNotification";
    }

    /// <summary>
    /// Locations type
    /// </summary>
    public class LocationType
    {
        /// <summary>
        /// Values contain spaces; compare against the full text, including the space.
        /// </summary>
        public static readonly string FreeIssue = "Free Issue";
        public static readonly string SafetyExpress = "Safety Express";
        public static readonly string Sentry = "Sentry";
        public static readonly string StoreRoom = "Store Room";
        public static readonly string MobileStore = "Mobile Store";
    }

    /// <summary>
    /// Requistion state
    /// </summary>
    public class RequistionState
    {
        /// <summary>
        /// Completed has no counterpart among the REQ_STATE values in Constants.
        /// </summary>
        public static readonly string InProgress = "InProgress";
        public static readonly string Completed = "Completed";
        public static readonly string Released = "Released";
    }

    /// <summary>
    /// Message keys
    /// </summary>
    public struct MessageKeys
    {
        public static readonly string ListViewScrollState = "ListViewScrollState";

    }

    /// <summary>
    /// List view state
    /// </summary>
    public struct ListViewState
    {
        public static readonly string Save = "Save";
        public static readonly string Restore = "Restore";
    }
}
