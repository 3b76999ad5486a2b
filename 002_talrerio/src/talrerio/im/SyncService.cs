/*
 * Pulls changed records from a remote delta API into typed lists, page by page, for a sync run.
 * Each fetch method picks a cutoff time and builds a DeltaFetchRequest with a request type and
 * filters. The cutoff is either incremental, from the stored last-sync date, or a fixed 1900 date
 * for a full pull. The method then calls Common.GetHttpResponseSyncApis with the configured token
 * and the GetAppUrl address until a page comes back null or empty. The methods share the
 * LastSyncDateTime field and the configuration object, and in Close delta mode
 * GetLastSyncDateWithReduceTime rewrites newInvLocIDs, which later requests in the same method
 * send as their location filter.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Utility;
using System.Linq;
using System.Collections.Generic;
using talrerio.im.Helpers;
using Newtonsoft.Json;
using QuasaLio.BusinessLayer;
using QuasaLio.BusinessLayer.Entity;
using QuasaLio.BusinessLayer.Helpers;
using Company = QuasaLio.BusinessLayer.Entity.DeltaEntities.Company;
using Supplier = QuasaLio.BusinessLayer.Entity.DeltaEntities.Supplier;
using Users = QuasaLio.BusinessLayer.Entity.DeltaEntities.Users;

namespace talrerio.im
{
    public class SyncService
    {
        /// <summary>
        /// Helper whose GetHttpResponseSyncApis makes every remote call in this class; it returns a
        /// tuple whose Item1 is the page of rows and whose Item2 is an error flag.
        /// </summary>
        Common Utility = new Common();
        /// <summary>
        /// Configuration object taken once, when the instance is created. The methods read Token
        /// and deltaSyncType from it and write newInvLocIDs into it, while CompanyID, UserID and
        /// InvLocIDs are read through ConfigurationManager.Instance.Configuration on each use.
        /// </summary>
        Configuration _configuration = ConfigurationManager.Instance.Configuration;
        /// <summary>
        /// Rows asked for per page by most fetch methods.
        /// </summary>
        private readonly int Pagesize = 10000;
        /// <summary>
        /// Larger page size, sent only by GetReferences and GetReferenceValues.
        /// </summary>
        private readonly int PagesizeForGetReferences = 25000;
        /// <summary>
        /// Cutoff shared by all fetch methods: each one overwrites it before its first request and
        /// reads it while building every page request, so it holds whatever the most recently
        /// started method set.
        /// </summary>
        DateTime LastSyncDateTime;
        static SyncService instance = null;

        /// <summary>
        /// Lock object taken by Instance only while no instance exists yet.
        /// </summary>
        static readonly object padlock = new object();
        /// <summary>
        /// Base address of the delta API, looked up on every access from the configuration entry
        /// for the current Enviroment value rather than cached, so each request reads the current
        /// setting.
        /// </summary>
        private string baseUrl
        {
            get
            {
                return ConfigurationService.Configuration[ConfigurationManager.Instance.Configuration.Enviroment].DeltaAPI;
            }
        }

        public SyncService()
        {

        }

        public static SyncService Instance
        {
            get
            {
                // Double-checked locking: the outer null test skips the lock once the object
                // exists, and the inner test stops a thread that waited on padlock from creating a
                // second one. The constructor is public, so code that calls it directly gets a
                // separate object with its own LastSyncDateTime.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new SyncService();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Finds which of the comma-separated location ids have no inventory stored locally and
        /// records them in _configuration.newInvLocIDs, which it also returns. Example: for "A,B,C"
        /// where only B has stored inventory, the result is "A,C". A null argument throws at Split.
        /// </summary>
        public async Task<string> GetNewLocationsSelected(string invLocIds)
        {
            List<string> newIds = new List<string>();
            string[] inventoryLocationIDsArray = invLocIds.Split(',');
            foreach (var item in inventoryLocationIDsArray)
            {
                Guid idGuid;
                // A piece that does not parse leaves idGuid as Guid.Empty; the lookup then runs on
                // that value, and if it finds nothing the original text is still added as new.
                Guid.TryParse(item, out idGuid);
                // A null result is taken to mean no inventory is stored for this location, which
                // is what makes the id count as new.
                var inventory = await DataManager.Instance.InventoryRepository.Get(x => x.InventoryLocationID == idGuid, 1);
                if (inventory == null)
                {
                    newIds.Add(item);
                }
            }

            // If at least one id is new, only the new ids are kept, joined with commas in their
            // original order.
            if (newIds.Count > 0)
            {
                _configuration.newInvLocIDs = String.Join(",", newIds);
            }
            else
            {
                // With no new ids, the full configured list is stored instead. Close-mode requests
                // then filter on every configured location rather than sending an empty list.
                _configuration.newInvLocIDs = ConfigurationManager.Instance.Configuration.InvLocIDs;
            }

            return _configuration.newInvLocIDs;
        }

        /// <summary>
        /// Returns the stored last-sync date for the given sync type moved back five minutes, which
        /// widens the window to records stamped in the five minutes before the stored time.
        /// Example: a stored 10:00:00 gives a cutoff of 09:55:00. The result is also written to
        /// LastSyncDateTime. Subtract throws ArgumentOutOfRangeException if the stored date is less
        /// than five minutes after DateTime.MinValue.
        /// </summary>
        public async Task<DateTime> GetLastSyncDateWithReduceTime(Constants.SyncType syncType)
        {
            LastSyncDateTime = await DataManager.Instance._SettingService.GetLastSyncDate(syncType);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            if (_configuration.deltaSyncType == Constants.DeltaSyncType.Close)
            {
                // The returned string is discarded; the effect is the new
                // _configuration.newInvLocIDs. It is recomputed on every cutoff read in Close
                // mode, so each fetch method repeats the repository lookups once.
                await GetNewLocationsSelected(ConfigurationManager.Instance.Configuration.InvLocIDs);
            }
            return LastSyncDateTime;
        }
        /// <summary>
        /// Get user list
        /// </summary>
        public async Task<List<Users>> GetUsers()
        {
            // Fetches users changed since the SystemTables cutoff. Each pass asks for pageNumber,
            // keeps a non-empty page and moves on; the first null or empty page ends the loop.
            // Example with Pagesize 10000: page 1 returns 10000 rows, page 2 returns 3500, page 3
            // is empty, so 13500 users come back after three requests.
            bool isNext = true;
            // Stays null until a non-null page arrives, so a null response on page 1 makes the
            // method return null, while an empty first page returns an empty list.
            List<Users> dataBindObj = null;
            int pageNumber = 1;
            // In Close mode this call also recomputes newInvLocIDs, although user requests send no
            // location filter.
            LastSyncDateTime = await GetLastSyncDateWithReduceTime(Constants.SyncType.SystemTables);
            // Overwritten by each response, so only the flag from the last request, the one that
            // ended the loop, counts. When it is set, every row gathered from earlier pages is
            // dropped and null is returned. A null tuple counts as no error.
            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltausers"
                };
                // The GetAppUrl address carries only the request type; company, cutoff, paging and
                // filters travel in postData, which is passed alongside.
                var respnseund = await Utility.GetHttpResponseSyncApis<Users>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = respnseund?.Item2 ?? false;
                var users = respnseund?.Item1;
                // Creating the list here means dataBindObj is non-null whenever AddRange below
                // runs.
                if (users != null && dataBindObj == null) dataBindObj = new List<Users>();
                if (users != null && users.Count > 0)
                {
                    dataBindObj.AddRange(users);
                    // pageNumber grows only on a non-empty page, and a non-empty page always leads
                    // to another request. The loop therefore ends only after one request that
                    // returns no rows or null.
                    pageNumber++;
                }
                isNext = users != null && users.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get Code Type System
        /// </summary>
        public async Task<List<CodeTypeSystem>> GetCodeTypeSystems(string codeType)
        {
            // Same paging as GetUsers with a SystemTables cutoff; the caller's codeType goes out
            // unchanged as typeCodes, an extra filter on the request.
            bool isNext = true;
            List<CodeTypeSystem> dataBindObj = null;
            int pageNumber = 1;
            LastSyncDateTime = await GetLastSyncDateWithReduceTime(Constants.SyncType.SystemTables);
            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltacodetypesystem",
                    typeCodes = codeType
                };
                var respnseund = await Utility.GetHttpResponseSyncApis<CodeTypeSystem>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = respnseund?.Item2 ?? false;
                var codeTypeSystems = respnseund?.Item1;
                if (codeTypeSystems != null && dataBindObj == null) dataBindObj = new List<CodeTypeSystem>();
                if (codeTypeSystems != null && codeTypeSystems.Count > 0)
                {
                    dataBindObj.AddRange(codeTypeSystems);
                    pageNumber++;
                }
                isNext = codeTypeSystems != null && codeTypeSystems.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get Company
        /// </summary>
        public async Task<List<Company>> GetCompanies(bool sendLastSyncDate, Guid companyID, bool hierarchical = true)
        {
            // Companies are always pulled in full. The cutoff is fixed at
            // DateTime.MinValue.AddYears(1899), which is 1 January 1900, with no five-minute
            // shift, and the stored last-sync date is never read, so newInvLocIDs is not refreshed
            // here either. The caller's companyID, not the configured CompanyID, goes into the
            // request with hierarchical and the configured UserID.
            bool isNext = true;
            List<Company> dataBindObj = null;
            int pageNumber = 1;
            LastSyncDateTime = DateTime.MinValue.AddYears(1899);
            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = companyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltacompany",
                    hierarchical = hierarchical,
                    userId = ConfigurationManager.Instance.Configuration.UserID
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<Company>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var companies = responseParsed?.Item1;
                if (companies != null && dataBindObj == null) dataBindObj = new List<Company>();
                if (companies != null && companies.Count > 0)
                {
                    dataBindObj.AddRange(companies);
                    pageNumber++;
                }
                isNext = companies != null && companies.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get References
        /// </summary>
        public async Task<List<Reference>> GetReferences()
        {
            // References use PagesizeForGetReferences and the "lite" request type, with a
            // SystemTables cutoff. Example: 60000 references arrive as pages of 25000, 25000 and
            // 10000, followed by a fourth, empty request that ends the loop.
            bool isNext = true;
            List<Reference> dataBindObj = null;
            int pageNumber = 1;
            LastSyncDateTime = await GetLastSyncDateWithReduceTime(Constants.SyncType.SystemTables);
            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = PagesizeForGetReferences,
                    RequestType = "deltareferenceslite",
                    userId = ConfigurationManager.Instance.Configuration.UserID
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<Reference>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var references = responseParsed?.Item1;
                if (references != null && dataBindObj == null) dataBindObj = new List<Reference>();
                if (references != null && references.Count > 0)
                {
                    dataBindObj.AddRange(references);
                    pageNumber++;
                }
                isNext = references != null && references.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        public async Task<List<Supplier>> GetSuppliers()
        {
            // Suppliers take their cutoff from the Requistions sync date rather than SystemTables,
            // so the window depends on when requisitions were last synced.
            bool isNext = true;
            List<Supplier> dataBindObj = null;
            int pageNumber = 1;
            LastSyncDateTime = await GetLastSyncDateWithReduceTime(Constants.SyncType.Requistions);
            bool IsError = false;


            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltasuppliers"
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<Supplier>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var suppliers = responseParsed?.Item1;
                if (suppliers != null && dataBindObj == null) dataBindObj = new List<Supplier>();
                if (suppliers != null && suppliers.Count > 0)
                {
                    dataBindObj.AddRange(suppliers);
                    pageNumber++;
                }
                isNext = suppliers != null && suppliers.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        public async Task<List<ReferenceValues>> GetReferenceValues()
        {
            bool isNext = true;
            List<ReferenceValues> dataBindObj = null;
            int pageNumber = 1;
            LastSyncDateTime = await GetLastSyncDateWithReduceTime(Constants.SyncType.SystemTables);
            // A second five-minute shift on top of the one in GetLastSyncDateWithReduceTime puts
            // the cutoff ten minutes before the stored SystemTables date: a stored 10:00 gives
            // 09:50.
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = PagesizeForGetReferences,
                    RequestType = "deltareferencevalueslite",
                    userId = ConfigurationManager.Instance.Configuration.UserID
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<ReferenceValues>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var referenceValues = responseParsed?.Item1;
                if (referenceValues != null && dataBindObj == null) dataBindObj = new List<ReferenceValues>();
                if (referenceValues != null && referenceValues.Count > 0)
                {
                    dataBindObj.AddRange(referenceValues);
                    pageNumber++;
                }
                isNext = referenceValues != null && referenceValues.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        public async Task<List<Udf>> GetUDfs()
        {
            bool isNext = true;
            List<Udf> dataBindObj = null;
            int pageNumber = 1;
            LastSyncDateTime = await GetLastSyncDateWithReduceTime(Constants.SyncType.SystemTables);
            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltaudfs"
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<Udf>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var references = responseParsed?.Item1;
                // Here isNext is set before the rows are added. The order changes nothing, since
                // both tests read the same list and nothing between them modifies it.
                isNext = references != null && references.Count > 0;
                if (references != null && dataBindObj == null) dataBindObj = new List<Udf>();
                if (references != null && references.Count > 0)
                {
                    dataBindObj.AddRange(references);
                    pageNumber++;
                }
            } while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get item list
        /// </summary>
        public async Task<List<ComponentItem>> GetItems(bool Hierarchy = true)
        {
            // Close mode fetches items changed since the Catalog sync date; any other mode does a
            // full pull from 1 January 1900. The next line's extra shift applies to both: Close
            // ends up ten minutes before the stored date (10:00 gives 09:50), and the full pull
            // starts at 23:55 on 31 December 1899.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Catalog) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<ComponentItem> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                // The location filter is read after the cutoff call, so in Close mode it is the
                // newInvLocIDs just recomputed by GetLastSyncDateWithReduceTime. That means only
                // locations with no stored inventory, or every configured location if none are
                // new. Other modes send the configured InvLocIDs.
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltaitems",
                    hierarchical = Hierarchy,
                    userId = ConfigurationManager.Instance.Configuration.UserID,
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<ComponentItem>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var items = responseParsed?.Item1;
                if (items != null && dataBindObj == null) dataBindObj = new List<ComponentItem>();
                if (items != null && items.Count > 0)
                {
                    dataBindObj.AddRange(items);
                    pageNumber++;
                }
                isNext = items != null && items.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get Kit components list
        /// </summary>
        public async Task<List<KitComponent>> GetKitComponent(bool hierarchical = false)
        {
            // Same Close-or-full cutoff and location filter as GetItems on the Catalog date. Here
            // hierarchical defaults to false, where GetItems defaults to true, and no UserID is
            // sent.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Catalog) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<KitComponent> dataBindObj = null;
            int pageNumber = 1;
            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltakitcomponents",
                    hierarchical = hierarchical,
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<KitComponent>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var kitComponent = responseParsed?.Item1;
                if (kitComponent != null && dataBindObj == null) dataBindObj = new List<KitComponent>();
                if (kitComponent != null && kitComponent.Count > 0)
                {
                    dataBindObj.AddRange(kitComponent);
                    pageNumber++;
                }
                isNext = kitComponent != null && kitComponent.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get Kit list
        /// </summary>
        public async Task<List<Kit>> GetKit(bool hierarchical = false)
        {
            // Kits follow the GetItems pattern on the Catalog date, with hierarchical defaulting
            // to false and no UserID.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Catalog) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<Kit> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltakits",
                    hierarchical = hierarchical,
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<Kit>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var kit = responseParsed?.Item1;
                if (kit != null && dataBindObj == null) dataBindObj = new List<Kit>();
                if (kit != null && kit.Count > 0)
                {
                    dataBindObj.AddRange(kit);
                    pageNumber++;
                }
                isNext = kit != null && kit.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get Item attachments list
        /// </summary>
        public async Task<List<ItemAttachments>> GetItemAttachments(bool hierarchical = false)
        {
            // Item attachments use the Catalog cutoff and location filter; the request type text
            // is sent exactly as written.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Catalog) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<ItemAttachments> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltaitematachments",
                    hierarchical = hierarchical,
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<ItemAttachments>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var itemAttachments = responseParsed?.Item1;
                if (itemAttachments != null && dataBindObj == null) dataBindObj = new List<ItemAttachments>();
                if (itemAttachments != null && itemAttachments.Count > 0)
                {
                    dataBindObj.AddRange(itemAttachments);
                    pageNumber++;
                }
                isNext = itemAttachments != null && itemAttachments.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get Item attachment
        /// </summary>
        public async Task<List<ItemAttachments>> GetItemAttachmentsWithItemID(Guid itemid, bool hierarchical = false)
        {
            // Looks up one item's attachments with a single request and no paging loop. The cutoff
            // is always 1900 minus five minutes, whatever the delta mode, so attachments of any
            // change date match. A page size of int.MaxValue asks for all rows in page 1.
            LastSyncDateTime = DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));

            // No cutoff call is made here, so in Close mode the location filter is whatever
            // newInvLocIDs the last earlier call stored. The item id goes out as the Guid's
            // standard hyphenated string.
            var postData = new DeltaFetchRequest
            {
                companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                lastSyncDateTime = LastSyncDateTime,
                pageNumber = 1,
                pageSize = int.MaxValue,
                RequestType = "deltaitematachments",
                itemId = Convert.ToString(itemid),
                hierarchical = hierarchical,
                invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
            };
            var responseParsed = await Utility.GetHttpResponseSyncApis<ItemAttachments>(_configuration.Token, GetAppUrl(postData), postData);
            var IsError = responseParsed?.Item2 ?? false;
            var itemAttachments = responseParsed?.Item1;
            // Null comes back on an error flag or a missing list; an empty list is returned as is.
            return itemAttachments != null && !IsError ? itemAttachments : null;
        }

        /// <summary>
        /// Get Kit Attachments list
        /// </summary>
        public async Task<List<KitAttachments>> GetKitAttachments(bool hierarchical = false)
        {
            // Kit attachments use the Catalog cutoff and location filter, as in GetKit.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Catalog) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<KitAttachments> dataBindObj = null;
            int pageNumber = 1;
            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltakitattachments",
                    hierarchical = hierarchical,
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<KitAttachments>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var kitAttachments = responseParsed?.Item1;
                if (kitAttachments != null && dataBindObj == null) dataBindObj = new List<KitAttachments>();
                if (kitAttachments != null && kitAttachments.Count > 0)
                {
                    dataBindObj.AddRange(kitAttachments);
                    pageNumber++;
                }
                isNext = kitAttachments != null && kitAttachments.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        public async Task<List<ItemAlias>> GetItemAlias()
        {
            // Item aliases use the Catalog cutoff and location filter but send neither
            // hierarchical nor UserID.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Catalog) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<ItemAlias> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltaitemalias",
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<ItemAlias>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var itemAlias = responseParsed?.Item1;
                if (itemAlias != null && dataBindObj == null) dataBindObj = new List<ItemAlias>();
                if (itemAlias != null && itemAlias.Count > 0)
                {
                    dataBindObj.AddRange(itemAlias);
                    pageNumber++;
                }
                isNext = itemAlias != null && itemAlias.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }
        public async Task<List<Inventory>> GetInventory()
        {
            // Stock levels take their cutoff from the Inventory sync date in Close mode, the same
            // sync type used by locations, bins and kit inventory below.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Inventory) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<Inventory> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltainventory",
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<Inventory>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var inventory = responseParsed?.Item1;
                if (inventory != null && dataBindObj == null) dataBindObj = new List<Inventory>();
                if (inventory != null && inventory.Count > 0)
                {
                    dataBindObj.AddRange(inventory);
                    pageNumber++;
                }
                isNext = inventory != null && inventory.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get inventory locations
        /// </summary>
        public async Task<List<Location>> GetInventoryLocations(bool sendLastSyncDate, Guid companyID)
        {
            // The caller's sendLastSyncDate, not the delta mode, decides between the incremental
            // Inventory cutoff and a full pull. Either way five more minutes are taken off. When
            // sendLastSyncDate is true and the mode is Close, newInvLocIDs is still recomputed as
            // a side effect.
            LastSyncDateTime = sendLastSyncDate ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Inventory) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<Location> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                // Locations are filtered by the caller's companyID and the configured UserID, with
                // no location filter.
                var postData = new DeltaFetchRequest
                {
                    companyId = companyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltainventorylocations",
                    userId = ConfigurationManager.Instance.Configuration.UserID
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<Location>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var locations = responseParsed?.Item1;
                if (locations != null && dataBindObj == null) dataBindObj = new List<Location>();
                if (locations != null && locations.Count > 0)
                {
                    dataBindObj.AddRange(locations);
                    pageNumber++;
                }
                isNext = locations != null && locations.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        #region InventoryBin
        public async Task<List<InventoryBin>> GetInventoryBin()
        {
            // Per-bin stock uses the Inventory cutoff and location filter, as in GetInventory.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Inventory) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<InventoryBin> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltainventoryatbin",
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<InventoryBin>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var inventoryBins = responseParsed?.Item1;
                if (inventoryBins != null && dataBindObj == null) dataBindObj = new List<InventoryBin>();
                if (inventoryBins != null && inventoryBins.Count > 0)
                {
                    dataBindObj.AddRange(inventoryBins);
                    pageNumber++;
                }
                isNext = inventoryBins != null && inventoryBins.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }
        #endregion

        /// <summary>
        /// Get Kit Inventory
        /// </summary>
        public async Task<List<KitInventory>> GetKitInventory()
        {
            // Kit stock follows the same Inventory cutoff and location filter as GetInventory.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Inventory) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<KitInventory> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltakitinventory",
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<KitInventory>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var kitinventory = responseParsed?.Item1;
                if (kitinventory != null && dataBindObj == null) dataBindObj = new List<KitInventory>();
                if (kitinventory != null && kitinventory.Count > 0)
                {
                    dataBindObj.AddRange(kitinventory);
                    pageNumber++;
                }
                isNext = kitinventory != null && kitinventory.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary> 
        /// Get Requistion
        /// </summary>
        public async Task<List<RestockRequisition>> GetRestockRequistions()
        {
            // Restock requisition headers use the Requistions cutoff. statuses is a
            // comma-separated list asking for both "Released" and "InProgress", while
            // GetRestockRequistionLines asks for "Released" only.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Requistions) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<RestockRequisition> dataBindObj = null;
            int pageNumber = 1;
            bool IsError = false;


            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltarestockrequisitions",
                    statuses = "Released,InProgress",
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<RestockRequisition>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var restockRequisitions = responseParsed?.Item1;
                if (restockRequisitions != null && dataBindObj == null) dataBindObj = new List<RestockRequisition>();
                if (restockRequisitions != null && restockRequisitions.Count > 0)
                {
                    dataBindObj.AddRange(restockRequisitions);
                    pageNumber++;
                }
                isNext = restockRequisitions != null && restockRequisitions.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get Requistion Lines
        /// </summary>
        public async Task<List<RestockRequisitionLine>> GetRestockRequistionLines()
        {
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Requistions) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<RestockRequisitionLine> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                // Lines add the configured UserID and ask only for "Released" lines, so lines of
                // in-progress requisitions fetched by GetRestockRequistions are not requested
                // here.
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltarestockrequisitionitems",
                    statuses = "Released",
                    userId = ConfigurationManager.Instance.Configuration.UserID,
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<RestockRequisitionLine>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var restockRequisitionLines = responseParsed?.Item1;
                if (restockRequisitionLines != null && dataBindObj == null) dataBindObj = new List<RestockRequisitionLine>();
                if (restockRequisitionLines != null && restockRequisitionLines.Count > 0)
                {
                    dataBindObj.AddRange(restockRequisitionLines);
                    pageNumber++;
                }
                isNext = restockRequisitionLines != null && restockRequisitionLines.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get Transfer Requistion Lines
        /// </summary>
        public async Task<List<TransferRequisitionLine>> GetTransferRequistionLines(string transferType)
        {
            // Transfer requisition lines use the Requistions cutoff; the caller's transferType
            // goes into the request unchanged alongside UserID and the location filter.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Requistions) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<TransferRequisitionLine> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltatransferrequisitionitems",
                    transferType = transferType,
                    userId = ConfigurationManager.Instance.Configuration.UserID,
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<TransferRequisitionLine>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var transferRequistionLines = responseParsed?.Item1;
                if (transferRequistionLines != null && dataBindObj == null) dataBindObj = new List<TransferRequisitionLine>();
                if (transferRequistionLines != null && transferRequistionLines.Count > 0)
                {
                    dataBindObj.AddRange(transferRequistionLines);
                    pageNumber++;
                }
                isNext = transferRequistionLines != null && transferRequistionLines.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }

        /// <summary>
        /// Get Transfer Requistions
        /// </summary>
        public async Task<List<TransferRequistion>> GetTransferRequistions(string transferType)
        {
            // Transfer requisition headers take the same cutoff, transferType, UserID and location
            // filter as GetTransferRequistionLines, so calling both with one transferType asks for
            // matching headers and lines.
            LastSyncDateTime = _configuration.deltaSyncType == Constants.DeltaSyncType.Close ? await GetLastSyncDateWithReduceTime(Constants.SyncType.Requistions) : DateTime.MinValue.AddYears(1899);
            LastSyncDateTime = LastSyncDateTime.Subtract(new TimeSpan(0, 5, 0));
            bool isNext = true;
            List<TransferRequistion> dataBindObj = null;
            int pageNumber = 1;

            bool IsError = false;

            do
            {
                var postData = new DeltaFetchRequest
                {
                    companyId = ConfigurationManager.Instance.Configuration.CompanyID,
                    lastSyncDateTime = LastSyncDateTime,
                    pageNumber = pageNumber,
                    pageSize = Pagesize,
                    RequestType = "deltatransferrequisitions",
                    transferType = transferType,
                    userId = ConfigurationManager.Instance.Configuration.UserID,
                    invLocIds = _configuration.deltaSyncType != Constants.DeltaSyncType.Close ? ConfigurationManager.Instance.Configuration.InvLocIDs : _configuration.newInvLocIDs
                };
                var responseParsed = await Utility.GetHttpResponseSyncApis<TransferRequistion>(_configuration.Token, GetAppUrl(postData), postData);
                IsError = responseParsed?.Item2 ?? false;
                var transferRequistion = responseParsed?.Item1;
                if (transferRequistion != null && dataBindObj == null) dataBindObj = new List<TransferRequistion>();
                if (transferRequistion != null && transferRequistion.Count > 0)
                {
                    dataBindObj.AddRange(transferRequistion);
                    pageNumber++;
                }
                isNext = transferRequistion != null && transferRequistion.Count > 0;
            }
            while (isNext);
            return IsError ? null : dataBindObj;
        }
        private string GetQueryString(DeltaFetchRequest postData)
        {
            var baseUri = UriHelper.CombineUri(baseUrl, $"/companies/{postData.companyId}", "/" + postData.RequestType);
            var dtString = postData.lastSyncDateTime.ToString("o");
            var queryStr = $"{baseUri}?lastSyncDateTime={dtString}&";
            var srtNew = UriHelper.GetQueryString(postData);
            var finalUri = queryStr + srtNew;
            return finalUri;
        }

        /// <summary>
        /// Builds the request address from the base address, a companies segment and the request
        /// type, leaving slash joining to UriHelper.CombineUri. The company id is not part of this
        /// path; it reaches the API only through the DeltaFetchRequest passed alongside. Example:
        /// "deltausers" gives the base address followed by the companies segment and "deltausers".
        /// </summary>
        private string GetAppUrl(DeltaFetchRequest postData)
        {
            var apPath = UriHelper.CombineUri(baseUrl, @"/companies/", $"/{postData.RequestType}");
            return apPath;
        }
    }
}
