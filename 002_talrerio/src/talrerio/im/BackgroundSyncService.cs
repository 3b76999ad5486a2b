/*
 * Pulls master and transactional data from SyncService into the local repositories held by
 * DataManager, and keeps the app configuration's company and location choices consistent with what
 * was stored. SyncDataFromServer runs one fixed sequence: code types, companies, users,
 * references, reference values and UDFs, then inventory, restock and transfer data, and finally
 * records sync information using a timestamp taken at the start. Most Get methods follow one
 * pattern: fetch, collapse duplicate IDs, delete records flagged as deleted (with children), strip
 * them from the list, and save the rest. Shared state is the SyncInprogress flag, which blocks
 * overlapping runs, and the configuration objects that the company and location methods read and
 * write. Access goes through the lazily created Instance singleton.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.Extensions;
using QuasaLio.Sync.DAL;
using talrerio.im.Db_Entity;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Reference = QuasaLio.BusinessLayer.Entity.DeltaEntities.Reference;
using Udf = QuasaLio.BusinessLayer.Entity.DeltaEntities.Udf;
using Location = QuasaLio.BusinessLayer.Entity.DeltaEntities.Location;
using ComponentItem = QuasaLio.BusinessLayer.Entity.DeltaEntities.ComponentItem;
using Supplier = QuasaLio.BusinessLayer.Entity.DeltaEntities.Supplier;
using ItemAlias = QuasaLio.BusinessLayer.Entity.DeltaEntities.ItemAlias;
using Inventory = QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory;
using InventoryBin = QuasaLio.BusinessLayer.Entity.DeltaEntities.InventoryBin;
using ItemAttachments = QuasaLio.BusinessLayer.Entity.DeltaEntities.ItemAttachments;
using Users = QuasaLio.BusinessLayer.Entity.DeltaEntities.Users;

namespace talrerio.im
{

    public class BackgroundSyncService
    {
        /// <summary>
        /// Obtained once, when the instance is built, and then read and written by
        /// SaveCompaniesInConfigurations and SaveLocationsInConfigurations for the life of the
        /// singleton.
        /// </summary>
        private talrerio.im.Entity.Configuration _configuration = ConfigurationManager.GetCurrentAppConfigration();
        /// <summary>
        /// Used only for GetSortedFilteredLocationList when the configuration's location list is
        /// rebuilt.
        /// </summary>
        private Common _utility = new Common();

        /// <summary>
        /// Method to set the alarm for the background sync
        /// </summary>
        public void SetAlarmForBackgroundService()
        {
            // Nothing is scheduled here: the message goes out through Xamarin MessagingCenter with
            // this instance as sender and true as argument, and only subscribers to
            // "SetAlarmSyncService" act on it.
            MessagingCenter.Send(this, "SetAlarmSyncService", true);
        }

        /// <summary>
        /// Backing field for Instance, created on first access and kept for the rest of the
        /// process.
        /// </summary>
        private static BackgroundSyncService instance = null;
        private static readonly object padlock = new object();
        public static BackgroundSyncService Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both saw null from each creating an instance.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new BackgroundSyncService();
                        }
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// While true, further calls to SyncDataFromServer return at once without syncing. They are
        /// not queued, so a request made during a run is simply dropped.
        /// </summary>
        private bool SyncInprogress = false;

        /// <summary>
        /// The sync below run as the given delta sync type over the given inventory locations
        /// (the periodic sync passes Manual and the configured locations).
        /// </summary>
        public Task SyncDataFromServer(Constants.DeltaSyncType deltaSyncType, string invLocIds)
        {
            // The type and locations are written into the shared configuration rather than passed
            // along, so they remain set after this run ends. They are written even when the run
            // below returns early because another run is active.
            ConfigurationManager.Instance.Configuration.deltaSyncType = deltaSyncType;
            ConfigurationManager.Instance.Configuration.InvLocIDs = invLocIds;
            return SyncDataFromServer();
        }

        public async Task SyncDataFromServer()
        {

            // A run is skipped when one is already active or no user is set in the configuration.
            // The returned task completes without doing anything.
            if (SyncInprogress || ConfigurationManager.Instance.Configuration.UserDetails == null)
                return;

            SyncInprogress = true;
            try
            {
            // The timestamp is taken before any fetch, not when the run finishes. It is handed to
            // SyncInformationByType only after every step below has completed.
            DateTime lastSyncDateTime = DateTime.UtcNow;

            // All the code type names go to the service as one comma-separated string. Code types
            // are synced first because GetTransferRequistions later looks up requisition status
            // codes in the code type repository.
            await GetCodeTypeSystem("inventoryLocationtype,UOMOthersCode,InventoryType,AttachmentType,LocationType,RequisitionStateType,InventoryTransactionType,TransferRequisitionTransactionType,RestockRequisitionTransactionItemType,ReplenishmentMethodType,RequisitionType,PaymentType,FrameworkObjects,BusinessObjects,SupplierType,CurrencyCode,InventoryStatus,TransactionState,TransactionObjects,OperationType,UOMWeightCode,UOMLengthCode,UOMVolumeCode");
            // The parent company is passed with saveCompanyInconfig false, so this run stores
            // companies but leaves the configuration's company list and current company untouched.
            await GetCompanies(true, ConfigurationManager.Instance.Configuration.ParentCompanyId, false);
            await GetUsers();
            await GetReferences();
            await GetReferenceValues();
            await GetUdfs();


            // Each step is awaited in turn, so the steps run strictly one after another. An
            // exception in any step skips the remaining steps and the sync-information update,
            // while the finally block still clears the flag.
            await GetInventoryData();
            await GetRestockReqData();
            await GetTransferReqData();

            // Reached only when every earlier step succeeded, so a failed run leaves the recorded
            // sync information as it was.
            await DataManager.Instance._SettingService.SyncInformationByType(Constants.SyncType.All, lastSyncDateTime);

            }
            finally
            {
                // The flag is cleared when the run ends, whether every step completed or one failed.
                SyncInprogress = false;
            }

        }



        /// <summary>
        /// Method to Sync restock Requisition Data
        /// </summary>
        public async Task GetRestockReqData()
        {
            // Suppliers are stored before the restock requisitions and their lines.
            await GetSuppliers();
            await GetRestockRequistions();
            await GetRestockRequistionLines();
        }

        /// <summary>
        /// Method to Sync Transfer Requisition Data
        /// </summary>
        public async Task GetTransferReqData()
        {
            
            // Requisition headers are stored before their lines.
            await GetTransferRequistions();
            await GetTransferRequistionLines();
        }

        /// <summary>
        /// Method to Sync Components,Items,kits,kit components,attachments,aliases,inventory,bins,locations
        /// </summary>
        public async Task GetInventoryData()
        {
            // Items and kits come first, then their components, attachments, aliases and inventory
            // records. Locations come last.
            await GetComponentItems();
            await GetKits();
            await GetKitComponents();
            await GetItemAttachments();
            await GetKitAttachments();
            await GetItemAliases();
            await GetItemInventory();
            await GetItemInventoryBins();
            await GetKitInventories();
            // The company ID is read from the configuration at call time, and saveLocations is
            // true, so the configuration's location lists and default location are refreshed as
            // well.
            await GetInventoryLocations(true, ConfigurationManager.Instance.Configuration.CompanyID, true);
        }

        /// <summary>
        /// Method to Sync All Users
        /// </summary>
        public async Task<List<Users>> GetUsers()
        {
            // Shared pattern: duplicate IDs collapse to one record, flagged-deleted records are
            // removed from the local store together with their children and then dropped from the
            // list, and only live records are saved. For example, a response A, A, B(deleted)
            // becomes A, B; B is deleted and only A is saved. The method returns that reduced
            // list, or null when the service returned null, in which case nothing is touched.
            var users = await SyncService.Instance.GetUsers();
            if (users != null)
            {
                users = users.DistinctBy(x => x.ID).ToList();
                var deleteData = users.Where(x => x.IsDeleted).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.UserRepository.DeleteAllWithChildren(deleteData);
                    users.RemoveAll(x => x.IsDeleted);
                }
                await DataManager.Instance.UserRepository.Save(users);
            }
            return users;
        }

        /// <summary>
        ///  Method to Sync code type Systems
        /// </summary>
        public async Task<List<CodeTypeSystem>> GetCodeTypeSystem(string codeType)
        {
            // Follows the same dedupe, delete and save pattern as GetUsers, but only for the code
            // types named in the argument.
            var codeTypeSystems = await SyncService.Instance.GetCodeTypeSystems(codeType);
            if (codeTypeSystems != null)
            {
                codeTypeSystems = codeTypeSystems.DistinctBy(x => x.ID).ToList();
                var deleteData = codeTypeSystems.Where(x => x.IsDeleted).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.CodeTypeSystemRepository.DeleteAllWithChildren(deleteData);
                    codeTypeSystems.RemoveAll(x => x.IsDeleted);
                }
                await DataManager.Instance.CodeTypeSystemRepository.Save(codeTypeSystems);
            }
            return codeTypeSystems;
        }

        /// <summary>
        /// Method to Sync Companies
        /// </summary>
        public async Task<List<QuasaLio.BusinessLayer.Entity.DeltaEntities.Company>> GetCompanies(bool sendLastSynDate, Guid companyID, bool saveCompanyInconfig)
        {
            // The service always receives true as its third argument. saveCompanyInconfig controls
            // only whether the configuration is refreshed after the save.
            var companies = await SyncService.Instance.GetCompanies(sendLastSynDate, companyID, true);
            if (companies != null)
            {
                companies = companies.DistinctBy(x => x.ID).ToList();
                var deleteData = companies.Where(x => x.IsDeleted).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.CompanyRepository.DeleteAllWithChildren(deleteData);
                    companies.RemoveAll(x => x.IsDeleted);
                }
                await DataManager.Instance.CompanyRepository.Save(companies);
                // Runs only when companies were returned and stored. A null response leaves the
                // configuration as it was.
                if (saveCompanyInconfig)
                    await SaveCompaniesInConfigurations();
            }
            return companies;
        }

        /// <summary>
        /// Method to Save Companies In Configurations file
        /// </summary>
        public async Task SaveCompaniesInConfigurations()
        {
            // Rebuilds the configuration's company list from the stored companies under the parent
            // company's hierarchy, sorted by name.
            var result = await DataManager.Instance._dAL2SALConverterDelta?.DAL2SALCompaniesBasedOnHierarchy(ConfigurationManager.Instance.Configuration.ParentCompanyId);
            List<talrerio.im.Entity.Company> company = result.Company?.OrderBy(x => x._Name).ToList();
            ConfigurationManager.Instance.Configuration.Companies = company;
            // When the user is not the same as before, the current company is reset to the parent
            // company, in both the configuration and Settings.CurrentCompany, and sync is pointed
            // at the same company.
            if (!ConfigurationManager.Instance.Configuration.IsSameUser)
            {
                var comp = company?.FirstOrDefault(x => x.ID == ConfigurationManager.Instance.Configuration.ParentCompanyId);
                if (comp != null)
                {
                    ConfigurationManager.Instance.Configuration.CurrentCompany = Settings.CurrentCompany = comp._Mnemonic;
                    ConfigurationManager.Instance.Configuration.CompanyID = comp.ID;
                    ConfigurationManager.Instance.Configuration.SyncCompanyID = ConfigurationManager.Instance.Configuration.CompanyID;
                }
            }
            // Called before the checks below write CurrentCompany and CompanyID into
            // TampConfigration.Instance.configration.
            TampConfigration.Instance.Cloan();
            // If the current company's mnemonic is not in the list (compared case-insensitively
            // with the current culture), the first listed company is selected instead. For
            // example, with companies "A1" and "B2" and current company "c3", the selection
            // switches to "A1". The same choice is mirrored into TampConfigration and
            // SyncCompanyID.
            if (ConfigurationManager.Instance.Configuration.Companies != null && ConfigurationManager.Instance.Configuration.Companies.Count > 0)
            {
                if (!_configuration.Companies.Any(c => string.Equals(c._Mnemonic, _configuration.CurrentCompany, StringComparison.CurrentCultureIgnoreCase)))
                {
                    _configuration.CurrentCompany = _configuration.Companies.FirstOrDefault()._Mnemonic;
                    _configuration.CompanyID = _configuration.Companies.FirstOrDefault().ID;
                    ConfigurationManager.Instance.Configuration.IsUserLoggedIn = _configuration.IsUserLoggedIn = true;
                    TampConfigration.Instance.configration.CurrentCompany = _configuration.CurrentCompany;
                    TampConfigration.Instance.configration.CompanyID = _configuration.CompanyID;
                    ConfigurationManager.Instance.Configuration.SyncCompanyID = ConfigurationManager.Instance.Configuration.CompanyID;
                }
                else
                {
                    // This lookup compares Settings.CurrentCompany with an exact ==, unlike the
                    // case-insensitive test above. A mnemonic that matches only when case is
                    // ignored therefore reaches this branch and finds nothing, which leaves
                    // CompanyID unchanged. The user is marked as logged in either way.
                    var currentComp = _configuration.Companies.FirstOrDefault(x => x._Mnemonic == Settings.CurrentCompany);
                    if (currentComp != null)
                    {
                        _configuration.CompanyID = currentComp.ID;
                        _configuration.CurrentCompany = currentComp._Mnemonic;
                        TampConfigration.Instance.configration.CurrentCompany = _configuration.CurrentCompany;
                        TampConfigration.Instance.configration.CompanyID = _configuration.CompanyID;
                        ConfigurationManager.Instance.Configuration.SyncCompanyID = ConfigurationManager.Instance.Configuration.CompanyID;
                    }
                    ConfigurationManager.Instance.Configuration.IsUserLoggedIn = _configuration.IsUserLoggedIn = true;
                }
            }
        }

        /// <summary>
        /// Method to Sync All Suppliers
        /// </summary>
        public async Task<List<Supplier>> GetSuppliers()
        {
            // There is no deletion step here: every distinct record returned is saved.
            var suppliers = await SyncService.Instance.GetSuppliers();
            if (suppliers != null)
            {
                suppliers = suppliers.DistinctBy(x => x.ID).ToList();
                await DataManager.Instance.SupplierRepository.Save(suppliers);
            }
            return suppliers;
        }

        /// <summary>
        /// Method to Sync All References
        /// </summary>
        public async Task<List<Reference>> GetReferences()
        {
            // The whole table is replaced: existing rows are cleared, and the fetched references,
            // deduplicated by Identity rather than ID, are saved. DataManager.GetReferences is
            // awaited after the new rows are stored. A null response leaves the table untouched.
            var references = await SyncService.Instance.GetReferences();
            if (references != null)
            {
                await DataManager.Instance.ReferenceRepository.DeleteAllFromTable();
                references = references.DistinctBy(m => m.Identity).ToList();
                await DataManager.Instance.ReferenceRepository.Save(references);
                await DataManager.Instance.GetReferences();
            }
            return references;
        }

        /// <summary>
        /// Method to Sync All Reference Values
        /// </summary>
        public async Task<List<ReferenceValues>> GetReferenceValues()
        {
            var refernceValues = await SyncService.Instance.GetReferenceValues();
            if (refernceValues != null)
            {
                // Replaces the table the same way as GetReferences, keyed by Identity. It awaits
                // DataManager.GetReferences afterwards too, rather than a values-specific call.
                await DataManager.Instance.ReferenceValuesRepository.DeleteAllFromTable();
                refernceValues = refernceValues.DistinctBy(x => x.Identity).ToList();
                await DataManager.Instance.ReferenceValuesRepository.Save(refernceValues);
                await DataManager.Instance.GetReferences();
            }
            return refernceValues;
        }

        /// <summary>
        /// Method to Sync All UDFs
        /// </summary>
        public async Task<List<Udf>> GetUdfs()
        {
            var udfs = await SyncService.Instance.GetUDfs();
            if (udfs != null)
            {
                // A deleted UDF is recognised by having a DeleteDate, not by an IsDeleted flag.
                // Here the deleted records are split off before deduplication, so repeated IDs
                // among them are all passed to the delete call. DataManager.GetUdfs is awaited
                // after the save.
                var deleteData = udfs.Where(x => x.DeleteDate.HasValue).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.UdfRepository.DeleteAllWithChildren(deleteData);
                    udfs.RemoveAll(x => x.DeleteDate.HasValue);
                }
                udfs = udfs.DistinctBy(x => x.ID).ToList();
                await DataManager.Instance.UdfRepository.Save(udfs);
                await DataManager.Instance.GetUdfs();
            }
            return udfs;
        }

        /// <summary>
        /// Method to Sync All ComponentItems
        /// </summary>
        public async Task<List<ComponentItem>> GetComponentItems()
        {
            // Items are fetched with true as the service argument and pass through the usual
            // dedupe, delete and save pattern.
            var items = await SyncService.Instance.GetItems(true);
            if (items != null)
            {
                items = items.DistinctBy(x => x.ID).ToList();
                var deleteData = items.Where(x => x.IsDeleted).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.ComponentItemRepository.DeleteAllWithChildren(deleteData);
                    items.RemoveAll(x => x.IsDeleted);
                }
                await DataManager.Instance.ComponentItemRepository.Save(items);
            }
            return items;
        }

        /// <summary>
        /// Method to Sync All Kit Components
        /// </summary>
        public async Task<List<KitComponent>> GetKitComponents()
        {
            // Like UDFs, kit components count as deleted when DeleteDate has a value. They are
            // fetched with false as the service argument.
            var kitscomponents = await SyncService.Instance.GetKitComponent(false);
            if (kitscomponents != null)
            {
                kitscomponents = kitscomponents.DistinctBy(x => x.ID).ToList();
                var deleteData = kitscomponents.Where(x => x.DeleteDate.HasValue).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                     await DataManager.Instance.KitComponentRepository.DeleteAllWithChildren(deleteData);
                    kitscomponents.RemoveAll(x => x.DeleteDate.HasValue);
                }
                await DataManager.Instance.KitComponentRepository.Save(kitscomponents);
            }
            return kitscomponents;
        }

        /// <summary>
        /// Method to Sync All Kits
        /// </summary>
        public async Task<List<Kit>> GetKits()
        {
            // Kits are deduplicated and saved with no deletion step.
            var kits = await SyncService.Instance.GetKit(false);
            if (kits != null)
            {
                kits = kits.DistinctBy(x => x.ID).ToList();
                await DataManager.Instance.KitRepository.Save(kits);
            }
            return kits;
        }

        /// <summary>
        /// Method to Sync ItemAttachments
        /// </summary>
        public async Task<List<ItemAttachments>> GetItemAttachments()
        {
            // Follows the IsDeleted-based pattern, covering every item attachment the service
            // returns.
            var attachments = await SyncService.Instance.GetItemAttachments(true);
            if (attachments != null)
            {
                attachments = attachments.DistinctBy(x => x.ID).ToList();
                var deleteData = attachments.Where(x => x.IsDeleted).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.ItemAttachmentRepository.DeleteAllWithChildren(deleteData);
                    attachments.RemoveAll(x => x.IsDeleted);
                }
                await DataManager.Instance.ItemAttachmentRepository.Save(attachments);
            }
            return attachments;
        }

        /// <summary>
        /// Method to Sync the ItemAttachments of one item
        /// </summary>
        public async Task<List<ItemAttachments>> GetItemAttachmentsWithItemID(Guid itemID)
        {
            // The attachments of a single item are deduplicated and handed to
            // UpdateItemAttachmentWithItemID together with that item's ID. No deletion filtering
            // happens here, so flagged records reach the repository as received. The sync run in
            // this class does not call this method.
            var attachments = await SyncService.Instance.GetItemAttachmentsWithItemID(itemID, true);
            if (attachments != null)
            {
                attachments = attachments.DistinctBy(x => x.ID).ToList();
                await DataManager.Instance.ItemAttachmentRepository.UpdateItemAttachmentWithItemID(attachments, itemID);
            }
            return attachments;
        }

        /// <summary>
        /// Method to Sync KitAttachments
        /// </summary>
        public async Task<List<KitAttachments>> GetKitAttachments()
        {
            // Kit attachments are deduplicated and saved with no deletion step.
            var kitAttachments = await SyncService.Instance.GetKitAttachments(false);
            if (kitAttachments != null)
            {
                kitAttachments = kitAttachments.DistinctBy(x => x.ID).ToList();
                await DataManager.Instance.KitAttachmentsRespository.Save(kitAttachments);
            }
            return kitAttachments;
        }

        /// <summary>
        /// Method to Sync ItemAliases
        /// </summary>
        public async Task<List<ItemAlias>> GetItemAliases()
        {
            // Item aliases follow the IsDeleted-based delete and save pattern.
            var aliases = await SyncService.Instance.GetItemAlias();
            if (aliases != null)
            {
                aliases = aliases.DistinctBy(x => x.ID).ToList();
                var deleteData = aliases.Where(x => x.IsDeleted).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.ItemAliasRepository.DeleteAllWithChildren(deleteData);
                    aliases.RemoveAll(x => x.IsDeleted);
                }
                await DataManager.Instance.ItemAliasRepository.Save(aliases);
            }
            return aliases;
        }

        /// <summary>
        /// Method to Sync ItemInventory
        /// </summary>
        public async Task<List<Inventory>> GetItemInventory()
        {
            // Inventory records follow the same pattern. Bins and kit inventory are handled
            // separately below.
            var inventory = await SyncService.Instance.GetInventory();
            if (inventory != null)
            {
                inventory = inventory.DistinctBy(x => x.ID).ToList();
                var deleteData = inventory.Where(x => x.IsDeleted).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.InventoryRepository.DeleteAllWithChildren(deleteData);
                    inventory.RemoveAll(x => x.IsDeleted);
                }
                await DataManager.Instance.InventoryRepository.Save(inventory);
            }
            return inventory;
        }

        /// <summary>
        /// Inventory bins are deduplicated and saved as received, with no deletion step.
        /// </summary>
        public async Task<List<InventoryBin>> GetItemInventoryBins()
        {
            var inventoryBins = await SyncService.Instance.GetInventoryBin();
            if (inventoryBins != null)
            {
                inventoryBins = inventoryBins.DistinctBy(x => x.ID).ToList();
                await DataManager.Instance.InventoryBinRepository.Save(inventoryBins);
            }
            return inventoryBins;
        }

        /// <summary>
        /// Kit inventory records are deduplicated and saved as received, with no deletion step.
        /// </summary>
        public async Task<List<KitInventory>> GetKitInventories()
        {
            var kitInventory = await SyncService.Instance.GetKitInventory();
            if (kitInventory != null)
            {
                kitInventory = kitInventory.DistinctBy(x => x.ID).ToList();
                await DataManager.Instance.KitInventoryRepository.Save(kitInventory);
            }
            return kitInventory;
        }

        /// <summary>
        /// Method to Sync All Inventory Locations
        /// </summary>
        public async Task<List<Location>> GetInventoryLocations(bool sendLastSyncDate, Guid companyID, bool saveLocations = true)
        {
            // Deleted locations are removed from the store even when saveLocations is false. In
            // that case the live locations are only returned: neither the repository nor the
            // configuration receives them.
            var locations = await SyncService.Instance.GetInventoryLocations(sendLastSyncDate, companyID);
            if (locations != null)
            {
                locations = locations.DistinctBy(x => x.ID).ToList();
                var deleteData = locations.Where(x => x.IsDeleted).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.LocationRepository.DeleteAllWithChildren(deleteData);
                    locations.RemoveAll(x => x.IsDeleted);
                }

                if (saveLocations)
                    await SaveLocationsInDb(locations);
            }
            return locations;
        }

        /// <summary>
        /// The repository save comes before the configuration update, and it stores every live
        /// location, restricted ones included.
        /// </summary>
        public async Task SaveLocationsInDb(List<Location> locations)
        {
            await DataManager.Instance.LocationRepository.Save(locations);
            await SaveLocationsInConfigurations(locations);
        }


        /// <summary>
        /// The restricted filter applies only to the list used for the configuration. The
        /// repository already holds the restricted locations saved by SaveLocationsInDb.
        /// </summary>
        public async Task SaveLocationsInConfigurations(List<Location> locations)
        {
            // Restricted locations are not included in the location list
            locations = locations.Where(x => !x.Restricted).ToList();
            // Converts the location entities into the configuration's location type. A null result
            // leaves both location lists null.
            Locs locs = await DataManager.Instance._dAL2SALConverterDelta?.DAL2SALLocs(locations);

            // AllLocationsList keeps the full converted list. LocationList starts as that same
            // list and is replaced by the sorted, filtered version whenever that version is not
            // null.
            _configuration.AllLocationsList = locs?.Loc;
            _configuration.LocationList = locs?.Loc;
            var loc = _utility.GetSortedFilteredLocationList(locs?.Loc);
            if (loc != null)
            {
                _configuration.LocationList = loc;
            }

            // If the default location is not in the list (compared case-insensitively), the first
            // entry becomes the default and is also written to Settings.CurrentLocation. For
            // example, with list WH1, WH2: a default of "wh1" is kept, while a default of "X"
            // becomes "WH1".
            if (_configuration.LocationList != null && _configuration.LocationList != null && _configuration.LocationList.Count > 0)
            {
                if (!_configuration.LocationList.Any(l => string.Equals(l._Mnemonic, _configuration.DefaultLocation, StringComparison.CurrentCultureIgnoreCase)))
                {
                    Settings.CurrentLocation = _configuration.DefaultLocation = _configuration.LocationList.FirstOrDefault()._Mnemonic;
                }
            }
            #region
            // For a different user, the first listed location is forced whenever
            // Common.CheckIfLocationsExists returns true, overriding the fallback above.
            if (!_configuration.IsSameUser)
            {
                if (Common.CheckIfLocationsExists(_configuration))
                {
                    if (_configuration.LocationList != null && _configuration.LocationList.Count > 0)
                        Settings.CurrentLocation = _configuration.DefaultLocation = _configuration.LocationList[0]._Mnemonic;
                }
            }
            // A session mnemonic, when present, overrides both earlier choices. The final
            // precedence is session, then the new-user reset, then the missing-default fallback.
            Session session = await DataManager.Instance.UserLoginSession();
            if (session?.Mnemonic != null)
            {
                Settings.CurrentLocation = _configuration.DefaultLocation = session.Mnemonic;
            }
            #endregion
        }

        public async Task<List<RestockRequisition>> GetRestockRequistions()
        {
            // Restock requisitions follow the IsDeleted-based delete and save pattern. Suppliers
            // were saved just before them in GetRestockReqData.
            var requisitions = await SyncService.Instance.GetRestockRequistions();
            if (requisitions != null)
            {
                requisitions = requisitions.DistinctBy(x => x.ID).ToList();
                var deleteData = requisitions.Where(x => x.IsDeleted).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.RestockRequisitionRepository.DeleteAllWithChildren(deleteData);
                    requisitions.RemoveAll(x => x.IsDeleted);
                }
                await DataManager.Instance.RestockRequisitionRepository.Save(requisitions);
            }
            return requisitions;
        }

        public async Task<List<RestockRequisitionLine>> GetRestockRequistionLines()
        {
            // Lines are saved exactly as received, with no deduplication or deletion step.
            var requisitionLines = await SyncService.Instance.GetRestockRequistionLines();
            if (requisitionLines != null)
            {
                await DataManager.Instance.RestockRequisitionLineRepository.Save(requisitionLines);
            }
            return requisitionLines;
        }

        public async Task<List<TransferRequistion>> GetTransferRequistions()
        {


            // Both directions are fetched every time. When the inbound call returns null, the
            // outbound results are discarded and null is returned. Otherwise the outbound results
            // are appended, and deduplication merges requisitions that appear in both: inbound R1,
            // R2 plus outbound R2, R3 gives R1, R2, R3.
            var requisitions = await SyncService.Instance.GetTransferRequistions("Inbound");
            var outboundrequisitions = await SyncService.Instance.GetTransferRequistions("Outbound");
            if (requisitions != null)
            {
                if (outboundrequisitions != null)
                {
                    requisitions?.AddRange(outboundrequisitions);
                }
                requisitions = requisitions.DistinctBy(x => x.ID).ToList();
                var deleteData = requisitions.Where(x => x.IsDeleted).ToList();
                if (deleteData != null && deleteData.Count() > 0)
                {
                    await DataManager.Instance.TransferRequistionRepository.DeleteAllWithChildren(deleteData);
                    requisitions.RemoveAll(x => x.IsDeleted);
                }

                // Each requisition triggers one repository lookup of its StatusID among the stored
                // code types, which is why code types are synced first. When no code matches,
                // current_state keeps the value received from the server.
                foreach (var req in requisitions)
                {
                    var currentStateOfReq = await DataManager.Instance.CodeTypeSystemRepository.Get(x => x.ID == req.StatusID);
                    if (currentStateOfReq != null)
                        req.current_state = currentStateOfReq.Code;
                }

                await DataManager.Instance.TransferRequistionRepository.Save(requisitions);
            }
            return requisitions;
        }

        public async Task<List<TransferRequisitionLine>> GetTransferRequistionLines()
        {
            // Inbound and outbound lines are merged and deduplicated the same way as the headers.
            // If the inbound call returns null, nothing is saved. Lines have no deletion step.
            var requisitionLines = await SyncService.Instance.GetTransferRequistionLines("Inbound");
            var outBoundrequisitionLines = await SyncService.Instance.GetTransferRequistionLines("Outbound");
            if (requisitionLines != null)
            {
                if (outBoundrequisitionLines != null)
                {
                    requisitionLines?.AddRange(outBoundrequisitionLines);
                }
                requisitionLines = requisitionLines.DistinctBy(x => x.ID).ToList();
                
                await DataManager.Instance.TransferRequistionLineRespository.Save(requisitionLines);
            }
            return requisitionLines;
        }
    }
}
