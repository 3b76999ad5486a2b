using QuasaLio;
using QuasaLio.BusinessLayer.Entity;
using talrerio.im.Utility;
using QuasaLio.Logger;
using QuasaLio.Sync.DAL;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using QuasaLio.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using talrerio.im.Helpers;
using DAL = QuasaLio.DAL;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {
        #region Local Variables
        Common _utility = new Common();


        //DAL Objects
        private SessionRepository _sessionRepository;
        private ActiveSessionRepository _activeSessionRepository;
        private DAL.UserDetailRepository _userRepo;
        private DAL.PermissionsRepository _permissionRepo;
        private DAL.NotificationRepository _notificationRepo;
        private DAL.CompanyRepository _companyRepo;
        private DAL.ReferenceRepository _referenceRepo;
        private DAL.UdfRepository _udfRepo;
        private DAL.LocationRepository _locRepo;
        private DAL.ComponentItemRepository _componentItemRepo;
        private DAL.InventoryRepository _inventoryRepo;
        private DAL.ItemAliasRepository _itemAliasRepo;
        private DAL.SupplierRepository _supplierRepo;
        private DAL.BundleComponentRepository _bundleComponentRepo;
        private DAL.UserListRepository _userListRepo;
        private DAL.RequisitionRepository _requisitionRepo;
        private DAL.InventoryBinRepository _inventoryBinRepo;
        private DAL.OfflineBundleComponentRepository _offlineBundleRepo;
        private DAL.OfflineLineRepository _offlineLineRepo;
        private DAL.OfflineReferencesRepository _offlineReferenceRepo;
        private DAL.OfflineUdfRepository _offlineUdfRepo;
        private DAL.RequisitionLineRepository _requisitionLineRepo;
        private DAL.TransactionDetailRepository _transactionDetailRepo;
        private DAL.OfflineTransactionRepository _offlineTranRepo;
        private DAL.FailedTransactionRepository _failedTransactionRepo;
        private DAL.FailedTransactionReasonRepository _failedTranscationReasonRepository;
        private DAL.ItemAttachmentRepository _itemAttachmentsRepo;
        public QuasaLio.BusinessLayer.Utility.SettingService _SettingService;
        #endregion
        /// <summary>
        /// The constructor is private so that instances come only from Instance. It sets up only
        /// the user database, the configuration and the two converters. Every repository field
        /// stays null until InitializeDatabaseSchema runs.
        /// </summary>
        private DataManager()
        {
            _userDatabase = new Db_Entity.UserDatabase();
            _configuration = talrerio.im.Helpers.ConfigurationManager.Instance.Configuration;
                     _dAL2SALConverter=new Utility.DAL2SALConverter();
            _dAL2SALConverterDelta = new Utility.DeltaDAL2SALConverter();
        }
        private System.Diagnostics.Stopwatch _dbStopWatch = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Intializes database tables
        /// </summary>
        public void InitializeDatabaseSchema()
        {
            // The tables are created before any repository object is built, so no repository
            // exists before its schema does.
            DAL.DatabaseSchemaInitializer _databaseSchemaInit = new DAL.DatabaseSchemaInitializer();
            _databaseSchemaInit.initializeDatabase();
            // Everything from here on is rebuilt on each call. Calling this method again replaces
            // all repository instances, both the private DAL ones and the public delta-sync ones.
            _sessionRepository = new SessionRepository();
            _activeSessionRepository = new ActiveSessionRepository();
            _userRepo = new DAL.UserDetailRepository();
            _permissionRepo = new DAL.PermissionsRepository();
            _notificationRepo = new DAL.NotificationRepository();
            _companyRepo = new DAL.CompanyRepository();
            _referenceRepo = new DAL.ReferenceRepository();
            _udfRepo = new DAL.UdfRepository();
            _locRepo = new DAL.LocationRepository();
            _componentItemRepo = new DAL.ComponentItemRepository();
            _inventoryRepo = new DAL.InventoryRepository();
            _supplierRepo = new DAL.SupplierRepository();
            _itemAliasRepo = new DAL.ItemAliasRepository();
            _bundleComponentRepo = new DAL.BundleComponentRepository();
            _userListRepo = new DAL.UserListRepository();
            _requisitionRepo = new DAL.RequisitionRepository();
            _inventoryBinRepo = new DAL.InventoryBinRepository();
            _offlineTranRepo = new DAL.OfflineTransactionRepository();
            _offlineBundleRepo = new DAL.OfflineBundleComponentRepository();
            _offlineLineRepo = new DAL.OfflineLineRepository();
            _offlineReferenceRepo = new DAL.OfflineReferencesRepository();
            _offlineUdfRepo = new DAL.OfflineUdfRepository();
            _requisitionLineRepo = new DAL.RequisitionLineRepository();
            _transactionDetailRepo = new DAL.TransactionDetailRepository();
            _failedTransactionRepo = new DAL.FailedTransactionRepository();
            _failedTranscationReasonRepository = new DAL.FailedTransactionReasonRepository();
            _itemAttachmentsRepo = new DAL.ItemAttachmentRepository();
            _SettingService = new QuasaLio.BusinessLayer.Utility.SettingService();
            CodeTypeSystemRepository = new CodeTypeSystemRepository();
            UserRepository = new UserRepository();
            CompanyRepository = new CompanyRepository();
            InventoryRepository = new InventoryRepository();
            InventoryBinRepository = new InventoryBinRepository();
            LocationRepository = new LocationRepository();
            ItemAliasRepository = new ItemAliasRepository();
            KitAttachmentsRespository = new KitAttachmentsRespository();
            SupplierRepository = new SupplierRepository();
            UdfRepository = new UdfRepository();
            ItemAttachmentRepository = new ItemAttachmentRepository();
            ComponentItemRepository = new ComponentItemRepository();
            KitComponentRepository = new KitComponentRepository();
            KitRepository = new KitRepository();
            ReferenceRepository = new ReferenceRepository();
            ReferenceValuesRepository = new ReferenceValuesRepository();
            RestockRequisitionLineRepository = new RestockRequisitionLineRepository();
            TransferRequistionLineRespository = new TransferRequistionLineRespository();
            RestockRequisitionRepository = new RestockRequisitionRepository();
            TransferRequistionRepository = new TransferRequistionRepository();
            KitInventoryRepository = new KitInventoryRepository();
            CategoryRepository = new CategoryRepository();
        }
        public CodeTypeSystemRepository CodeTypeSystemRepository;
        #region Delta Sync variables
        public UserRepository UserRepository;
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        #endregion
        public CompanyRepository CompanyRepository;

        #region Delta Sync variables
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        public InventoryRepository InventoryRepository;
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        public InventoryBinRepository InventoryBinRepository;
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        public LocationRepository LocationRepository;
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        #endregion
        public ItemAliasRepository ItemAliasRepository;
        public KitAttachmentsRespository KitAttachmentsRespository;
        public SupplierRepository SupplierRepository;
        #region Delta Sync variables
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        public UdfRepository UdfRepository;
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        public ItemAttachmentRepository ItemAttachmentRepository;
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        #endregion
        public ComponentItemRepository ComponentItemRepository;
        public KitComponentRepository KitComponentRepository;
        public KitRepository KitRepository;
        #region Delta Sync variables
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        public ReferenceRepository ReferenceRepository;
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        public ReferenceValuesRepository ReferenceValuesRepository;
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        #endregion
        public RestockRequisitionLineRepository RestockRequisitionLineRepository;
        public TransferRequistionLineRespository TransferRequistionLineRespository;
        public RestockRequisitionRepository RestockRequisitionRepository;
        public TransferRequistionRepository TransferRequistionRepository;
        public KitInventoryRepository KitInventoryRepository;
        public CategoryRepository CategoryRepository;
        #region Variables
        /// <summary>
        /// To hold whole configuration variables which is helpful for other areas like Url-base link, user token, receive-put,bin,etc.,
        /// </summary>
        private Entity.Configuration _configuration;

        private readonly System.Diagnostics.Stopwatch totalDbTimeStopWatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// refresh count for transaction
        /// </summary>
        private Listeners.IFailedCountUpdateListener _failedCountUpdateListener;

        /// <summary>
        /// Convert Sqlite tables entity to Web Service Entity
        /// </summary>
        private talrerio.im.Utility.DAL2SALConverter _dAL2SALConverter;

        #region Delta Sync variables
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        public Utility.DeltaDAL2SALConverter _dAL2SALConverterDelta;
        /// <summary>
        /// Delta sync Database- this variable will be used only for delta sync not other areas
        /// </summary>
        #endregion
        private Db_Entity.UserDatabase _userDatabase;

        /// <summary>
        /// Indicates whether the network connectivity is currently available
        /// </summary>
        private bool _isInternetConnected;

        #endregion

        #region Static Variables and threadsafe singleton
        /// <summary>
        /// This is a thread safe class. This instance is accessible from different classes/threads.
        /// this class contain the instance of DataManager as singleton class.
        /// </summary>
        /// <value>A valid instance of DataManager.</value>
        public static DataManager Instance
        {
            // Double-checked locking. The unlocked test skips the lock once the instance exists.
            // The second test inside the lock stops two threads that both saw null from each
            // building a DataManager.
            get
            {
                // This is a thread safe class. This instance is accessible from
                // different classes/threads. This insures that only one instance of 
                // data manager will be avaialble at any point of time.
                // Double-Check Locking is referenced from http://msdn.microsoft.com/en-us/library/ff650316.aspx
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new DataManager();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// Sets the failed transaction count update listener.
        /// </summary>
        public void SetFailedTransactionCountUpdateListener(Listeners.IFailedCountUpdateListener failedCountUpdateListener)
        {
            _failedCountUpdateListener = failedCountUpdateListener;
        }

        #region Methods

        /// <summary>
        /// Check whether the network connectivity is currently available
        /// </summary>
        /// <returns><c>true</c>, if to intrenet was connected, <c>false</c> otherwise.</returns>
        public bool IsConnectedToIntrenet()
        {
            // This reads the live connectivity state on every call and keeps no cached value.
            if (CrossConnectivity.Current.IsConnected)
                return true;

            return false;
        }

        #region Getter and setter for variables
        /// <summary>
        /// Gets a value indicating whether this instance is internet connected.
        /// </summary>
        /// <value><c>true</c> if this instance is internet connected; otherwise, <c>false</c>.</value>
        public bool IsInternetConnected
        {
            get { return _isInternetConnected; }
            set
            {
                if (value)
                {
                    _isInternetConnected = CrossConnectivity.Current.IsConnected;
                }
                else
                {
                    _isInternetConnected = false;
                }
            }
        }
        #endregion

        #region Get Data Methods - Returns JSON string based on Webservice call
        /// <summary>
        /// Gets the item info.
        /// </summary>
        /// <param name="itemId">Item identifier.</param>
        public async Task<Entity.Item> GetItemInfo(string itemId)
        {
            Entity.ItemInfoRequestItem item = new Entity.ItemInfoRequestItem { Id = itemId, GetBinInfo = true };
            // Bin info is requested for the single item, with forceOffline false and barcode-scan
            // true. Only the first item of the response is returned.
            Entity.ResponseDetails _response = await Instance.GetItemInfoDetails(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, new List<Entity.ItemInfoRequestItem> { item }, _configuration.DefaultLocation, false, true);
            if (MPValidation.IsResponseMessageOK(_response) && _response.ResponseMessage.Body.Items != null)
            {
                App.LoggingService.Debug("Item info recived successfully");
                return _response.ResponseMessage.Body.Items.Item.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Gets the item info.
        /// </summary>
        /// <param name="itemId">Item identifier.</param>
        public async Task<Entity.Item> GetInventoryDetails(string itemId)
        {
            var _response = new Entity.ResponseDetails();

            try
            {
                _response = await Instance.GetItemDetail(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, _configuration.DefaultLocation, itemId, false, true);
                if (MPValidation.IsResponseMessageOK(_response) && _response.ResponseMessage.Body.Items != null)
                {
                    // An OK response whose item list is empty gives null, the same result as a
                    // failed response.
                    if (_response.ResponseMessage.Body.Items.Item.Count > 0)
                    {
                        return _response.ResponseMessage.Body.Items.Item.ElementAt(0);
                    }
                    return null;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Gets the item info.for only Create Transfer
        /// </summary>
        /// <param name="itemId">Item identifier.</param>
        public async Task<Entity.Item> GetInventoryDetailsFromCreateTransfer(string itemId, Guid? destinationLocId = null, Guid? sourceLocId = null)
        {
            var _response = new Entity.ResponseDetails();
            try
            {
                _response = await Instance.GetItemDetailForCreateTransfer(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, destinationLocId, sourceLocId, itemId, false, true);
                if (MPValidation.IsResponseMessageOK(_response) && _response.ResponseMessage.Body.Items != null)
                {
                    if (_response.ResponseMessage.Body.Items.Item.Count > 0)
                    {
                        return _response.ResponseMessage.Body.Items.Item.ElementAt(0);
                    }
                    return null;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Gets the item detail list for Create transfer
        /// </summary>
        /// <returns>The item detail list.</returns>
        /// <param name="companyMnemonic">Company mnemonic.</param>
        /// <param name="token">Token.</param>
        /// <param name="appUrl">App URL.</param>
        /// <param name="destinationLocId">Destination location identifier.</param>
        /// <param name="sourceLocId">Source location identifier.</param>
        /// <param name="itemID">Item identifier.</param>
        /// <param name="forceOffline">If set to <c>true</c> force offline.</param>
        public async Task<Entity.ResponseDetails> GetItemDetailForCreateTransfer(string companyMnemonic, string token, string appUrl, Guid? destinationLocId = null, Guid? sourceLocId = null, string itemId = "", bool forceOffline = false, bool isBarCodeScan = false)
        {
            Entity.ResponseDetails _responseDetails = null;
            try
            {
                // This flag is passed to both repository searches, so return-issue configurations
                // change which inventory rows count as matches.
                var returnIssueTX = IsReturnIssueTx(_configuration);

                _responseDetails = _utility.GetEmptyResponse();
                // Results are restricted to the source and destination pair only when the source
                // location is one of the synced locations. A null synced list, or a source outside
                // it, falls back to a search at the current location that ignores the destination.
                bool restrictToDestLocations = _configuration.SyncedLocationList != null && _configuration.SyncedLocationList.Any(x => x.ID == sourceLocId);
                int totalRecord;
                List<QuasaLio.BusinessLayer.Entity.DeltaDBModels.ItemInventoryModel> inv;
                if (restrictToDestLocations == false)
                {
                    (totalRecord, inv) = await this.ComponentItemRepository.SearchInventoryItems(Convert.ToString(Settings.CurrentLocationID), itemId, 0, 1, returnIssueTX, isBarCodeScan);
                }
                else
                {
                    (totalRecord, inv) = await this.ComponentItemRepository.GetInventoryForLocations(Convert.ToString(destinationLocId), Convert.ToString(sourceLocId), 0, 1, returnIssueTX, itemId, isBarCodeScan);
                }
                // Only a null list takes the error branch. An empty list still produces an OK
                // status with zero items and a total of "0".
                if (inv != null)
                {
                    // Attachment info is merged before conversion, so the converted items carry
                    // it.
                    inv = await this.ComponentItemRepository.AddItemAttachmentsInfo(inv);
                    App.LoggingService.Debug("inv size: " + inv.Count());
                    _responseDetails.ResponseMessage.Status._Text = System.Net.HttpStatusCode.OK.ToString();
                    _responseDetails.ResponseMessage.Status._TotalRecords = totalRecord.ToString();
                    _responseDetails.ResponseMessage.Body.Items = Instance._dAL2SALConverterDelta.DAL2SALComponentItemWithInventory(inv);
                }
                else
                {
                    App.LoggingService.Debug("No inventories found");
                    _responseDetails.ResponseMessage.Error = new Entity.Error();
                    // On this path Body is null rather than empty. Callers must check Body itself
                    // before reading Items.
                    _responseDetails.ResponseMessage.Body = null;
                }
            }
            catch (MPException mpexception)
            {
                // The alert is awaited before the network-error response is built. A client
                // failure is reported through the NAS_CLIENT_FAIL code, not by throwing.
                await ShowExceptionAlert(mpexception);
                _responseDetails = GetCustomError(AppResources.NetworkError, ((int)NasError.NAS_CLIENT_FAIL).ToString());
            }
            catch (SQLite.SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in GetItemDetailForCreateTransfer API : " + ex.Message);
                // SQLite errors become a response with the database failure code. Only other
                // exception types reach the caller.
                _responseDetails = GetCustomError(ex.Message, ((int)NasError.NAS_DB_CLIENT_FAIL_BASE).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetItemDetailForCreateTransfer API :" + ex.Message);
                throw ex;
            }
            return _responseDetails;
        }

        /// <summary>
        /// Gets the requisition Data
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public async Task<Entity.Requisition> GetRequisitionData(string itemId)
        {
            var requisitionsList = new List<Entity.Requisition>();
            Entity.ResponseDetails restockResponse = await Instance.GetRequisitionDetails(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, _configuration.DefaultLocation, Constants.RESTOCK_REQ);
            // Restock requisitions are added first. If a restock and a transfer request share a
            // matching prefix, the restock one is returned.
            if (await MPValidation.IsValidResponse(restockResponse, AppResources.MPSomethingWrongMessage) && restockResponse != null && restockResponse.ResponseMessage.Body.RestockReqs != null)
            {

                foreach (Entity.Requisition requisition in restockResponse.ResponseMessage.Body.RestockReqs.RestockReq)
                {
                    requisitionsList.Add(requisition);
                }
            }
            Entity.ResponseDetails transferResponse = await Instance.GetRequisitionDetails(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, _configuration.DefaultLocation, Constants.TRANSFER_REQ);
            // An empty message is passed here, so a failed transfer lookup does not repeat the
            // alert already used for the restock lookup.
            if (await MPValidation.IsValidResponse(transferResponse, "") && transferResponse != null)
            {
                if (transferResponse.ResponseMessage != null && transferResponse.ResponseMessage.Body != null && transferResponse.ResponseMessage.Body.TransferReqs != null && transferResponse.ResponseMessage.Body.TransferReqs.TransferReq != null)
                {
                    foreach (Entity.Requisition requisition in transferResponse.ResponseMessage.Body.TransferReqs.TransferReq)
                    {
                        requisitionsList.Add(requisition);
                    }
                }
            }

            if (requisitionsList.Count > 0)
            {
                // This is a case-insensitive prefix match on the requisition number, and the first
                // match wins. For example, "rq1" matches "RQ100" and "RQ1". Whichever of the two
                // comes first in the list is returned.
                var result = requisitionsList.Where(x => x._ReqNum.StartsWith(itemId, StringComparison.InvariantCultureIgnoreCase)).ToList();
                if (result.Count > 0)
                {
                    return result[0];
                }
                return null;
            }
            else
                return null;
        }
        /// <summary>
        ///     Gets the requisition Data for outBound
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public async Task<Entity.Requisition> GetRequisitionDataForOutBound(string itemId)
        {
            var requisitionsList = new List<Entity.Requisition>();
            Entity.ResponseDetails transferResponse = await Instance.GetRequisitionDetails(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, _configuration.DefaultLocation, Constants.OUTBOUND_TRANSFER_REQ);
            if (await MPValidation.IsValidResponse(transferResponse, AppResources.MPSomethingWrongMessage) && transferResponse != null
                && transferResponse.ResponseMessage.Body.TransferReqs != null)
            {
                foreach (Entity.Requisition requisition in transferResponse.ResponseMessage.Body.TransferReqs.TransferReq)
                {
                    // Each request is marked outbound, and its destination is copied into a
                    // display label, "Destination: " followed by the name, as well as into a plain
                    // name field.
                    requisition.isOutboundTransferReq = true;
                    requisition.DestinationLoc = String.Format("Destination: {0}", requisition._DestLocName);
                    requisition.DestinationLocName = requisition._DestLocName;
                    requisitionsList.Add(requisition);
                }
            }

            if (requisitionsList.Count > 0)
            {
                // This uses the same prefix rule as GetRequisitionData: a case-insensitive
                // StartsWith where the first match wins.
                var result = requisitionsList.Where(x => x._ReqNum.StartsWith(itemId, StringComparison.InvariantCultureIgnoreCase)).ToList();
                if (result.Count > 0)
                {
                    return result[0];
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// To get the inventory for the given locations
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="destinationLocation"></param>
        /// <param name="sourceLocation"></param>
        /// <returns></returns>
        public async Task<Entity.Item> GetInventoryForCreateTransfer(string itemId, Entity.Loc destinationLocation, Entity.Loc sourceLocation)
        {
            // The data source is queried for the first page of up to 100 rows.
            Controls.DataSource source = new Controls.DataSource(null, 0, 100, null);
            (List<Controls.DataSource> inventoryList, int) restockResponse = await source.GetInventoryDetailList(itemId, destinationLocation, sourceLocation);
            if (restockResponse.inventoryList != null && restockResponse.inventoryList?.Count > 0)
            {
                // When several rows come back, only one whose item id equals itemId, ignoring
                // case, is accepted. A single row is returned without that check.
                if (restockResponse.inventoryList?.Count > 1)
                {
                    var result = restockResponse.inventoryList.Where(x => x.itemDetails?._Id.Equals(itemId, StringComparison.InvariantCultureIgnoreCase) == true).ToList();
                    if (result.Count > 0)
                    {
                        return result[0].itemDetails;
                    }
                    return null;
                }
                else
                    return restockResponse.inventoryList[0].itemDetails;
            }
            else
                return null;
        }


        #endregion

        public void handleCancelButtonPressed(INavigation navigation)
        {
            // Popping a modal has to run on the UI thread. The stack is checked first, so nothing
            // is popped when no modal is shown.
            Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (navigation.ModalStack.Count > 0)
                        {
                            await navigation.PopModalAsync();
                        }
                    });
        }

        /// <summary>
        /// This method checks the camera permissions status for the app,
        /// If got granted just returns TRUE
        /// Or else, it will ask for the permission and returns the status
        /// </summary>
        /// <returns>Boolean with the status</returns>
        public async Task<bool> checkPermissions(INavigation navigation)
        {
            try
            {
                var cameraPermissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);

                // Denied means the user refused earlier. The settings alert is started but not
                // awaited, because OpenSettings is async void, so false returns before the user
                // answers.
                if (cameraPermissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                {
                    ////Denied by user in the settings. Show alert that user should go to setting to enable.
                    Instance.OpenSettings(navigation);
                    return false;
                }
                else
                {
                    if (cameraPermissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        ////Need to display the dialog that user has to tap on the info icon to get it enabled.
                        var needsRationale = await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Camera);

                        // When a rationale is due, false is returned without requesting
                        // permission, which leaves the explanation to the caller.
                        if (needsRationale)
                        {
                            //Should Show Rationale
                            return false;
                        }

                        // The request covers only the camera, so its entry is read directly from
                        // the result dictionary.
                        var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                        cameraPermissionStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];

                        if (cameraPermissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                        {
                            // A fresh denial closes the current modal page instead of showing the
                            // settings alert.
                            Instance.handleCancelButtonPressed(navigation);
                            return false;
                        }
                    }
                    if (cameraPermissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Any status other than Granted or Denied after the request, and any exception, ends
            // up here and returns true.
            return true;
        }
        /// <summary>
        /// Callers cannot await this method or observe its failures, because it is async void.
        /// </summary>
        public async void OpenSettings(INavigation navigation)
        {
            // Confirming the alert hands control to the platform camera-permission service.
            // Cancelling closes the current modal page.
            if (await CustomAlertManager.Instance.DisplayAlert(AppResources.CameraPermission, AppResources.CameraSettings, AppResources.SettingsTitle, AppResources.PickerCancelLabel))
            {
                DependencyService.Get<QuasaLio.Helpers.ICheckPermission>().CheckCameraPermissions();
            }
            else
            {
                Instance.handleCancelButtonPressed(navigation);
            }
        }
        #endregion
    }
}
