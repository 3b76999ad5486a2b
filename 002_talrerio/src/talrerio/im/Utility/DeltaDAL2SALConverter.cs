/*
 * Converts locally stored records into the service-layer entity objects the app displays and
 * sends. Some methods query the DataManager.Instance repositories themselves (companies, code
 * types, item detail with per-location inventory, bins and kits). The rest map lists the caller
 * has already loaded: requisition models, flat item rows joined with suppliers or aliases, users,
 * UDF and reference definitions, and queued transaction details for issues, returns,
 * replenishment, cycle counts and requisition posts. The only instance state is the configuration
 * captured at construction, which supplies the company mnemonic for locations and the default
 * location for outbound transfers. Several methods return null when handed a null list, and
 * DAL2SALLocs and DAL2SALItemInfo reuse DAL2SALCodeType and RoundOffSring respectively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using Xamarin.Forms;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using Constants = talrerio.im.Utility.Constants;
using BusinessLayer = QuasaLio.BusinessLayer;

namespace talrerio.im.Utility
{
    public class DeltaDAL2SALConverter
    {
        /// <summary>
        /// Read once by the field initializer when the converter is created. If
        /// ConfigurationManager later exposes a different Configuration object, this instance keeps
        /// the reference it captured, while changes made to that same object are still seen when
        /// CurrentCompany or DefaultLocation is read.
        /// </summary>
        private Entity.Configuration _configuration = ConfigurationManager.Instance.Configuration;

        public DeltaDAL2SALConverter() { }

        /// <summary>
        /// Looks up the company by ID and returns it together with every company whose hierarchy
        /// string extends it; when the ID matches nothing, it returns the same set that
        /// DAL2SALCompanies returns. Only name, mnemonic, ID and IsAccessible are carried over.
        /// </summary>
        public async Task<talrerio.im.Entity.Companies> DAL2SALCompaniesBasedOnHierarchy(Guid companyID)
        {
            var dbCompany = await DataManager.Instance.CompanyRepository.Get(x => x.ID == companyID);
            var dbCompanies = new List<BusinessLayer.Entity.DeltaEntities.Company>();

            if (dbCompany != null)
            {
                // A prefix match on the stored Hierarchy string, so it includes the company
                // itself: with a hierarchy of "01", rows "01", "0103" and "010305" match, while
                // "02" does not. The comparison uses the current culture rather than ordinal
                // rules.
                dbCompanies = await DataManager.Instance.CompanyRepository.GetAllWithChildren(x =>
                    x.Hierarchy.StartsWith(dbCompany.Hierarchy, StringComparison.CurrentCulture));
            }
            else
            {
                // Fallback when companyID is unknown: the same Get(1) call used by
                // DAL2SALCompanies, so callers get a list either way.
                dbCompanies = await DataManager.Instance.CompanyRepository.Get(1);
            }

            var companies = new talrerio.im.Entity.Companies { Company = new List<talrerio.im.Entity.Company>() };
            foreach (var c in dbCompanies)
            {
                var company = new talrerio.im.Entity.Company
                {
                    _Name = c.Name,
                    _Mnemonic = c.Mnemonic,
                    ID = c.ID,
                    IsAccessible = c.IsAccessible
                };
                companies.Company.Add(company);
            }

            return companies;
        }

        /// <summary>
        /// Same mapping as the hierarchy method's fallback path, except IsAccessible is not copied
        /// and keeps the entity's default value.
        /// </summary>
        public async Task<talrerio.im.Entity.Companies> DAL2SALCompanies()
        {
            var dbCompanies = await DataManager.Instance.CompanyRepository.Get(1);
            var companies = new talrerio.im.Entity.Companies { Company = new List<talrerio.im.Entity.Company>() };
            foreach (var c in dbCompanies)
            {
                var company = new talrerio.im.Entity.Company
                {
                    _Name = c.Name,
                    _Mnemonic = c.Mnemonic,
                    ID = c.ID
                };
                companies.Company.Add(company);
            }

            return companies;
        }

        /// <summary>
        /// Stored bins as service-layer bins: id, description as map, and quantity as a whole
        /// number (a fraction is dropped).
        /// </summary>
        public Task<List<Entity.Bin>> DAL2SALInventoryBins(List<BusinessLayer.Entity.DeltaEntities.InventoryBin> bins)
        {
            // Runs synchronously and wraps the list in a completed task. A null Quantity becomes
            // 0, and truncation goes toward zero, so 4.9 gives 4 and -2.7 gives -2. A null bins
            // list makes Select throw instead of yielding an empty list.
            return Task.FromResult(bins.Select(bin => new Entity.Bin
            {
                BinID = bin.BinID,
                _ID = Convert.ToString(bin.BinID),
                _Map = bin.Description,
                _QOH = Convert.ToInt32(Math.Truncate(bin.Quantity ?? 0))
            }).ToList());
        }

        /// <summary>
        /// A null or empty input yields a Locs wrapper around an empty list, never null. Every
        /// location gets its type name from a separate code-type lookup.
        /// </summary>
        public async Task<talrerio.im.Entity.Locs> DAL2SALLocs(List<BusinessLayer.Entity.DeltaEntities.Location> locs)
        {
            var locations = new List<talrerio.im.Entity.Loc>();
            if (locs?.Count > 0)
            {
                foreach (var dbLocation in locs)
                {
                    var location = new talrerio.im.Entity.Loc
                    {
                        _Mnemonic = dbLocation.Mnemonic,
                        ID = dbLocation.ID
                    };
                    // One awaited repository query per location, run one after another. When the
                    // type ID matches no code type, _Type is set to null.
                    var locationType = await DAL2SALCodeType(dbLocation.InventoryLocationTypeID);
                    location._Type = locationType?.Name;
                    location._Name = dbLocation.Name;
                    // The company mnemonic comes from the captured configuration, not from the
                    // stored location, so every location in the result carries the same value.
                    location._CompanyMnemonic = _configuration.CurrentCompany;
                    locations.Add(location);
                }
            }
            return new talrerio.im.Entity.Locs { Loc = locations };
        }

        /// <summary>
        /// Returns null when no code type has this ID; callers guard against this with the
        /// null-conditional operator.
        /// </summary>
        public async Task<CodeTypeSystemDO> DAL2SALCodeType(Guid typeID)
        {
            var dbCodeType = await DataManager.Instance.CodeTypeSystemRepository.Get(x => x.ID == typeID);
            CodeTypeSystemDO codeTypeDO = null;
            if (dbCodeType != null)
            {
                codeTypeDO = new CodeTypeSystemDO
                {
                    Name = dbCodeType.Name,
                    Code = dbCodeType.Code,
                    ID = dbCodeType.ID
                };
            }
            return codeTypeDO;
        }

        /// <summary>
        /// Contains no await, so it completes synchronously. Each model becomes one requisition
        /// whose type is always the restock constant and whose location is the destination
        /// mnemonic.
        /// </summary>
        public async Task<List<talrerio.im.Entity.Requisition>> DAL2SALRestockRequisition(List<ReceiveRequisitionModel> dbReqs)
        {
            if (dbReqs is null) { return null; }
            List<talrerio.im.Entity.Requisition> reqs = new List<talrerio.im.Entity.Requisition>();

            foreach (var dbReq in dbReqs)
            {
                var req = new talrerio.im.Entity.Requisition
                {
                    _ReqId = dbReq.ID,
                    _ReqNum = dbReq.RequisitionNum,
                    _CurrentState = dbReq.CurrentState,
                    _RequisitionType = Constants.RESTOCK_REQ,
                    _Note = dbReq.Note,
                    _DueDate = dbReq.DueDate,
                    _LocMnemonic = dbReq.DestLocMnemonic
                };
                // When a model has no Lines, req.Lines is not assigned at all, as opposed to being
                // set to an empty list.
                if (dbReq.Lines != null)
                {
                    var lines = new List<talrerio.im.Entity.Line>();
                    foreach (var dbLine in dbReq.Lines.Line)
                    {
                        var line = new talrerio.im.Entity.Line
                        {
                            _Id = dbLine._Id, //Added ReqLine ID
                            _BuyerItemNumber = dbLine._BuyerItemNumber,
                            _LineNum = dbLine._LineNum,
                            _BuyerItemDescr = dbLine._BuyerItemDescr,
                            _UOM = dbLine._UOM,
                            _BuyerItemId = dbLine._BuyerItemId,
                            _OpenQty = dbLine._OpenReceiveQty
                        };
                        lines.Add(line);
                    }
                    req.Lines = new talrerio.im.Entity.Lines { Line = lines };
                }
                reqs.Add(req);
            }

            return reqs;
        }

        /// <summary>
        /// Same shape as the restock mapping, except that the caller supplies the requisition type,
        /// and both open receive and open transfer quantities are kept as strings.
        /// </summary>
        public async Task<List<talrerio.im.Entity.Requisition>> DAL2SALTransferRequisition(List<ReceiveRequisitionModel> dbReqs, string reqType)
        {
            if(dbReqs is null) { return null; }
            List <talrerio.im.Entity.Requisition> reqs = new List<talrerio.im.Entity.Requisition>();

            foreach (var dbReq in dbReqs)
            {
                var req = new talrerio.im.Entity.Requisition
                {
                    _ReqId = dbReq.ID,
                    _ReqNum = dbReq.RequisitionNum,
                    _CurrentState = dbReq.CurrentState,
                    _RequisitionType = reqType,
                    _Note = dbReq.Note,
                    _DueDate = dbReq.DueDate,
                    _DestLocMnemonic = dbReq.DestLocMnemonic,
                    _DestLocName = dbReq.DestLocName,
                    DestinationLocName = dbReq.DestLocName,
                    _LocMnemonic = dbReq.DestLocMnemonic
                };
                if (dbReq.Lines != null)
                {
                    var lines = new List<talrerio.im.Entity.Line>();
                    foreach (var dbLine in dbReq.Lines.Line)
                    {
                        var line = new talrerio.im.Entity.Line
                        {
                            _Id = dbLine._Id, //Added ReqLine ID
                            _LineNum = dbLine._LineNum.ToString(),
                            _BuyerItemNumber = dbLine._BuyerItemNumber,
                            _BuyerItemDescr = dbLine._BuyerItemDescr,
                            _UOM = dbLine._UOM,
                            _BuyerItemId = dbLine._BuyerItemId,
                            _SupplierItemId = dbLine._SupplierItemId,
                            _OpenReceiveQty = dbLine._OpenReceiveQty.ToString(),
                            _OpenTransferQty = dbLine._OpenTransferQty.ToString()
                    };
                        lines.Add(line);
                    }
                    req.Lines = new talrerio.im.Entity.Lines { Line = lines };
                }
                reqs.Add(req);
            }

            return reqs;
        }

        /// <summary>
        /// Synchronous mapping of flat rows that already hold the inventory figures. Each row
        /// becomes one item with exactly one location, and quantities are copied with ToString
        /// without the conversion-factor division or rounding that DAL2SALItemInfo applies.
        /// </summary>
        public talrerio.im.Entity.Items DAL2SALComponentItemWithInventory(List<ItemInventoryModel> dbItems)
        {
            if (dbItems is null) { return null; }

            List<talrerio.im.Entity.Item> items = new List<talrerio.im.Entity.Item>();

            foreach (var dbItem in dbItems)
            {
                var item = new talrerio.im.Entity.Item
                {
                    ItemID = dbItem.ID,
                    _Id = dbItem.ItemNumber,
                    _ImageUrl = dbItem.ImagePath,
                    _lDesc = dbItem.LongDescription,
                    _sDesc = dbItem.ShortDescription,
                    _BaseUOM = dbItem.BaseUOM,
                    _CompanyMnemonic = dbItem.CompanyMnemonic,
                    _QOH = dbItem.InventoryQOH.ToString(),
                    _PRestockQ = dbItem.OpenRestockQuantity.ToString(),
                    _PIssueQ = dbItem.OpenIssueQuantity.ToString(),
                    _PXferInQ = dbItem.OpenTransferQuantityIn.ToString(),
                    _PXferOutQ = dbItem.OpenTransferQuantityOut.ToString()
                };
                item.Attachments = dbItem.Attachments;
                var loc = new talrerio.im.Entity.Loc
                {
                    ID = dbItem?.LocationID ?? Guid.NewGuid(),
                    _Name = dbItem.LocationName,
                    _Type = dbItem.LocationType,
                    _CompanyMnemonic = dbItem.CompanyMnemonic,
                    _Mnemonic = dbItem.LocationMnemonic,
                    _AutoReplenish = dbItem.EnableAutoReplenishment,
                    _Blocked = dbItem.BlockedFromReordering,
                    _UOMConvFactor = dbItem.IssueConversionFactor,
                    _IssueUOM = dbItem.IssueUOM,
                    _QOH = dbItem.InventoryQOH.ToString(),
                    _ReplMethod = dbItem?.ReplenishmentMethod,
                    _Crit = dbItem.Critical.ToString(),
                    _Min = dbItem.Min.ToString(),
                    _Max = dbItem.Max.ToString(),
                    _ROQ = dbItem.ROQ.ToString(),
                    _PRestockQ = dbItem.OpenRestockQuantity.ToString(),
                    _PXferInQ = dbItem.OpenTransferQuantityIn.ToString(),
                    _PIssueQ = dbItem.OpenIssueQuantity.ToString(),
                    _PXferOutQ = dbItem.OpenTransferQuantityOut.ToString()
                };
                var locs = new List<talrerio.im.Entity.Loc>() { loc };

                item.Locs = new talrerio.im.Entity.Locs { Loc = locs };

                // For bundles, the row's component_details is used directly as the item's
                // component list; non-bundle items leave Components unassigned.
                if (dbItem.IsBundle)
                {
                    var components = new talrerio.im.Entity.Components { Component = dbItem.component_details };
                    item.Components = components;
                }

                items.Add(item);
            }

            return new talrerio.im.Entity.Items { Item = items };
        }

        /// <summary>
        /// Parses the text as a decimal and rounds it to a whole number. Text that fails to parse,
        /// including the empty string that Convert.ToString returns for null, gives "0". Math.Round
        /// on a decimal rounds halves to the even neighbour, so "2.5" gives "2" and "3.5" gives
        /// "4". Parsing and formatting both use the current culture.
        /// </summary>
        private string RoundOffSring(string inpput)
        {
            var parsed = decimal.TryParse(inpput, out decimal result);
            if (!parsed) { return "0"; }
            return Convert.ToString(Math.Round(result));
        }

        /// <summary>
        /// Builds full item detail by querying the repositories for each item: every inventory
        /// record becomes a location with quantities in issue units, bins are attached per
        /// inventory record, and bundle items get components from the kit tables. All queries are
        /// awaited one after another, so the cost grows with items times inventory records.
        /// </summary>
        public async Task<Items> DAL2SALItemInfo(List<ItemInventoryModel> dbItems, string invlocMnemonic)
        {
            if (dbItems is null) { return null; }

            List<talrerio.im.Entity.Item> items = new List<talrerio.im.Entity.Item>();

            //Preload locations
            await DataManager.Instance.LocationRepository.Get(l => l.Mnemonic == invlocMnemonic && l.Restricted == false, 1);

            foreach (var dbItem in dbItems)
            {
                var item = new talrerio.im.Entity.Item
                {
                    ItemID = dbItem.ID,
                    _Id = dbItem.ItemNumber,
                    _ImageUrl = dbItem.ImagePath,
                    _lDesc = dbItem.LongDescription,
                    _sDesc = dbItem.ShortDescription,
                    _BaseUOM = dbItem.BaseUOM,
                    _CompanyMnemonic = dbItem.CompanyMnemonic
                };


                item.Attachments = dbItem.Attachments;
                // One inventory record per location where the item is stocked; each one yields one
                // Loc.
                var dbIOs = await DataManager.Instance.InventoryRepository.GetAllWithChildren(x => x.ItemID == dbItem.ID);
                var locs = new List<talrerio.im.Entity.Loc>();

                // Running total of the item's on-hand quantity across all its locations, in issue
                // units.
                double field_QOH = 0;
                foreach (var inv in dbIOs)
                {

                    // Restricted locations are excluded, so for those records, and for missing
                    // locations, the ID falls back to the inventory's location ID and the mnemonic
                    // becomes an empty string.
                    var dbLocation = await DataManager.Instance.LocationRepository.Get(x => x.ID == inv.InventoryLocationID && !x.Restricted);

                    var loc = new talrerio.im.Entity.Loc
                    {
                        ID = dbLocation?.ID ?? inv.InventoryLocationID,
                        _Mnemonic = dbLocation?.Mnemonic ?? "",
                        _AutoReplenish = Convert.ToBoolean(inv.EnableAutoReplenishment),
                        _Blocked = Convert.ToBoolean(inv.BlockedFromReordering),
                        _UOMConvFactor = Convert.ToString(inv.IssueConversionFactor)
                    };

                    var dbUOM = await DataManager.Instance.CodeTypeSystemRepository.Get(x => x.ID == inv.IssueUOMID);
                    loc._IssueUOM = dbUOM?.Code;

                    // Stored quantities are in base units and are divided by the issue conversion
                    // factor: with Quantity 25 and a factor of 10 the quotient is 2.5, and
                    // RoundOffSring turns it into "2".
                    loc._QOH = RoundOffSring(Convert.ToString(inv.Quantity.Value / inv.IssueConversionFactor.Value));

                    var dbReplenishmentMethod = await DataManager.Instance.CodeTypeSystemRepository.Get(x => x.ID == inv.ReplenishmentMethodID);
                    loc._ReplMethod = dbReplenishmentMethod?.Code;


                    // If Critical or the factor is null, the lifted division yields null, which
                    // becomes an empty string and then "0". The same applies to each of the
                    // figures below.
                    loc._Crit = RoundOffSring(Convert.ToString((inv.Critical / inv.IssueConversionFactor)));
                    loc._Min = RoundOffSring(Convert.ToString((inv.Min / inv.IssueConversionFactor)));
                    loc._Max = RoundOffSring(Convert.ToString((inv.Max / inv.IssueConversionFactor)));
                    loc._ROQ = RoundOffSring(Convert.ToString((inv.ROQ / inv.IssueConversionFactor)));
                    loc._PRestockQ = RoundOffSring(Convert.ToString((inv.OpenRestockQuantity / inv.IssueConversionFactor)));
                    loc._PXferInQ = RoundOffSring(Convert.ToString((inv.OpenTransferQuantityIn / inv.IssueConversionFactor)));
                    loc._PIssueQ = RoundOffSring(Convert.ToString((inv.OpenIssueQuantity / inv.IssueConversionFactor)));
                    loc._PXferOutQ = RoundOffSring(Convert.ToString((inv.OpenTransferQuantityOut / inv.IssueConversionFactor)));

                    // The item total rounds each location up instead of rounding to nearest: 25 /
                    // 10 = 2.5 contributes 3 here while that location shows "2", and a second
                    // location at 1.2 adds 2, giving an item total of 5.
                    field_QOH = field_QOH + Math.Ceiling(Convert.ToDouble((inv.Quantity / inv.IssueConversionFactor)));

                    // Only bins without a DeleteDate are kept. If the repository returns null,
                    // loc.Bins stays unassigned.
                    var dbBin = await DataManager.Instance.InventoryBinRepository.GetAllWithChildren(x => x.InventoryID == inv.ID && x.DeleteDate == null);
                    if (!(dbBin is null))
                    {
                        var Bins = new List<Entity.Bin>();
                        foreach (var bin in dbBin)
                        {
                            var b = new Entity.Bin
                            {
                                BinID = bin.BinID,
                                _Map = bin.Description
                            };
                            // Only a quantity whose text parses as a whole number is counted; any
                            // other text leaves qty at 0, so that bin reports 0.
                            var parsed = int.TryParse(Convert.ToString(bin.Quantity), out int qty);
                            b._QOH = Convert.ToInt32(RoundOffSring(Convert.ToString(qty / inv.IssueConversionFactor)));
                            Bins.Add(b);
                        }
                        loc.Bins = new Entity.Bins { Bin = Bins };
                    }

                    locs.Add(loc);
                }

                item.Locs = new talrerio.im.Entity.Locs { Loc = locs };

                if (dbItem.IsBundle)
                {
                    var components = new List<talrerio.im.Entity.Component>();
                    // Kits are selected where the kit ID equals the item's ID. For each one, the
                    // inventory quantity, base UOM code and the Required flag of the kit component
                    // are looked up separately.
                    var dbKits = await DataManager.Instance.KitRepository.GetAllWithChildren(x => x.ID == dbItem.ID);
                    foreach (var dbComponent in dbKits)
                    {
                        var invKit = await DataManager.Instance.KitInventoryRepository.Get(x => x.KitID == dbComponent.ID);
                        var dbUOM = await DataManager.Instance.CodeTypeSystemRepository.Get(x => x.ID == dbComponent.BaseUOMID);
                        var dbKitComponent = await DataManager.Instance.KitComponentRepository.Get(x => x.KitID == dbComponent.ID);
                        var component = new talrerio.im.Entity.Component
                        {
                            _Id = dbComponent.KitNumber,
                            _sDesc = dbComponent.ShortDescription,
                            _IDesc = dbComponent.LongDescription,
                            _ImageUrl = dbComponent.ImagePath,
                            _Qty = Convert.ToString(invKit?.Quantity),
                            _BaseUOM = dbUOM?.Code,
                            _IsRequired = Convert.ToBoolean(dbKitComponent.Required)
                        };
                        components.Add(component);
                    }

                    item.Components.Component = components;
                }
                // Written after all locations are processed, so it holds the summed, rounded-up
                // total computed above.
                item._QOH = Convert.ToString(field_QOH);
                items.Add(item);

            }
            return new talrerio.im.Entity.Items { Item = items };
        }

        /// <summary>
        /// Merges flat item-supplier rows into one item per ItemNumber, keeping items in the order
        /// their number first appears. For example, rows (A, S1), (A, no supplier), (B, S2), (A,
        /// S3) give item A with suppliers S1 and S3, then item B with S2. The descriptive fields
        /// come from the first row of each item.
        /// </summary>
        public talrerio.im.Entity.Items DAL2SALComponentItemWithSupplier(List<ItemWithSupplier> dbItems)
        {
            if (dbItems is null) { return null; }

            List<talrerio.im.Entity.Item> items = new List<talrerio.im.Entity.Item>();
            var dic = new Dictionary<string, talrerio.im.Entity.Item>();

            foreach (var dbItem in dbItems)
            {

                // A row with no supplier name contributes no supplier, but it still creates the
                // item when its number is new.
                var postSuplier = dbItem.SupplierName == null ? null : new talrerio.im.Entity.Supplier
                {
                    _Name = dbItem.SupplierName,
                    _Price = dbItem.PurchasePrice,
                    _PurchMin = dbItem.PurchaseMinimum,
                    _PurchMult = dbItem.PurchaseMultiple,
                    _PurchUOM = dbItem.PurchaseUOM,
                    _PrefSupplier = dbItem.PreferSupplier,
                    _Currency = dbItem.currency,
                    _Id = dbItem.SupplierItemName

                };

                // The dictionary is only an index for lookups. The same item objects are placed in
                // the list, so adding suppliers here changes the entries already in the result.
                if (dic.TryGetValue(dbItem.ItemNumber, out Entity.Item item))
                {
                    if (postSuplier != null)
                    {
                        if (item?.Suppliers?.Supplier is null)
                        {
                            item.Suppliers = new talrerio.im.Entity.Suppliers { Supplier = new List<talrerio.im.Entity.Supplier> { postSuplier } };
                        }
                        else
                        {
                            item.Suppliers.Supplier.Add(postSuplier);
                        }

                    }

                }
                else
                {

                    item = new talrerio.im.Entity.Item
                    {
                        _Id = dbItem.ItemNumber,
                        _ImageUrl = dbItem.ImagePath,
                        _lDesc = dbItem.LongDescription,
                        _sDesc = dbItem.ShortDescription,
                        _BaseUOM = dbItem.BaseUOM
                    };
                    if (postSuplier != null)
                    {
                        item.Suppliers = new talrerio.im.Entity.Suppliers { Supplier = new List<talrerio.im.Entity.Supplier> { postSuplier } };
                    }

                    dic.Add(dbItem.ItemNumber, item);
                    items.Add(item);
                }
            }
            return new talrerio.im.Entity.Items { Item = items };
        }

        /// <summary>
        /// Same merge-by-ItemNumber scheme as the supplier version, collecting aliases instead. New
        /// items carry only the number and company mnemonic.
        /// </summary>
        public talrerio.im.Entity.Items DAL2SALComponentItemWithAliases(List<ItemWithAlias> dbItems)
        {
            if (dbItems is null) { return null; }

            List<talrerio.im.Entity.Item> items = new List<talrerio.im.Entity.Item>();
            Dictionary<string, talrerio.im.Entity.Item> dic = new Dictionary<string, talrerio.im.Entity.Item>();

            foreach (var dbItem in dbItems)
            {
                talrerio.im.Entity.Alias postAlias = null;
                // A row with a null alias value adds no alias. An item whose rows all lack a value
                // ends up with Aliases unassigned.
                if (dbItem.Value != null)
                    postAlias = new talrerio.im.Entity.Alias
                    {
                        _Value = dbItem.Value,
                        _IsActive = dbItem.IsActive
                    };

                if (dic.TryGetValue(dbItem.ItemNumber, out Entity.Item item))
                {
                    if (postAlias != null)
                    {
                        if (item?.Aliases?.Alias is null)
                        {
                            item.Aliases = new talrerio.im.Entity.Aliases { Alias = new List<talrerio.im.Entity.Alias> { postAlias } };
                        }
                        else
                        {
                            item.Aliases.Alias.Add(postAlias);
                        }
                    }
                }
                else
                {
                    item = new talrerio.im.Entity.Item
                    {
                        _Id = dbItem.ItemNumber,
                        _CompanyMnemonic = dbItem.CompanyMnemonic
                    };

                    if (postAlias != null)
                    {
                        item.Aliases = new talrerio.im.Entity.Aliases { Alias = new List<talrerio.im.Entity.Alias> { postAlias } };
                    }

                    dic.Add(dbItem.ItemNumber, item);
                    items.Add(item);
                }
            }
            return new talrerio.im.Entity.Items { Item = items };
        }

        #region User Sync
        /// <summary>
        /// Maps each stored user one to one, in input order.
        /// </summary>
        public talrerio.im.Entity.Users DAL2SALUserDetailList(List<BusinessLayer.Entity.DeltaEntities.Users> dbUserList)
        {
            if (dbUserList is null) { return null; }

            List<talrerio.im.Entity.User> items = new List<talrerio.im.Entity.User>();

            foreach (var dbUsers in dbUserList)
            {
                var user = new talrerio.im.Entity.User
                {
                    _FN = dbUsers.FirstName,
                    _LN = dbUsers.LastName,
                    _UserId = dbUsers.ID,
                    _CompanyId = dbUsers.CompanyID,
                    _Email = dbUsers.Email,
                    _Userfullname = dbUsers.FirstName + " " + dbUsers.LastName,
                    _UserName = dbUsers.UserName
                };
                items.Add(user);
            }

            return new talrerio.im.Entity.Users { User = items };
        }

        #endregion

        /// <summary>
        /// Each UDF definition becomes one entity. A null DataType is replaced by an empty string,
        /// while the other text fields are copied as they are, including nulls.
        /// </summary>
        public talrerio.im.Entity.UDFs DAL2SALIssueUDFs(List<UdfModel> dbUDFs)
        {
            var uDFs = new talrerio.im.Entity.UDFs { UDF = new List<talrerio.im.Entity.UDF>() };
            foreach (var udf in dbUDFs)
            {
                var addUDF = new talrerio.im.Entity.UDF
                {
                    _DataType = udf.DataType != null ? udf.DataType : "",
                    _DataValues = udf.CustomFormattedInputString,
                    _Desc = udf.Description,
                    _IsReq = Convert.ToString(udf.IsRequired),
                    _Name = udf.Name,
                    _ObjectName = udf.EntityCode
                };

                uDFs.UDF.Add(addUDF);
            }

            return uDFs;
        }

        /// <summary>
        /// Maps reference definitions one to one. The Mandatory flag is converted to text, and the
        /// name and value are copied directly.
        /// </summary>
        public talrerio.im.Entity.References DAL2SALReferences(List<ReferenceModel> dbRefs)
        {
            var refs = new talrerio.im.Entity.References { Ref = new List<talrerio.im.Entity.Ref>() };
            foreach (var re in dbRefs)
            {
                var addRef = new talrerio.im.Entity.Ref
                {
                    _Name = re.ReferenceName,
                    _Mandatory = Convert.ToString(re.Mandatory),
                    _Value = re.ReferenceValue

                };

                refs.Ref.Add(addRef);
            }
            return refs;
        }

        #region issuing inventory;

        /// <summary>
        /// Turns queued issue transactions into one IssueInv each, in input order, with Bins always
        /// null. For refs and UDFs, a null source list gives a null collection, while an empty list
        /// gives an empty wrapper, so the two cases reach the service differently.
        /// </summary>
        public List<IssueInv> DAL2SALIssueInv(List<talrerio.im.Db_Entity.TransactionDetail> transactionDetails)
        {
            var issueInvs = new List<IssueInv>();
            // Debug trace on entry, logged before any detail is processed.
            App.LoggingService.Debug("SyncIssue", 610, "DAL2SALIssueInv");

            foreach (var dbIssueInv in transactionDetails)
            {
                var issueinv = new IssueInv
                {

                    _IssueTo = dbIssueInv.issue_to,
                    _LocMnemonic = dbIssueInv.loc_mnemonic,
                    _ItemID = dbIssueInv.item_name,
                    ItemID = dbIssueInv.ItemID,
                    _Qty = dbIssueInv.qty.ToString(),
                    _Note = dbIssueInv.note,
                    LocID = dbIssueInv.LocationID,
                    Bins = null
                };

                var refs = new List<IssueRef>();
                if (!(dbIssueInv.refs is null))
                {
                    foreach (var extRef in dbIssueInv.refs)
                    {
                        var extRef1 = new IssueRef
                        {
                            _Name = extRef.name,
                            _Value = extRef.value
                        };

                        refs.Add(extRef1);
                    }
                    issueinv.Refs = new IssueRefs { Ref = refs };

                }
                else issueinv.Refs = null;
                if (!(dbIssueInv.udfs is null))
                {

                    var udfs = new List<IssueUDF>();

                    foreach (var udf in dbIssueInv.udfs)
                    {
                        var udf1 = new IssueUDF
                        {
                            _Name = udf.name,
                            _Value = udf.value
                        };

                        udfs.Add(udf1);
                    }

                    issueinv.Udfs = new IssueUDFs { Udf = udfs };



                }
                else issueinv.Udfs = null;
                // Bundle components are attached only when the detail carries them; otherwise
                // Components keeps its default value.
                if(dbIssueInv.offline_Bundle_Components != null)
                {
                    var components = new List<ComponentInv>();

                    foreach(var component in dbIssueInv.offline_Bundle_Components) {
                        var tcomponent = new ComponentInv {
                            _Id = component.item_name,
                            _Qty = component.qty.ToString()
                        };
                        components.Add(tcomponent);
                    }

                    issueinv.Components = new ComponentsInv { Component = components };
                }

                issueInvs.Add(issueinv);
            }

            return issueInvs;
        }
        #endregion

        #region Returning Inventory;

        /// <summary>
        /// Mirrors DAL2SALIssueInv for returns: the same ref, UDF and component handling, with the
        /// returning user in place of the issue target, and it reuses the Issue ref and UDF types.
        /// </summary>
        public List<ReturnInv> DAL2SALReturnInv(List<talrerio.im.Db_Entity.TransactionDetail> transactionDetails)
        {
            var returnInvList = new List<ReturnInv>();
            App.LoggingService.Debug("SyncReturn", 702, "DAL2SALReturnInv");
            foreach (var dbReturnInv in transactionDetails)
            {
                var returnInv = new ReturnInv
                {

                    _ReturnedBy = dbReturnInv.returned_by,
                    _LocMnemonic = dbReturnInv.loc_mnemonic,
                    _ItemID = dbReturnInv.item_name,
                    ItemID = dbReturnInv.ItemID,
                    _Qty = dbReturnInv.qty.ToString(),
                    _Note = dbReturnInv.note,
                    LocID = dbReturnInv.LocationID,
                    Bins = null
                };
                var refs = new List<IssueRef>();
                if (!(dbReturnInv.refs is null))
                {
                    foreach (var extRef in dbReturnInv.refs)
                    {
                        var extRef1 = new IssueRef
                        {
                            _Name = extRef.name,
                            _Value = extRef.value
                        };

                        refs.Add(extRef1);
                    }
                    returnInv.Refs = new IssueRefs { Ref = refs };

                }
                else returnInv.Refs = null;

                if (!(dbReturnInv.udfs is null))
                {

                    var udfs = new List<IssueUDF>();

                    foreach (var udf in dbReturnInv.udfs)
                    {
                        var udf1 = new IssueUDF
                        {
                            _Name = udf.name,
                            _Value = udf.value
                        };

                        udfs.Add(udf1);
                    }

                    returnInv.Udfs = new IssueUDFs { Udf = udfs };

                }
                else returnInv.Udfs = null;

                if (dbReturnInv.offline_Bundle_Components != null)
                {
                    var components = new List<ComponentInv>();

                    foreach (var component in dbReturnInv.offline_Bundle_Components)
                    {
                        var tcomponent = new ComponentInv
                        {
                            _Id = component.item_name,
                            _Qty = component.qty.ToString()
                        };
                        components.Add(tcomponent);
                    }

                    returnInv.Components = new ComponentsInv { Component = components };
                }

                returnInvList.Add(returnInv);

            }
            return returnInvList;
        }

        #endregion


        #region ReplenishInv

        /// <summary>
        /// Builds a single replenish request from every detail. Each pass writes the same fields,
        /// so with several details the result holds only the last detail's location, due date, note
        /// and lines, and an empty list returns an object with nothing set.
        /// </summary>
        public ReplenishInventory DAL2SALReplenishInv(List<talrerio.im.Db_Entity.TransactionDetail> transactionDetails)
        {
            var replenishinv = new ReplenishInventory();
            App.LoggingService.Debug("SyncReplenishInv", 793, "DAL2SALReplenishInv");
            foreach (var dbReplenishinv in transactionDetails)
            {

                replenishinv._LocMnemonic = dbReplenishinv.loc_mnemonic;
                // The 'T' and 'Z' are written as literal characters. The value is formatted as
                // stored and is not converted to UTC here.
                replenishinv._DueDate = dbReplenishinv.due_date.ToString("yyyy-MM-ddTHH:mm:ssZ");
                replenishinv._Note = dbReplenishinv.note;


                var lines = new List<ReplenishLine>();
                if (!(dbReplenishinv.offline_Lines is null))
                {
                    // Lines are sent without UDFs, and line numbers and quantities are converted
                    // to strings.
                    foreach (var line in dbReplenishinv.offline_Lines)
                    {
                        var line1 = new ReplenishLine
                        {
                            _Currency = line.currency,
                            _UnitPrice = line.unit_price,
                            _SupplierItemId = line.supplier_item_id,
                            _BuyerItemId = line.buyer_item_id,
                            _LineNum = line.line_num.ToString(),
                            _Qty = line.qty.ToString(),
                            Udfs = null
                        };

                        lines.Add(line1);

                    }
                    replenishinv.Lines = new ReplenishLines { Line = lines };
                }
                else
                    replenishinv.Lines = null;
            }

            return replenishinv;
        }

        #endregion

        #region CycleCountInv

        /// <summary>
        /// One CycleCountInv per detail. The counted quantity is passed through unchanged, the
        /// previous quantity goes alongside it, and Refs and Bins are always null.
        /// </summary>
        public List<CycleCountInv> DAL2SALCycleCountInv(List<talrerio.im.Db_Entity.TransactionDetail> transactionDetails)
        {
            var cycleCountInvs = new List<CycleCountInv>();
            App.LoggingService.Debug("SyncCycleCountInv", 834, "DAL2SALCycleCountInv");
            foreach (var dbCycleCountInv in transactionDetails)
            {
                var cycleInv = new CycleCountInv
                {
                    _Note = dbCycleCountInv.note,
                    _LocMnemonic = dbCycleCountInv.loc_mnemonic,
                    ItemID = dbCycleCountInv.ItemID,
                    _ItemID = dbCycleCountInv.item_name,
                    _Map = dbCycleCountInv.map,
                    _UserName = dbCycleCountInv.user_name,
                    _Qty = dbCycleCountInv.qty,
                    PreQty = dbCycleCountInv.previousQty,
                    LocID = dbCycleCountInv.LocationID,
                    BinID = dbCycleCountInv.BinID,
                    Refs = null,
                    Bins = null
                };

                // UDFs are carried as Destock UDF types. A null source list leaves Udfs null.
                if (!(dbCycleCountInv.udfs is null))
                {

                    var udfs = new List<DestockUDF>();

                    foreach (var udf in dbCycleCountInv.udfs)
                    {
                        var udf1 = new DestockUDF
                        {
                            _Name = udf.name,
                            _Value = udf.value
                        };

                        udfs.Add(udf1);
                    }

                    cycleInv.Udfs = new DestockUDFs { Udf = udfs };

                }
                else cycleInv.Udfs = null;

                cycleCountInvs.Add(cycleInv);
            }

            return cycleCountInvs;
        }
        #endregion

        #region PostRestockReq

        /// <summary>
        /// One post per restock detail. Lines are always wrapped, even when the detail has none, so
        /// the service gets an empty line list instead of null.
        /// </summary>
        public List<PostRestockReq> DAL2SALPostRestockReq(List<talrerio.im.Db_Entity.TransactionDetail> transactionDetails)
        {
            var postRestockReqs = new List<PostRestockReq>();
            App.LoggingService.Debug("SyncPostRestockReq", 886, "DAL2SALPostRestockReq");
            foreach (var dbRestockInv in transactionDetails)
            {
                var lines = new List<PostLine>();
                var postRestockReq = new PostRestockReq
                {
                    _ReqNum = dbRestockInv.req_num,
                    _LocMnemonic = dbRestockInv.loc_mnemonic,
                    _Note = dbRestockInv.note,
                    _UserName = dbRestockInv.user_name
                };
                if (!(dbRestockInv.offline_Lines is null))
                {
                    foreach (var dbLine in dbRestockInv.offline_Lines)
                    {
                        var line = new PostLine
                        {
                            _Qty = dbLine.qty.ToString(),
                            _OpenQty = Convert.ToString(dbLine.openQty),
                            _Id = dbLine.id,
                            _LineNum = dbLine.line_num.ToString(),
                            Udfs = null,
                            Bins = null

                        };
                        lines.Add(line);

                    }

                }
                // Reset first, so Udfs is non-null only when the detail actually has UDFs.
                postRestockReq.Udfs = null;

                if (!(dbRestockInv?.udfs is null))
                {
                    var udfs = new List<TransferUDF>();
                    if (!(dbRestockInv.udfs is null))
                    {

                        foreach (var udf in dbRestockInv.udfs)
                        {
                            var udf1 = new TransferUDF
                            {
                                _Name = udf.name,
                                _Value = udf.value
                            };

                            udfs.Add(udf1);
                        }

                        postRestockReq.Udfs = new TransferUDFs { Udf = udfs };
                    }
                }


                postRestockReq.Lines = new PostLines { Line = lines };



                postRestockReqs.Add(postRestockReq);
            }

            return postRestockReqs;
        }

        #endregion

        #region PostTransferReq

        /// <summary>
        /// Same line and UDF mapping as restock posts. Outbound transfers additionally take both
        /// their source and their location mnemonic from the configured default location.
        /// </summary>
        public List<PostTransferReq> DAL2SALPostTransferReq(List<talrerio.im.Db_Entity.TransactionDetail> transactionDetails)
        {
            var postTransferReqs = new List<PostTransferReq>();

            App.LoggingService.Debug("SyncPostTransferReq", 954, "DAL2SALPostTransferReq");

            foreach (var dbTransferInv in transactionDetails)
            {
                var lines = new List<PostLine>();
                var postTransferReq = new PostTransferReq
                {
                    _ReqNum = dbTransferInv.req_num,
                    _LocMnemonic = dbTransferInv.loc_mnemonic,                  
                    _Note = dbTransferInv.note,
                    _UserName = dbTransferInv.user_name
                }; 
               
                if (!(dbTransferInv.offline_Lines is null))
                {
                    foreach (var dbLine in dbTransferInv.offline_Lines)
                    {
                        var line = new PostLine
                        {
                            _Qty = dbLine.qty.ToString(),
                            _Id = dbLine.id,
                            _OpenQty = Convert.ToString(dbLine.openQty),
                            _LineNum = dbLine.line_num.ToString(),
                            Udfs = null,
                            Bins = null
                        };
                        lines.Add(line);

                    }

                }

                // Cleared before the branch, so a detail without UDFs is posted with null Udfs on
                // both paths.
                postTransferReq.Udfs = null;

                // An ordinal, case-sensitive string comparison. Any other request type takes the
                // else path, which keeps the detail's own location mnemonic.
                if (dbTransferInv.req_type.Equals(Constants.OUTBOUND_TRANSFER_REQ))
                {
                    // Overwrites the loc_mnemonic copied from the detail above, so for outbound
                    // transfers the source and the location are both the device's configured
                    // default.
                    postTransferReq._SourceLocMnemonic = _configuration.DefaultLocation;
                    postTransferReq._LocMnemonic = _configuration.DefaultLocation;
                    if (!(dbTransferInv?.udfs is null))
                    {
                        var udfs = new List<TransferUDF>();
                        if (!(dbTransferInv.udfs is null))
                        {

                            foreach (var udf in dbTransferInv.udfs)
                            {
                                var udf1 = new TransferUDF
                                {
                                    _Name = udf.name,
                                    _Value = udf.value
                                };

                                udfs.Add(udf1);
                            }

                            postTransferReq.Udfs = new TransferUDFs { Udf = udfs };
                        }
                    }
                    else
                        postTransferReq.Udfs = null;

                }
                else
                {
                    // The non-outbound path builds UDFs in exactly the same way as the outbound
                    // path; the two branches differ only in the location override.
                    if (!(dbTransferInv?.udfs is null))
                    {
                        var udfs = new List<TransferUDF>();
                        if (!(dbTransferInv.udfs is null))
                        {

                            foreach (var udf in dbTransferInv.udfs)
                            {
                                var udf1 = new TransferUDF
                                {
                                    _Name = udf.name,
                                    _Value = udf.value
                                };

                                udfs.Add(udf1);
                            }

                            postTransferReq.Udfs = new TransferUDFs { Udf = udfs };
                        }
                    }

                }
                

                postTransferReq.Lines = new PostLines { Line = lines };

                postTransferReqs.Add(postTransferReq);
            }

            return postTransferReqs;
        }

        #endregion

    }
}
