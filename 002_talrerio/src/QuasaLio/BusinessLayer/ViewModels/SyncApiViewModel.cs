/*
 * Runs a screen that downloads server data in four groups (system tables, catalog, inventory and
 * requisitions) and shows one progress row per group. Each group method fetches its lists one at a
 * time into fields where null means "not fetched yet", and bumps its row's LowerBound toward
 * UpperBound for each list that arrives. FetchApiFromServer runs one group, records its sync date
 * on success and decides whether the whole run is finished. SyncAll clears the fields and runs
 * every group in order, and ReTryApi reruns a single row. A confirmed cancel sets confirmCancel,
 * which the group loops check between fetches, while syncAllFlag, cancelFlag and manualSyncClicked
 * keep runs and dialogs from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im;
using talrerio.im.Utility;
using Xamarin.Forms;
using talrerio.im.DM;
using System.Windows.Input;
using talrerio.im.Helpers;
using QuasaLio.BusinessLayer.Helpers;

namespace QuasaLio.BusinessLayer.ViewModels
{
    /// <summary>
    /// Bindable view model behind the sync page; its rows live in SyncTemplateSource and its
    /// buttons bind to the commands and properties below.
    /// </summary>
    public class SyncApiViewModel : BindableObject
    {
        /// <summary>
        /// Navigation data as a string; "InitUserSettings" means first-time setup, which syncs at
        /// once and then opens the home page, and "Settings" turns on the button, header and
        /// sync-date updates.
        /// </summary>
        private string screen;
        /// <summary>
        /// Set when SyncAllData starts and written as the SyncType.All date once every row has
        /// succeeded, so the overall date marks the start of the run rather than its end.
        /// </summary>
        private DateTime? SyncAllStartDateTime = null;
        /// <summary>
        /// Business entity names of rows started through ReTryApi; FetchApiFromServer only records
        /// a manual row's sync date if its name is here, and CancelSyncProcess leaves these rows
        /// untouched.
        /// </summary>
        private List<string> ManualSyncList;
        /// <summary>
        /// Each list below holds one downloaded data set; null means it still has to be fetched,
        /// and a non-null list, even an empty one, makes the group methods skip that fetch.
        /// </summary>
        private List<CodeTypeSystem> CodeTypeSystems;
        private List<Users> Users;
        private List<Company> Companies;
        private List<Supplier> Suppliers;
        private List<Reference> References;
        private List<ReferenceValues> ReferenceValues;
        private List<Udf> Udfs;
        private List<ComponentItem> Items;
        private List<Kit> BundleKits;
        private List<KitComponent> BundleKitComponents;
        private List<ItemAttachments> ItemAttachments;
        private List<KitAttachments> BundleKitAttachments;
        private List<ItemAlias> ItemAliases;
        private List<Inventory> Inventories;
        private List<InventoryBin> InventoryBins;
        private List<KitInventory> KitInventories;
        private List<QuasaLio.BusinessLayer.Entity.DeltaEntities.Location> InventoryLocations;
        private List<RestockRequisition> RestockRequistions;
        private List<RestockRequisitionLine> RestockRequistionLines;
        private List<TransferRequistion> TransferRequistions;
        private List<TransferRequisitionLine> TransferRequistionLines;

        /// <summary>
        /// Backing store for the four progress rows built in the constructor; their BusinessEntity
        /// strings are the keys used by every lookup and switch in this class.
        /// </summary>
        private ObservableCollection<SyncTemplateModel> _syncTemplateSource;
        private bool showSyncAll;
        private bool showBackButton;
        private string syncButtonText;
        private int rowHeight;
        private int listViewHeight;
        /// <summary>
        /// Becomes 1 while a settings pop is awaiting, so a second tap during that navigation does
        /// nothing.
        /// </summary>
        private int settingsTap;
        /// <summary>
        /// Nonzero while a Sync All run is active; SyncAll then refuses to start another run, and
        /// it returns to 0 when the run ends on the Settings screen or is cancelled.
        /// </summary>
        private int syncAllFlag;
        /// <summary>
        /// Nonzero while the cancel dialog is open or a cancel is being processed, so repeated taps
        /// cannot stack dialogs.
        /// </summary>
        private int cancelFlag;
        /// <summary>
        /// True after the user confirms cancel; the group loops and FetchApiFromServer read it
        /// between steps to stop a Sync All run. It stays true until SyncAll starts a new run.
        /// </summary>
        private bool confirmCancel;
        /// <summary>
        /// Blocks a second ReTryApi while one is running; FetchApiFromServer and CancelSyncProcess
        /// clear it.
        /// </summary>
        private bool manualSyncClicked = false;

        /// <summary>
        /// Row button handler; a new Command is built on each property read, so every binding gets
        /// its own instance.
        /// </summary>
        public ICommand DownloadDataCommand => new Command<SyncTemplateModel>(async (obj) =>
        {
            await ReTryApi(obj);
        });

        public ICommand BackPressed => new Command(() =>
        {
            BackToPreviousPage();
        });

        /// <summary>
        /// Unlike OnSyncAllClicked, this command path leaves the delta sync type unchanged before
        /// calling SyncAll.
        /// </summary>
        public ICommand SyncAllCommand => new Command(() => SyncAll());

        public ObservableCollection<SyncTemplateModel> SyncTemplateSource
        {
            get => _syncTemplateSource;
            set
            {
                _syncTemplateSource = value;
                OnPropertyChanged("SyncTemplateSource");
            }
        }

        public bool ShowSyncAll
        {
            get => showSyncAll;
            set
            {
                showSyncAll = value;
                OnPropertyChanged("ShowSyncAll");
            }
        }

        public bool ShowBackButton
        {
            get => showBackButton;
            set
            {
                showBackButton = value;
                OnPropertyChanged("ShowBackButton");
            }
        }

        public string SyncButtonText
        {
            get => syncButtonText;
            set
            {
                syncButtonText = value;
                OnPropertyChanged("SyncButtonText");
            }
        }

        public int RowHeight
        {
            get => rowHeight;
            set
            {
                rowHeight = value;
                OnPropertyChanged("RowHeight");
            }
        }

        public int ListViewHeight
        {
            get => listViewHeight;
            set
            {
                listViewHeight = value;
                OnPropertyChanged("ListViewHeight");
            }
        }

        /// <summary>
        /// Sets up the rows, then starts Initialize without awaiting it, so the constructor returns
        /// while the first sync or date load is still running.
        /// </summary>
        public SyncApiViewModel(object navigationData, bool init = false)
        {
            ManualSyncList = new List<string>();
            // Each UpperBound equals the number of fetch steps in that group's method (6, 6, 4 and
            // 5), so LowerBound reaching UpperBound means every list arrived.
            SyncTemplateSource = new ObservableCollection<SyncTemplateModel>
            {
                new SyncTemplateModel () { BusinessEntity = "System Tables", UpperBound = 6, LowerBound = 0 },
                new SyncTemplateModel () { BusinessEntity = "Catalog", UpperBound = 6, LowerBound = 0 },
                new SyncTemplateModel () { BusinessEntity = "Inventory", UpperBound = 4, LowerBound = 0 },
                new SyncTemplateModel () { BusinessEntity = "Requisitions", UpperBound = 5, LowerBound = 0 },
            };
            RowHeight = 120;
            // Sizes the list to show every row without scrolling: 4 rows × 120 = 480.
            ListViewHeight = (SyncTemplateSource).Count() * RowHeight;
            Initialize(navigationData, init);
        }

        /// <summary>
        /// async void, so exceptions here are not seen by the constructor; periodic sync is only
        /// started after SyncData has completed.
        /// </summary>
        private async void Initialize(object navigationData, bool init)
        {
            screen = Convert.ToString(navigationData);

            // On any screen other than first-time setup, the page shows the back and Sync All
            // buttons and the header is told that no sync is running.
            if (screen != "InitUserSettings")
            {
                ShowBackButton = true;
                ShowSyncAll = true;
                SyncButtonText = AppResources.SyncAllTitle;
                MessagingCenter.Send(this, "PageHeaderTitleChanged", false);
            }
            await SyncData();

            if (init)
            {
                DependencyService.Get<IPeriodicSync>().InitialisePeriodicSync();
            }
        }

        /// <summary>
        /// To Navigate to Home Settings page
        /// </summary>
        public async void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            // The counter is reset after the await, so only taps made while the pop is still in
            // progress are dropped.
            if (settingsTap == 0)
            {
                settingsTap++;
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            settingsTap = 0;
        }

        /// <summary>
        /// To Start Sync process Manually 
        /// </summary>
        public void OnSyncAllClicked(object sender, EventArgs args)
        {
            // Marks the delta sync as manual before starting, so the configuration records that
            // the user started this run.
            ConfigurationManager.Instance.Configuration.deltaSyncType = talrerio.im.Utility.Constants.DeltaSyncType.Manual;
            SyncAll();
        }

        /// <summary>
        /// To navigate to Previous Page
        /// </summary>
        private async void BackToPreviousPage()
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// To Sync all api data again 
        /// </summary>
        private async void SyncAll()
        {
            // While a run is active the back button is hidden, so the Sync All button works as
            // Cancel. If syncAllFlag is set but the back button is visible, the tap is ignored.
            if (syncAllFlag > 0 || !ShowBackButton)
            {
                if (!ShowBackButton)
                {
                    // cancelFlag stays 1 after a confirmed cancel until CancelSyncProcess resets
                    // it, and goes back to 0 if the user declines, so a later tap can ask again.
                    if (cancelFlag > 0) { return; }
                    cancelFlag++;
                    confirmCancel = await CustomAlertManager.Instance.DisplayAlert(AppResources.ConfirmCancel, "", AppResources.OkButtonTitle, AppResources.PickerCancelLabel);

                    // Setting confirmCancel is what stops the running group loop at its next
                    // check. ManualSyncList is cleared first so CancelSyncProcess resets every
                    // row.
                    if (confirmCancel)
                    {
                        MessagingCenter.Send(this, "PageHeaderTitleChanged", false);
                        MessagingCenter.Send(this, "SyncButtonEnable", false);
                        ManualSyncList.Clear();
                        CancelSyncProcess();
                    }
                    else cancelFlag = 0;
                }

                return;
            }
            // Resets all rows so progress and the success and failure marks start fresh; ToList
            // copies the collection before iterating.
            SyncTemplateSource.ToList().ForEach((e) =>
            {
                e.LowerBound = 0;
                e.IsFailed = false;
                e.IsSuccessFull = false;
            });
            syncAllFlag++;
            // Nulling every list forces each group method to fetch all of its lists again.
            ClearData();
            ShowBackButton = false;
            SyncButtonText = AppResources.PickerCancelLabel;
            // Clears any earlier cancel, which would otherwise stop this run at its first check.
            confirmCancel = false;
            MessagingCenter.Send(this, "PageHeaderTitleChanged", true);
            ManualSyncList = new List<string>();
            await SyncAllData();
        }

        /// <summary>
        /// Setting every list to null makes each group method treat that data as not yet fetched.
        /// </summary>
        private void ClearData()
        {
            CodeTypeSystems = null;
            Users = null;
            Companies = null;
            Suppliers = null;
            References = null;
            ReferenceValues = null;
            Udfs = null;
            Items = null;
            BundleKits = null;
            BundleKitComponents = null;
            ItemAttachments = null;
            BundleKitAttachments = null;
            ItemAliases = null;
            Inventories = null;
            InventoryBins = null;
            KitInventories = null;
            InventoryLocations = null;
            RestockRequistions = null;
            RestockRequistionLines = null;
            TransferRequistions = null;
            TransferRequistionLines = null;
        }

        /// <summary>
        /// Sets every list to an empty, non-null list, so any group method still running skips its
        /// remaining fetches and reports no missing data.
        /// </summary>
        private void InitialiseObjects()
        {
            CodeTypeSystems = new List<CodeTypeSystem>();
            Users = new List<Users>();
            Companies = new List<Company>();
            Suppliers = new List<Supplier>();
            References = new List<Reference>();
            ReferenceValues = new List<ReferenceValues>();
            Udfs = new List<Udf>();
            Items = new List<ComponentItem>();
            BundleKits = new List<Kit>();
            BundleKitComponents = new List<KitComponent>();
            ItemAttachments = new List<ItemAttachments>();
            BundleKitAttachments = new List<KitAttachments>();
            ItemAliases = new List<ItemAlias>();
            Inventories = new List<Inventory>();
            InventoryBins = new List<InventoryBin>();
            KitInventories = new List<KitInventory>();
            InventoryLocations = new List<QuasaLio.BusinessLayer.Entity.DeltaEntities.Location>();
            RestockRequistions = new List<RestockRequisition>();
            RestockRequistionLines = new List<RestockRequisitionLine>();
            TransferRequistions = new List<TransferRequistion>();
            TransferRequistionLines = new List<TransferRequisitionLine>();
        }

        /// <summary>
        /// Ends a run: fills every list so pending null checks fail, restores the buttons and
        /// header, and clears syncAllFlag, cancelFlag and manualSyncClicked. confirmCancel is left
        /// as it is.
        /// </summary>
        private void CancelSyncProcess()
        {
            InitialiseObjects();
            ShowBackButton = true;
            SyncButtonText = AppResources.SyncAllTitle;
            MessagingCenter.Send(this, "PageHeaderTitleChanged", false);
            syncAllFlag = cancelFlag = 0;
            manualSyncClicked = false;

            // Rows started by ReTryApi keep their state; every other row is shown as failed with
            // zero progress and its last sync date visible.
            foreach (SyncTemplateModel item in SyncTemplateSource)
            {
                if (!ManualSyncList.Contains(item.BusinessEntity))
                {
                    item.LowerBound = 0;
                    item.IsBusy = false;
                    item.IsFailed = true;
                    item.IsSuccessFull = false;
                    item.VisibleLastDate = true;
                }
            }
        }

        /// <summary>
        /// First-time setup starts the full download at once. Other screens only load each row's
        /// last sync date and show every row as failed, which enables its retry button until the
        /// user syncs.
        /// </summary>
        private async Task SyncData()
        {
            if (Convert.ToString(screen) == "InitUserSettings")
            {
                await SyncAllData();
            }
            else
            {
                foreach (var syncTemplate in SyncTemplateSource)
                {
                    // Each row's BusinessEntity is mapped through GetSyncType to the key its sync
                    // date is stored under.
                    syncTemplate.SyncDate = await talrerio.im.DM.DataManager.Instance._SettingService.GetLastSyncDate(GetSyncType(syncTemplate.BusinessEntity));
                    syncTemplate.IsFailed = true;
                    syncTemplate.VisibleLastDate = true;
                }
            }
        }

        /// <summary>
        /// Runs the groups strictly one after another; once a cancel is confirmed, each later
        /// FetchApiFromServer call returns early. IsManualSyncInProgress is raised for the whole
        /// run, including reindexing.
        /// </summary>
        private async Task SyncAllData()
        {
            talrerio.im.App.IsManualSyncInProgress = true;
            SyncAllStartDateTime = DateTime.UtcNow;
            await FetchApiFromServer("System Tables", false);
            await FetchApiFromServer("Catalog", false);
            await FetchApiFromServer("Inventory", false);
            await FetchApiFromServer("Requisitions", false);
            MessagingCenter.Send(this, "SyncButtonEnable", true);
            await DataManager.Instance.ReIndexing();
            talrerio.im.App.IsManualSyncInProgress = false;
        }

        /// <summary>
        /// To Get System Tables Entity data from server
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="manualSync"></param>
        private async Task<bool> GetSystemTablesEntity(string entity, bool manualSync = false)
        {
            bool IsCancelled = false;

            // Checked before each fetch; the first confirmed cancel resets the screen once and
            // sets IsCancelled, which skips all remaining fetches. Retries (manualSync) ignore the
            // cancel.
            Func<bool> funcCancel = new Func<bool>(() =>
            {
                if (confirmCancel && !IsCancelled && !manualSync)
                {
                    CancelSyncProcess();
                    IsCancelled = true;
                }

                return confirmCancel;
            });
    
            funcCancel();
            if (CodeTypeSystems == null && !IsCancelled)
            {
                // Requests all the code types this app uses in one call, as a comma-separated list
                // of type names.
                CodeTypeSystems = await BackgroundSyncService.Instance.GetCodeTypeSystem("inventoryLocationtype,UOMOthersCode,InventoryType,AttachmentType,LocationType,RequisitionStateType,InventoryTransactionType,TransferRequisitionTransactionType,RestockRequisitionTransactionItemType,ReplenishmentMethodType,RequisitionType,PaymentType,FrameworkObjects,BusinessObjects,SupplierType,CurrencyCode,InventoryStatus,TransactionState,TransactionObjects,OperationType,UOMWeightCode,UOMLengthCode,UOMVolumeCode");
                // Counts one step of progress if the call returned a list; a null result leaves
                // the field null, so a later run of this group fetches it again.
                await UpdateSyncList(entity, CodeTypeSystems);
            }
            funcCancel();
            if (Users == null && !IsCancelled)
            {
                Users = await BackgroundSyncService.Instance.GetUsers();
                await UpdateSyncList(entity, Users);
            }
            funcCancel();
            if (Companies == null && !IsCancelled)
            {
                Companies = await BackgroundSyncService.Instance.GetCompanies(true, ConfigurationManager.Instance.Configuration.ParentCompanyId, false);
                // The company flag is only raised when the data is fetched from the Settings
                // screen.
                if (screen == "Settings")
                   talrerio.im.Utility.Constants.IsCompanySynced = true;

                await UpdateSyncList(entity, Companies);
            }
            funcCancel();
            if (References == null && !IsCancelled)
            {
                References = await BackgroundSyncService.Instance.GetReferences();
                await UpdateSyncList(entity, References);
            }
            funcCancel();
            if (ReferenceValues == null && !IsCancelled)
            {
                ReferenceValues = await BackgroundSyncService.Instance.GetReferenceValues();
                await UpdateSyncList(entity, ReferenceValues);
            }
            funcCancel();
            if (Udfs == null && !IsCancelled)
            {
                Udfs = await BackgroundSyncService.Instance.GetUdfs();
                await UpdateSyncList(entity, Udfs);
            }

            // A cancelled run returns false, the same value as success; FetchApiFromServer tells
            // the two apart through confirmCancel.
            if (IsCancelled)
            {
                return !IsCancelled;
            }

            // When offline the group counts as failed even if every list is filled.
            if (!DataManager.Instance.IsConnectedToIntrenet())
            {
                return true;
            }

            // Example: if only GetUsers returned null, this yields true and the row is marked
            // failed, with LowerBound at 5 of 6.
            return CodeTypeSystems == null || Users == null || Companies == null || Udfs == null || References == null || ReferenceValues == null;
        }

        /// <summary>
        /// To Get Catalog Entity data from server
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="manualSync"></param>
        private async Task<bool> GetCatalogEntity(string entity, bool manualSync = false)
        {
            bool IsCancelled = false;

            Func<bool> funcCancel = new Func<bool>(() =>
            {
                if (confirmCancel && !IsCancelled && !manualSync)
                {
                    CancelSyncProcess();
                    IsCancelled = true;
                }

                return confirmCancel;
            });

            funcCancel();
            if ((Items == null && !IsCancelled))
            {
                Items = await BackgroundSyncService.Instance.GetComponentItems();
                await UpdateSyncList(entity, Items);
            }
            funcCancel();
            if ((BundleKits == null && !IsCancelled))
            {
                BundleKits = await BackgroundSyncService.Instance.GetKits();
                await UpdateSyncList(entity, BundleKits);
            }
            funcCancel();
            if ((BundleKitComponents == null && !IsCancelled))
            {
                BundleKitComponents = await BackgroundSyncService.Instance.GetKitComponents();
                await UpdateSyncList(entity, BundleKitComponents);
            }
            funcCancel();
            if ((ItemAttachments == null && !IsCancelled))
            {
                ItemAttachments = await BackgroundSyncService.Instance.GetItemAttachments();
                await UpdateSyncList(entity, ItemAttachments);
            }
            funcCancel();
            if (BundleKitAttachments == null && !IsCancelled)
            {
                BundleKitAttachments = await BackgroundSyncService.Instance.GetKitAttachments();
                await UpdateSyncList(entity, BundleKitAttachments);
            }
            funcCancel();
            if (ItemAliases == null && !IsCancelled)
            {
                ItemAliases = await BackgroundSyncService.Instance.GetItemAliases();
                await UpdateSyncList(entity, ItemAliases);
            }

            if (IsCancelled)
            {
                return !IsCancelled;
            }

            if (!DataManager.Instance.IsConnectedToIntrenet())
            {
                return true;
            }

            return Items == null || BundleKits == null || BundleKitComponents == null || ItemAttachments == null || BundleKitAttachments == null || ItemAliases == null;
        }

        /// <summary>
        /// To get Inventory Entity data from server
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="manualSync"></param>
        private async Task<bool> GetInventoryEntity(string entity, bool manualSync = false)
        {
            bool IsCancelled = false;

            Func<bool> funcCancel = new Func<bool>(() =>
            {
                if (confirmCancel && !IsCancelled && !manualSync)
                {
                    CancelSyncProcess();
                    IsCancelled = true;
                }

                return confirmCancel;
            });

            funcCancel();
            if (Inventories == null && !IsCancelled)
            {
                Inventories = await BackgroundSyncService.Instance.GetItemInventory();
                await UpdateSyncList(entity, Inventories);
            }
            funcCancel();
            if (InventoryBins == null && !IsCancelled)
            {
                InventoryBins = await BackgroundSyncService.Instance.GetItemInventoryBins();
                await UpdateSyncList(entity, InventoryBins);
            }
            funcCancel();
            if (KitInventories == null && !IsCancelled)
            {
                KitInventories = await BackgroundSyncService.Instance.GetKitInventories();
                await UpdateSyncList(entity, KitInventories);
            }
            funcCancel();
            if (InventoryLocations == null && !IsCancelled)
            {
                InventoryLocations = await BackgroundSyncService.Instance.GetInventoryLocations(true, ConfigurationManager.Instance.Configuration.CompanyID, true);
                // As with companies, the locations flag is only raised when the data is fetched
                // from the Settings screen.
                if (screen == "Settings")
                    talrerio.im.Utility.Constants.IsLocationsSynced = true;
                await UpdateSyncList(entity, InventoryLocations);
            }

            if (IsCancelled)
            {
                return !IsCancelled;
            }

            if (!DataManager.Instance.IsConnectedToIntrenet())
            {
                return true;
            }

            return (Inventories == null || InventoryBins == null || KitInventories == null || InventoryLocations == null);
        }

        /// <summary>
        /// To get Requisitions Entity from Server
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="manualSync"></param>
        private async Task<bool> GetRequistionEntity(string entity, bool manualSync = false)
        {
            bool IsCancelled = false;

            Func<bool> funcCancel = new Func<bool>(() =>
            {
                if (confirmCancel && !IsCancelled && !manualSync)
                {
                    CancelSyncProcess();
                    IsCancelled = true;
                }
                return confirmCancel;
            });

            funcCancel();

            if (Suppliers == null && !IsCancelled)
            {
                Suppliers = await BackgroundSyncService.Instance.GetSuppliers();
                await UpdateSyncList(entity, Suppliers);
            }
            funcCancel();
            if (RestockRequistions == null && !IsCancelled)
            {
                RestockRequistions = await BackgroundSyncService.Instance.GetRestockRequistions();
                await UpdateSyncList(entity, RestockRequistions);
            }
            funcCancel();
            if (RestockRequistionLines == null && !IsCancelled)
            {
                RestockRequistionLines = await BackgroundSyncService.Instance.GetRestockRequistionLines();
                await UpdateSyncList(entity, RestockRequistionLines);
            }
            funcCancel();
            if (TransferRequistions == null && !IsCancelled)
            {
                TransferRequistions = await BackgroundSyncService.Instance.GetTransferRequistions();
                await UpdateSyncList(entity, TransferRequistions);
            }
            funcCancel();
            if (TransferRequistionLines == null && !IsCancelled)
            {
                TransferRequistionLines = await BackgroundSyncService.Instance.GetTransferRequistionLines();
                await UpdateSyncList(entity, TransferRequistionLines);
            }

            if (IsCancelled)
            {
                return !IsCancelled;
            }

            if (!DataManager.Instance.IsConnectedToIntrenet())
            {
                return true;
            }

            return Suppliers == null || RestockRequistions == null || RestockRequistionLines == null || TransferRequistions == null || TransferRequistionLines == null;
        }

        /// <summary>
        /// Advances the matching row's progress by one for each non-null result, then waits 100 ms
        /// so each step shows separately. The entity must match a row's BusinessEntity, because the
        /// result of FirstOrDefault is used without a null check.
        /// </summary>
        private async Task UpdateSyncList(string entity, object data, bool manualSync = false)
        {
            if (data != null)
            {
                SyncTemplateSource.FirstOrDefault(x => x.BusinessEntity == entity).LowerBound += 1;
                await Task.Delay(100);
            }
        }
        
        private async Task FetchApiFromServer(string entityName, bool manualSync = false)
        {
            // Syncing from Settings or later screens turns off quick scan and the Bluetooth scan
            // fob and turns on batch mode. First-time setup leaves these settings as they are.
            if (screen != "InitUserSettings")
            {
                Settings.QuickScan = false;
                Settings.BatchMode = true;
                Settings.BluetoothScanfobEnabled = false;
            }
            // A cancel confirmed between groups stops the remaining groups of a Sync All run;
            // retries pass manualSync and are not stopped.
            if (confirmCancel && !manualSync)
            {
                CancelSyncProcess();
                return;
            }
            var syncTemplateModel = SyncTemplateSource.FirstOrDefault(x => x.BusinessEntity.Equals(entityName));
            if (syncTemplateModel != null)
            {
                // Captured before the fetch, so the saved sync date is the moment the group
                // started downloading.
                DateTime lastSyncDateTime = DateTime.UtcNow;
                bool result = false;
                syncTemplateModel.IsBusy = true;
                if (screen == "Settings")
                    syncTemplateModel.VisibleLastDate = false;
                syncTemplateModel.IsFailed = false;

                switch (entityName)
                {
                    case "System Tables":
                        result = await GetSystemTablesEntity(entityName, manualSync);
                        break;
                    case "Catalog":
                        result = await GetCatalogEntity(entityName, manualSync);
                        break;
                    case "Inventory":
                        result = await GetInventoryEntity(entityName, manualSync);
                        break;
                    case "Requisitions":
                        result = await GetRequistionEntity(entityName, manualSync);
                        break;
                }
                // A cancelled group returns false, so confirmCancel is needed here to avoid
                // recording it as a success; the row keeps the failed state CancelSyncProcess gave
                // it.
                if (confirmCancel && !result && !manualSync)
                {
                    return;
                }

                syncTemplateModel.IsBusy = false;

                if (screen == "Settings")
                    syncTemplateModel.VisibleLastDate = true;

                if (!result)
                {
                    // A retry whose name was removed from ManualSyncList by a cancel returns
                    // without saving a date or marking its row.
                    if (manualSync && !ManualSyncList.Any(x => x == entityName)) return;
                    Constants.SyncType syncType = GetSyncType(entityName);
                    await DataManager.Instance._SettingService.SyncInformationByType(syncType, lastSyncDateTime);

                    if (screen == "Settings")
                    {
                        // A retry shows the back button again, while in a Sync All run it stays as
                        // it was until the whole run ends.
                        ShowBackButton = ShowBackButton || manualSync;
                        SyncButtonText = AppResources.SyncAllTitle;
                        syncTemplateModel.SyncDate = await DataManager.Instance._SettingService.GetLastSyncDate(syncType);
                    }
                }

                // result is true on failure, so the two flags are always opposite once a group has
                // finished.
                syncTemplateModel.IsSuccessFull = !result;
                syncTemplateModel.IsFailed = result;
            }

            // Checked after every group; the run is complete only when all four rows are
            // successful, on whichever call finishes the last one.
            if (SyncTemplateSource.Count(x => x.IsSuccessFull) == SyncTemplateSource.Count)
            {
                // Stores the overall sync date as the start time from SyncAllData, not the finish
                // time.
                await DataManager.Instance._SettingService.SyncInformationByType(talrerio.im.Utility.Constants.SyncType.All, SyncAllStartDateTime);

                if (Convert.ToString(screen) == "Settings")
                {
                    syncAllFlag = 0;
                    ShowBackButton = true;
                    SyncButtonText = AppResources.SyncAllTitle;
                    MessagingCenter.Send(this, "PageHeaderTitleChanged", false);
                }
                else
                {
                    // First-time setup: once everything has been downloaded the user counts as
                    // logged in and the home page is pushed.
                    Settings.IsLoggedIn = true;
                    ConfigurationManager.Instance.Configuration.IsSameUser = true;
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new HomePage(false));
                }
            }
            else if (SyncTemplateSource.Any(x => x.IsFailed) && screen == "Settings")
            {
                syncAllFlag = 0;
                ShowBackButton = true;
                SyncButtonText = AppResources.SyncAllTitle;
                MessagingCenter.Send(this, "PageHeaderTitleChanged", false);
            }
            // Clearing this lets ReTryApi run again after any outcome except an early return.
            manualSyncClicked = false;
        }

        /// <summary>
        /// Reruns one row. LowerBound is reset before the guard, so a tap made while a retry is
        /// already running still zeroes that row's progress.
        /// </summary>
        public async Task ReTryApi(SyncTemplateModel syncTemplate)
        {
            syncTemplate.LowerBound = 0;
            ConfigurationManager.Instance.Configuration.deltaSyncType = talrerio.im.Utility.Constants.DeltaSyncType.Manual;
            if (manualSyncClicked) return;
            manualSyncClicked = true;
            talrerio.im.App.IsManualSyncInProgress = true;
            ShowBackButton = false;
            if (screen == "Settings")
            {
                // On Settings every list is nulled, so this group fetches all of its lists again
                // instead of skipping the ones already held.
                ClearData();
                SyncButtonText = AppResources.PickerCancelLabel;
                MessagingCenter.Send(this, "PageHeaderTitleChanged", true);
            }

            // Adding the name lets FetchApiFromServer save this row's date and keeps
            // CancelSyncProcess from resetting the row.
            ManualSyncList.Add(syncTemplate.BusinessEntity);
            // manualSync true makes the group ignore confirmCancel, so a cancel left over from an
            // earlier run does not stop the retry.
            await FetchApiFromServer(syncTemplate.BusinessEntity, true);
            MessagingCenter.Send(this, "SyncButtonEnable", true);
            await DataManager.Instance.ReIndexing();
            talrerio.im.App.IsManualSyncInProgress = false;
        }

        /// <summary>
        /// Maps a row name to the key its sync date is stored under; any unknown name falls back to
        /// SyncType.All.
        /// </summary>
        private Constants.SyncType GetSyncType(string entityName)
        {
            switch (entityName)
            {
                case "System Tables":
                    return Constants.SyncType.SystemTables;
                case "Catalog":
                    return Constants.SyncType.Catalog;
                case "Inventory":
                    return Constants.SyncType.Inventory;
                case "Requisitions":
                    return Constants.SyncType.Requistions;
                default:
                    return Constants.SyncType.All;
            }
        }
    }
}
