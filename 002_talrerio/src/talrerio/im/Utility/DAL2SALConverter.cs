/*
 * Converts database-layer records (the DB alias) into service-layer objects (the SAL alias). The
 * lookup data covered is permissions, notifications, users, UDFs, companies, locations, bins and
 * references. It also builds item lists with inventory, suppliers or aliases, requisitions, and
 * the payloads for offline issue, return, replenish, cycle-count and restock or transfer postings.
 * Most methods are synchronous loops that build one SAL object per input row and keep input order.
 * The two recent-transaction methods are async because they look up users, component items and
 * kits through the DataManager.Instance repositories, and they fill in a RecentTransaction
 * supplied by the caller. The only shared state is the _configuration field, which supplies
 * company, default location and performing user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using talrerio.im.DM;
using System.Threading.Tasks;
using DB = talrerio.im.Db_Entity;
using SAL = talrerio.im.Entity;

namespace talrerio.im.Utility
{
    /// <summary>
    /// Holds no per-call state; apart from _configuration, every method builds fresh output objects
    /// from its arguments, so one instance can convert any number of lists in any order.
    /// </summary>
    public class DAL2SALConverter
    {
        /// <summary>
        /// Read once, when the converter is constructed; if the manager later replaces its
        /// Configuration object, this instance keeps reading the one it captured. Its properties
        /// are read at call time by the recent-transaction methods.
        /// </summary>
        private SAL.Configuration _configuration = Helpers.ConfigurationManager.Instance.Configuration;
        #region aggregate
        
        /// <summary>
        /// Keeps only each permission's code; an empty input gives a Privs whose list is empty
        /// rather than null, while a null input fails in the foreach with a NullReferenceException.
        /// </summary>
        public SAL.Privs DAL2SALPermissions(List<DB.Permission> dbPermissions)
        {
            SAL.Privs salPermissions = new SAL.Privs();
            salPermissions.Priv = new List<SAL.Priv>();
            foreach(var dbPermission in dbPermissions)
            {
                SAL.Priv salPermission = new SAL.Priv();
                salPermission._Code = dbPermission.code;
                salPermissions.Priv.Add(salPermission);
            }
            return salPermissions;
        }
        /// <summary>
        /// Each notification keeps its name, and its subscribed flag is stored in text form via
        /// ToString, so consumers of _Subscribed must parse the string back.
        /// </summary>
        public SAL.UserNotifications DAL2SALNotifications(List<DB.Notification> dbNotifications)
        {
            SAL.UserNotifications salNotifications = new SAL.UserNotifications();
            salNotifications.UserNotification = new List<SAL.UserNotification>();
            foreach(var dbNotification in dbNotifications)
            {
                SAL.UserNotification salNotification = new SAL.UserNotification();
                salNotification._Name = dbNotification.name;
                salNotification._Subscribed = dbNotification.subscribed.ToString();
                salNotifications.UserNotification.Add(salNotification);
            }
            return salNotifications;
        }
        /// <summary>
        /// The full name is first and last name joined by one space, e.g. "A" and "B" give "A B"; a
        /// null part concatenates as empty, leaving a stray space. A missing user_Id becomes
        /// Guid.Empty.
        /// </summary>
        public SAL.User DAL2SALUserDetail(DB.UserDetail dbUser)
        {
            SAL.User salUserDetail = new SAL.User 
            { 
                _FN = dbUser.first_name,
                _LN = dbUser.last_name,
                _Userfullname = dbUser.first_name + " " + dbUser.last_name,
                _Firstname = dbUser.first_name, _Lastname = dbUser.last_name,
                _UserName = dbUser.user_name,
                _UserId = dbUser.user_Id ?? Guid.Empty
            };
            // _FN/_Firstname and _LN/_Lastname are filled with the same values, so code reading
            // either pair sees the same name.
            return salUserDetail;
        }
        /// <summary>
        /// Lighter than DAL2SALUserDetail: only short names, full name and user name are set, so
        /// _Firstname, _Lastname and _UserId stay at their defaults. A null list returns null
        /// instead of an empty Users.
        /// </summary>
        public SAL.Users DAL2SALUserDetailList(List<DB.UserList> dbUserList)
        {
            if(dbUserList == null)
            {
                return null;
            }
            List<SAL.User> userList = new List<SAL.User>();
            foreach(var user in dbUserList)
            {
                SAL.User user1 = new SAL.User(); 
                user1._FN=user.first_name;
                user1._LN=user.last_name;
                // Same single-space join as in DAL2SALUserDetail, e.g. "A" and "B" give "A B".
                user1._Userfullname = user.first_name + " " + user.last_name;
                user1._UserName = user.user_name;
                userList.Add(user1);
            }
            SAL.Users salUsers = new SAL.Users{ User = userList};
            return salUsers;
        }
        /// <summary>
        /// Copies each UDF definition field for field; the required flag is turned into text with
        /// Convert.ToString, and the row's udf_type becomes the object name the UDF applies to.
        /// </summary>
        public SAL.UDFs DAL2SALIssueUDFs(List<DB.Udf> dbUDFs)
        {
            SAL.UDFs salUDFs = new SAL.UDFs();
            salUDFs.UDF = new List<SAL.UDF>();
            foreach(var dbudf in dbUDFs)
            {
                SAL.UDF salUDF = new SAL.UDF();
                salUDF._DataType=dbudf.data_type;
                salUDF._DataValues=dbudf.values;
                salUDF._Desc = dbudf.desc;
                // Convert.ToString is used here, while other fields use ToString, so the flag
                // reaches _IsReq as a string.
                salUDF._IsReq = Convert.ToString(dbudf.is_req);
                salUDF._Name = dbudf.name;
                salUDF._ObjectName =dbudf.udf_type;
                salUDFs.UDF.Add(salUDF);
            }
            return salUDFs;
        }
        /// <summary>
        /// One SAL.Company per row, keeping only name and mnemonic; empty input gives an empty list
        /// inside the wrapper.
        /// </summary>
        public SAL.Companies DAL2SALCompanies(List<DB.Company> dbCompanies)
        {
            SAL.Companies salCompanies = new SAL.Companies();
            salCompanies.Company = new List<SAL.Company>();
            foreach(var dbCompany in dbCompanies)
            {
                SAL.Company salCompany = new SAL.Company();
                salCompany._Name = dbCompany.name;
                salCompany._Mnemonic = dbCompany.company_mnemonic;
                salCompanies.Company.Add(salCompany);
            }
            return salCompanies;
        }
        /// <summary>
        /// Builds the list first and wraps it at the end; each location keeps its mnemonic, type,
        /// name and owning company mnemonic, and row order is preserved.
        /// </summary>
        public SAL.Locs DAL2SALLocs(List<DB.Location> dbLocations)
        {
            List<SAL.Loc> LocList = new List<SAL.Loc>();
            foreach (var dbLocation in dbLocations)
            {
                SAL.Loc nwLoc = new SAL.Loc();
                nwLoc._Mnemonic = dbLocation.mnemonic;
                nwLoc._Type= dbLocation.type;
                nwLoc._Name = dbLocation.name;
                nwLoc._CompanyMnemonic = dbLocation.company_mnemonic;
                LocList.Add(nwLoc);
            }
            SAL.Locs salLocs = new SAL.Locs{ Loc = LocList};
            return salLocs;
        }
        /// <summary>
        /// The numeric bin id is turned into text for _ID, while map and quantity on hand are
        /// copied as they are.
        /// </summary>
        public SAL.Bins DAL2SALBins(List<DB.InventoryBin> dbBins)
        {
            SAL.Bins salBins= new SAL.Bins();
            salBins.Bin = new List<SAL.Bin>();
            foreach(var dbBin in dbBins)
            {
                SAL.Bin salBin = new SAL.Bin();
                salBin._ID = dbBin.bin_id.ToString();
                salBin._Map = dbBin.map;
                salBin._QOH = dbBin.qoh;
                salBins.Bin.Add(salBin);
            }
            return salBins;
        }
        /// <summary>
        /// The mandatory flag is stored as text through Convert.ToString, and name and value are
        /// copied directly.
        /// </summary>
        public SAL.References DAL2SALReferences(List<DB.Reference> dbRefs)
        {
            SAL.References salReferences = new SAL.References();
            salReferences.Ref = new List<SAL.Ref>();
            foreach(var dbRef in dbRefs)
            {
                SAL.Ref salRef = new SAL.Ref();
                salRef._Name = dbRef.name;
                salRef._Mandatory =Convert.ToString(dbRef.mandatory);
                salRef._Value = dbRef.value;
                salReferences.Ref.Add(salRef);
            }
            return salReferences;
        }
        /// <summary>
        /// Each row describes one item at one location, so every resulting item gets exactly one
        /// Loc. Quantities appear both on the item and on that Loc, all as strings. A null list
        /// returns null.
        /// </summary>
        public SAL.Items DAL2SALComponentItemWithInventory(List<DB.ComponentItemWithInventory> dbItems)
        {
            if(dbItems == null)
            {
                return null;
            }
            List<SAL.Item> itemList = new List<SAL.Item>();
            foreach(var dbItem in dbItems)
            {
                SAL.Item item = new SAL.Item();
                item._Id = dbItem.comp_item_name;
                item._ImageUrl = dbItem.image_url;
                item._lDesc = dbItem.long_desc;
                item._sDesc = dbItem.short_desc;
                item._BaseUOM = dbItem.base_uom;
                item._CompanyMnemonic = dbItem.company_mnemonic;
                // Item-level pending quantities repeat the Loc-level ones below; both are filled
                // from the same row fields.
                item._QOH= dbItem.inv_qoh.ToString();
                item._PRestockQ = dbItem.p_restock_q.ToString();
                item._PIssueQ = dbItem.p_issue_q.ToString();
                item._PXferInQ = dbItem.pxfer_in_q.ToString();
                item._PXferOutQ = dbItem.pxfer_out_q.ToString();
                item.Attachments = dbItem.Attachments;
                // Built from the same row as the item, so the location's replenishment settings
                // and counts describe only this row's location.
                SAL.Loc loc = new SAL.Loc
                {
                    _Mnemonic = dbItem.loc_mnemonic,
                    _AutoReplenish = dbItem.auto_replenish,
                    _Blocked = dbItem.blocked,
                    _UOMConvFactor = dbItem.uom_conv_factor,
                    _IssueUOM = dbItem.issue_uom,
                    _QOH = dbItem.inv_qoh.ToString(),
                    _ReplMethod=dbItem.repl_method,
                    _Crit = dbItem.crit.ToString(),
                    _Min = dbItem.min.ToString(),
                    _Max = dbItem.max.ToString(),
                    _ROQ = dbItem.roq.ToString(),
                    _PRestockQ = dbItem.p_restock_q.ToString(),
                    _PXferInQ = dbItem.pxfer_in_q.ToString(),
                    _PIssueQ = dbItem.p_issue_q.ToString(),
                    _PXferOutQ = dbItem.pxfer_out_q.ToString()
                };
                // Wrapped in a one-element list because SAL.Item models items at many locations,
                // while this query yields one location per row.
                List<SAL.Loc> locList = new List<SAL.Loc>();
                locList.Add(loc);
                item.Locs = new SAL.Locs { Loc = locList };

                // Only bundle rows get a Components wrapper around component_details; for other
                // rows Components keeps whatever SAL.Item sets by default.
                if (dbItem.is_bundle)
                {
                    SAL.Components comp=new SAL.Components
                    {
                        Component = dbItem.component_details
                    };
                    item.Components=comp;
                }
                itemList.Add(item);
            }
            return  new SAL.Items{ Item = itemList};
        }
        /// <summary>
        /// Groups supplier rows by comp_item_name. The first row for a name creates the item and
        /// takes its descriptions, and later rows for that name only add their supplier. Output
        /// follows first appearance, e.g. rows (A,s1),(B,s2),(A,s3) give [A{s1,s3}, B{s2}].
        /// </summary>
        public SAL.Items DAL2SALComponentItemWithSupplier(List<DB.ComponentItemWithSupplier> dbItems)
        {
            if(dbItems==null)
            {
                return null;
            }
            List<SAL.Item> componentItemList = new List<SAL.Item>();
            // The dictionary finds an existing item by name in constant time; the separate list
            // keeps output in first-seen order, which dictionary enumeration does not promise.
            Dictionary<string, SAL.Item> itemDictionary = new Dictionary<string, SAL.Item>();

            foreach (var dbItem in dbItems)
            {
                // Stays null for rows with no supplier_name, e.g. an item that has no supplier
                // records.
                SAL.Supplier supplier = null;
                if(dbItem.supplier_name!=null)
                {
                    supplier = new SAL.Supplier()
                    {
                        _Name = dbItem.supplier_name,
                        _Price = dbItem.price,
                        _PurchMin = dbItem.purch_min,
                        _PurchMult = dbItem.purch_mult,
                        _PurchUOM = dbItem.purch_uom,
                        _PrefSupplier = dbItem.pref_supplier,
                        _Currency = dbItem.currency,
                        _Id = dbItem.supplier_item_name,
                    };
                }
                SAL.Item componentItem;
                // Keys use the default string comparer, so names differing only in case form
                // separate items; a null comp_item_name makes the dictionary throw
                // ArgumentNullException.
                if (itemDictionary.TryGetValue(dbItem.comp_item_name, out componentItem))
                {
                    // Later rows contribute only their supplier; their description fields are
                    // ignored, so the first row's descriptions win.
                    componentItem.Suppliers.Supplier.Add(supplier);
                }
                else
                {
                    componentItem = new SAL.Item();
                    componentItem._Id = dbItem.comp_item_name;
                    componentItem._ImageUrl = dbItem.image_url;
                    componentItem._lDesc = dbItem.long_desc;
                    componentItem._sDesc = dbItem.short_desc;
                    componentItem._BaseUOM = dbItem.base_uom;
                    // Suppliers is created only when the first row carries a supplier; otherwise
                    // it keeps the SAL.Item default.
                    if (supplier != null)
                    {
                        componentItem.Suppliers = new SAL.Suppliers
                        {
                            Supplier = new List<SAL.Supplier>
                            {
                                supplier
                            }
                        };
                    }
                    // Registered in both the dictionary and the list, so later rows find this same
                    // instance and change it in place.
                    itemDictionary.Add(dbItem.comp_item_name, componentItem);
                    componentItemList.Add(componentItem);
                }
            }
            return new SAL.Items { Item = componentItemList };
        }
        /// <summary>
        /// Same grouping as DAL2SALComponentItemWithSupplier, but collects aliases: the first row
        /// per comp_item_name creates the item with id and company mnemonic, and later rows add
        /// their alias.
        /// </summary>
        public SAL.Items DAL2SALComponentItemWithAliases(List<DB.ComponentItemWithAlias> dbItems)
        {
            if (dbItems == null)
            {
                return null;
            }
            List<SAL.Item> componentItemList = new List<SAL.Item>();
            Dictionary<string, SAL.Item> itemDictionary = new Dictionary<string, SAL.Item>();

            foreach (var dbItem in dbItems)
            {
                SAL.Alias alias = null;
                // An alias exists only when the row has a value; a null value means the item row
                // carries no alias.
                if (dbItem.value != null)
                {
                    alias = new SAL.Alias()
                    {
                        _Value = dbItem.value,
                        _IsActive = dbItem.is_active
                    };
                }
                SAL.Item componentItem;
                // Matches by exact comp_item_name, with the same case-sensitive and null-key
                // behaviour as the supplier grouping.
                if (itemDictionary.TryGetValue(dbItem.comp_item_name, out componentItem))
                {
                    componentItem.Aliases.Alias.Add(alias);
                }
                else
                {
                    componentItem = new SAL.Item();
                    componentItem._Id = dbItem.comp_item_name;
                    componentItem._CompanyMnemonic = dbItem.company_mnemonic;
                    // Aliases is built only when the first row for the name has an alias.
                    if (alias != null)
                    {
                        componentItem.Aliases = new SAL.Aliases
                        {
                            Alias = new List<SAL.Alias>
                            {
                                alias
                            }
                        };
                    }
                    itemDictionary.Add(dbItem.comp_item_name, componentItem);
                    componentItemList.Add(componentItem);
                }
            }
            return new SAL.Items { Item = componentItemList };
        }
        /// <summary>
        /// Builds items with every stocked location and its bins. The item's _QOH is the sum of the
        /// location quantities, e.g. locations holding 5 and 3 give "8". A null list returns null.
        /// </summary>
        public SAL.Items DAL2SALItemInfo(List<DB.ComponentItem> dbItems)
        {
            if(dbItems==null)
            {
                return null;
            }
            List<SAL.Item> ItemList= new List<SAL.Item>();
            foreach (var dbItem in dbItems)
            {
                // Reset for each item so that totals never carry over from one item to the next.
                int totalQty = 0;
                SAL.Item tempItem = new SAL.Item();
                tempItem._Id = dbItem.item_name;
                tempItem._ImageUrl = dbItem.image_url;
                tempItem._lDesc = dbItem.long_desc;
                tempItem._sDesc = dbItem.short_desc;
                tempItem._BaseUOM = dbItem.base_uom;
                tempItem._CompanyMnemonic = dbItem.company_mnemonic;
                tempItem._AttachmentUrl = dbItem.attachment_url;
                tempItem._AttachmentNames = dbItem.attachment_names;
                // With no location rows the item gets no Locs and its total stays 0, so _QOH
                // becomes "0".
                if (dbItem.Items != null)
                {
                    List<SAL.Loc> locs = new List<SAL.Loc>();
                    foreach (var item in dbItem.Items)
                    {
                        SAL.Loc tempSalLoc = new SAL.Loc();
                        tempSalLoc._Mnemonic = item.loc_mnemonic;
                        tempSalLoc._AutoReplenish = item.auto_replenish;
                        tempSalLoc._Blocked = item.blocked;
                        tempSalLoc._UOMConvFactor = item.uom_conv_factor;
                        tempSalLoc._IssueUOM = item.issue_uom;
                        tempSalLoc._QOH = item.qoh.ToString();
                        tempSalLoc._ReplMethod = item.repl_method;
                        tempSalLoc._Crit = item.crit.ToString();
                        tempSalLoc._Min = item.min.ToString();
                        tempSalLoc._Max = item.max.ToString();
                        tempSalLoc._ROQ = item.roq.ToString();
                        tempSalLoc._PRestockQ = item.p_restock_q.ToString();
                        tempSalLoc._PXferInQ = item.pxfer_in_q.ToString();
                        tempSalLoc._PIssueQ = item.p_issue_q.ToString();
                        tempSalLoc._PXferOutQ = item.pxfer_out_q.ToString();
                        // The raw integer qoh is added before it is only kept as text, so the
                        // total can be computed without parsing strings back.
                        totalQty += item.qoh;
                        // Bins are attached per location only when the location has inventory
                        // bins; otherwise the Loc's Bins keep their default.
                        if (item.InventoryBins != null)
                        {
                            List<SAL.Bin> bins = new List<SAL.Bin>();
                            foreach (var bin in item.InventoryBins)
                            {
                                // Only map and quantity are carried per bin; unlike DAL2SALBins,
                                // the bin id is not set here.
                                SAL.Bin tempBin = new SAL.Bin();
                                tempBin._Map = bin.map;
                                tempBin._QOH = bin.qoh;
                                bins.Add(tempBin);
                            }
                            tempSalLoc.Bins = new SAL.Bins { Bin = bins };
                        }
                        locs.Add(tempSalLoc);
                    }
                    tempItem.Locs = new SAL.Locs { Loc = locs };
                }
                // Bundle components come from the BundleComponents detail rows, one SAL.Component
                // each, with descriptions, image, quantity as text, base UOM and required flag.
                if (dbItem.is_bundle)
                {
                    List<SAL.Component> comps = new List<SAL.Component>();
                    foreach (DB.BundleComponentWithDetails comp in dbItem.BundleComponents)
                    {
                        SAL.Component tempComp = new SAL.Component
                        {
                            _Id = comp.component_name,
                            _sDesc = comp.short_desc,
                            _IDesc = comp.long_desc,
                            _ImageUrl = comp.image_url,
                            _Qty = comp.qty.ToString(),
                            _BaseUOM = comp.base_uom,
                            _IsRequired = comp.is_required
                        };
                        comps.Add(tempComp);
                    }
                    // Assigns into the Components object already on the new item rather than
                    // creating one, unlike DAL2SALComponentItemWithInventory.
                    tempItem.Components.Component = comps;
                }
                // Written after the location loop so it holds the finished total for this item.
                tempItem._QOH = totalQty.ToString();
                ItemList.Add(tempItem);
            }
            return new SAL.Items{ Item = ItemList};
        }
        /// <summary>
        /// Maps requisitions with their lines. Where the location lands depends on req_type:
        /// restock requisitions use the plain location field, and others are treated as
        /// destinations with a transaction time. A null list returns null.
        /// </summary>
        public List<SAL.Requisition> DAL2SALRequisition(List<DB.Requisition> dbReqs)
        {
            if(dbReqs ==null)
            {
                return null;
            }

            List<SAL.Requisition> salReqs = new List<SAL.Requisition>();
            foreach(var dbReq in dbReqs)
            {
                var salrequisition = new SAL.Requisition();
                salrequisition._ReqNum = dbReq.req_num;
                salrequisition._CurrentState = dbReq.current_state;
                salrequisition._RequisitionType= dbReq.req_type;
                salrequisition._Note = dbReq.note;
                // Invariant culture gives the due date the same text form on every device,
                // whatever the user's regional settings.
                salrequisition._DueDate = dbReq.due_date.ToString(CultureInfo.InvariantCulture);

                // Compared with Equals on req_type, so a null req_type throws; the comparison is
                // exact and case-sensitive.
                if (dbReq.req_type.Equals(Constants.RESTOCK_REQ))
                {
                    salrequisition._LocMnemonic = dbReq.loc_mnemonic;
                }
                else
                {
                    // For non-restock requisitions the row's location is the destination; its name
                    // is written to both _DestLocName and DestinationLocName.
                    salrequisition._DestLocMnemonic = dbReq.loc_mnemonic;
                    salrequisition._DestLocName = dbReq.loc_name;
                    salrequisition.DestinationLocName = dbReq.loc_name;
                    // Unlike the due date, ToString with no arguments formats this time in the
                    // current culture.
                    salrequisition._TransDateTime = dbReq.trans_datetime.ToString();
                }

                // A requisition without lines keeps Lines at its default instead of getting an
                // empty wrapper.
                if (dbReq.Lines != null)
                {
                    List<SAL.Line> salLines = new List<SAL.Line>();
                    foreach (var dbLine in dbReq.Lines)
                    {
                        SAL.Line salLine = new SAL.Line();
                        // Line number, description and UOM are shared by every requisition type;
                        // the id and open-quantity fields below depend on the same req_type test
                        // as the header.
                        salLine._LineNum = dbLine.line_num.ToString();
                        salLine._BuyerItemDescr = dbLine.buyer_item_desc;
                        salLine._UOM = dbLine.uom;
                        // Restock lines expose the buyer item id and one open quantity; other
                        // lines put the item id in _Id and keep separate open receive and open
                        // transfer quantities.
                        if (dbReq.req_type.Equals(Constants.RESTOCK_REQ))
                        {
                            salLine._BuyerItemId = dbLine.buyer_item_id;
                            salLine._OpenQty = dbLine.open_qty.ToString();
                        }
                        else
                        {
                            salLine._Id = dbLine.buyer_item_id;
                            salLine._OpenReceiveQty = dbLine.open_receive_qty.ToString();
                            salLine._OpenTransferQty = dbLine.open_trans_qty.ToString();
                        }

                        salLines.Add(salLine);
                    }
                    salrequisition.Lines = new SAL.Lines { Line = salLines};
                }
                salReqs.Add(salrequisition);
            }
            return salReqs;
        }
        /// <summary>
        /// Turns offline issue records into IssueInv payloads, one per record in input order,
        /// carrying refs, UDFs and bundle components when present. A null list fails in the
        /// foreach.
        /// </summary>
        public List<SAL.IssueInv> DAL2SALIssueInv(List<DB.TransactionDetail> transactionDetails)
        {
            List<SAL.IssueInv> issueInvs = new List<SAL.IssueInv>();
            // Logs entry to the conversion under the SyncIssue tag before any record is processed.
            App.LoggingService.Debug("SyncIssue", 469, nameof(DAL2SALIssueInv));
            //Database
            foreach (var transactionDetail in transactionDetails)
            {
                SAL.IssueInv issueInv = new SAL.IssueInv();
                issueInv._IssueTo = transactionDetail.issue_to;
                issueInv.LocID = transactionDetail.LocationID;
                issueInv._LocMnemonic = transactionDetail.loc_mnemonic;
                // Both the item name (_ItemID) and the numeric ItemID are carried, so either key
                // can identify the item.
                issueInv._ItemID = transactionDetail.item_name;
                issueInv.ItemID = transactionDetail.ItemID;
                issueInv._Qty = transactionDetail.qty.ToString();
                issueInv._Note = transactionDetail.note;
                issueInv.LocID = transactionDetail.LocationID;
                // Bins are never sent for issues from this path.
                issueInv.Bins = null;
                List<SAL.IssueRef> salrefs = new List<SAL.IssueRef>();
                // Refs become null rather than an empty wrapper when the record has none; the list
                // above is only filled and used in the non-null branch.
                if (transactionDetail.refs != null)
                {
                    //Database Refs
                    foreach (var dbRef in transactionDetail.refs)
                    {
                        SAL.IssueRef salref = new SAL.IssueRef
                        {
                            _Name = dbRef.name,
                            _Value = dbRef.value
                        };
                        salrefs.Add(salref);
                    }
                    issueInv.Refs = new SAL.IssueRefs { Ref = salrefs };
                }
                else
                {
                    issueInv.Refs = null;
                }
                // UDFs follow the same rule: null on the record gives null on the payload. Only
                // name and value are copied.
                if (transactionDetail.udfs != null)
                {
                    //Database UDFs
                    List<SAL.IssueUDF> salUDFs = new List<SAL.IssueUDF>();
                    foreach (var dbUDF in transactionDetail.udfs)
                    {
                        SAL.IssueUDF salUDF = new SAL.IssueUDF
                        {
                            _Name = dbUDF.name,
                            _Value = dbUDF.value
                        };
                        salUDFs.Add(salUDF);
                    }
                    issueInv.Udfs = new SAL.IssueUDFs { Udf = salUDFs };
                }
                else
                {
                    issueInv.Udfs = null;
                }
                // Bundle components are added only for records that carry them, with each quantity
                // turned into text; otherwise Components keeps its default.
                if (transactionDetail.offline_Bundle_Components != null)
                {
                    //Database Components
                    List<SAL.ComponentInv> components = new List<SAL.ComponentInv>();
                    foreach (var comp in transactionDetail.offline_Bundle_Components)
                    {
                        SAL.ComponentInv tempcom = new SAL.ComponentInv()
                        {
                            _Id = comp.item_name,
                            ItemID = comp.ItemID,
                            _Qty = comp.qty.ToString()
                        };
                        components.Add(tempcom);
                    }
                    issueInv.Components = new SAL.ComponentsInv { Component = components };
                }
                issueInvs.Add(issueInv);
            }
            return issueInvs;
        }

        /// <summary>
        /// Fills the caller's RecentTransaction for an offline issue. Header fields come from
        /// configuration; then, for each record, per-transaction fields are overwritten, so the
        /// last record's user, date, note, refs and UDFs remain, while each record adds one
        /// TransactionItem. Repository calls are awaited one at a time.
        /// </summary>
        public async Task<SAL.RecentTransaction> DAL2SALRecentIssueTransaction(List<DB.TransactionDetail> transactionDetails
            , SAL.RecentTransaction recentTransaction)
        {
            var transactionItems = new List<SAL.TransactionItem>();

            App.LoggingService.Debug("Offline Issue Recent Transaction", 556, nameof(DAL2SALRecentIssueTransaction));
            // Company name and mnemonic both take CurrentCompany, and location name and mnemonic
            // both take DefaultLocation, because the record itself carries no company or location
            // name.
            recentTransaction._TransactionType = "Issue";
            recentTransaction._CompanyName = _configuration.CurrentCompany;
            recentTransaction._CompanyMnemonic = _configuration.CurrentCompany;
            recentTransaction._InventoryLocationName = _configuration.DefaultLocation;
            recentTransaction._InventoryLocationMnemonic = _configuration.DefaultLocation;

            foreach (var transDetail in transactionDetails)
            {
                // Get consumed user and performed user details.
                var consumedUser = await DataManager.Instance.UserRepository.GetUser(transDetail.issue_to);
                // If no user matches issue_to, the consumed-by names keep their earlier values,
                // from a previous record or from the caller.
                if (consumedUser != null)
                {
                    recentTransaction._ConsumedByFirstName = consumedUser.FirstName;
                    recentTransaction._ConsumedByLastName = consumedUser.LastName;
                }

                // The performing user is always the configured current user, not a value stored on
                // the record.
                recentTransaction._PerformedByFirstName = _configuration.UserDetails._Firstname;
                recentTransaction._PerformedByLastName = _configuration.UserDetails._Lastname;
                // The stored due date is shown in local time; later records replace it, so the
                // last record's date remains.
                recentTransaction._TransactionDate = transDetail.due_date.ToLocalTime();
                recentTransaction._Note = transDetail.note;

                // Create Transaction Item instance
                var transactionItem = new SAL.TransactionItem
                {
                    _ItemNumber = transDetail.item_name,
                    _ItemShortDescription = transDetail.item_short_description,
                    _ItemLongDescription = transDetail.item_long_description,
                    _TransactionQuantity = transDetail.qty,
                    _IssueUOM = transDetail.issue_Uom
                };

                // Looked up by numeric ItemID to get the item's image; a missing component item
                // leaves _ImageUrl unset.
                var itemDetails = await DataManager.Instance.ComponentItemRepository.Get(x => x.ID == transDetail.ItemID);
                if (itemDetails != null)
                {
                    transactionItem._ImageUrl = itemDetails.ImagePath;
                }

                // Refs are rebuilt for each record and replace the previous ones; a record with
                // null refs clears them, so only the last record's refs remain.
                if (transDetail.refs != null)
                {
                    //Database Refs
                    var salrefs = new List<SAL.Ref>();
                    foreach (var dbRef in transDetail.refs)
                    {
                        var salref = new SAL.Ref
                        {
                            _Name = dbRef.name,
                            _Value = dbRef.value
                        };
                        salrefs.Add(salref);
                    }
                    recentTransaction.Refs = new SAL.References { Ref = salrefs };
                }
                else
                    recentTransaction.Refs = null;

                if (transDetail.udfs != null)
                {
                    //Database UDFs
                    var salUDFs = new List<SAL.IssueUDF>();
                    foreach (var dbUDF in transDetail.udfs)
                    {
                        // Unlike the sync payload in DAL2SALIssueInv, these UDFs also keep the
                        // required flag and type, for display.
                        var salUDF = new SAL.IssueUDF
                        {
                            _Name = dbUDF.name,
                            _Value = dbUDF.value,
                            _Required = dbUDF.Required,
                            _Type = dbUDF.Type
                        };
                        salUDFs.Add(salUDF);
                    }
                    recentTransaction.Udfs = new SAL.IssueUDFs { Udf = salUDFs };
                }
                else
                {
                    recentTransaction.Udfs = null;
                }

                if (transDetail.offline_Bundle_Components != null)
                {
                    //Database Components
                    var components = new List<SAL.Component>();
                    foreach (var comp in transDetail.offline_Bundle_Components)
                    {
                        // Component entries keep their descriptions and issue UOM from the offline
                        // record.
                        var tempcom = new SAL.Component
                        {
                            _Id = comp.item_name,
                            Id = comp.ItemID,
                            _Qty = comp.qty.ToString(),
                            _sDesc = comp._sdesc,
                            _IDesc = comp._ldesc,
                            _IssueUOM = comp._issue_uom
                        };

                        // One repository lookup per component for its image, so a bundle with n
                        // components costs n further awaited calls.
                        var itemDetail = await DataManager.Instance.ComponentItemRepository.Get(x => x.ID == comp.ItemID);
                        if (itemDetail != null)
                        {
                            tempcom._ImageUrl = itemDetail.ImagePath;
                        }

                        components.Add(tempcom);
                    }
                    transactionItem.Components = new SAL.Components { Component = components };
                }
                else
                {
                    transactionItem.Components = null;
                }

                // Check to see whether the transaction item is bundle or not.
                if (transactionItem.Components != null && transactionItem.Components?.Component?.Count > 0)
                {
                    // For bundles the kit's image, if found, replaces the component-item image set
                    // earlier, because a bundle's ItemID refers to a kit.
                    var parentItemDetails = await DataManager.Instance.KitRepository.Get(x => x.ID == transDetail.ItemID);
                    if (parentItemDetails != null)
                        transactionItem._ImageUrl = parentItemDetails.ImagePath;

                    transactionItem._IsBundleTx = true;
                }

                transactionItems.Add(transactionItem);
            }
            // Items are attached once, after the loop, so the result holds one TransactionItem per
            // record in input order.
            recentTransaction.TransactionItems = new SAL.TransactionItems() { TransactionItem = transactionItems };
            return recentTransaction;
        }

        /// <summary>
        /// Builds ReturnInv payloads the same way DAL2SALIssueInv builds issues, with returned_by
        /// in place of issue_to; refs and UDFs become null when absent.
        /// </summary>
        public List<SAL.ReturnInv> DAL2SALReturnInv(List<DB.TransactionDetail> transactionDetails)
        {
            List<SAL.ReturnInv> returnInvs = new List<SAL.ReturnInv>();
            // Logs entry under the SyncReturn tag before conversion.
            App.LoggingService.Debug("SyncReturn", 708, nameof(DAL2SALReturnInv));
            foreach (var transactionDetail in transactionDetails)
            {
                SAL.ReturnInv returnInv = new SAL.ReturnInv();
                returnInv._ReturnedBy = transactionDetail.returned_by;
                returnInv._LocMnemonic = transactionDetail.loc_mnemonic;
                returnInv._ItemID = transactionDetail.item_name;
                returnInv.ItemID = transactionDetail.ItemID;
                returnInv._Qty = transactionDetail.qty.ToString();
                returnInv._Note = transactionDetail.note;
                returnInv.LocID = transactionDetail.LocationID;
                // Bins are never sent for returns from this path.
                returnInv.Bins = null;
                List<SAL.IssueRef> salrefs = new List<SAL.IssueRef>();
                if (transactionDetail.refs != null)
                {
                    //Database Refs
                    foreach (var dbRef in transactionDetail.refs)
                    {
                        SAL.IssueRef salref = new SAL.IssueRef
                        {
                            _Name = dbRef.name,
                            _Value = dbRef.value
                        };
                        salrefs.Add(salref);
                    }
                    returnInv.Refs = new SAL.IssueRefs { Ref = salrefs };
                }
                else
                {
                    returnInv.Refs = null;
                }
                if (transactionDetail.udfs != null)
                {
                    //Database UDFs
                    List<SAL.IssueUDF> salUDFs = new List<SAL.IssueUDF>();
                    foreach (var dbUDF in transactionDetail.udfs)
                    {
                        SAL.IssueUDF salUDF = new SAL.IssueUDF
                        {
                            _Name = dbUDF.name,
                            _Value = dbUDF.value
                        };
                        salUDFs.Add(salUDF);
                    }
                    returnInv.Udfs = new SAL.IssueUDFs { Udf = salUDFs };
                }
                else
                {
                    returnInv.Udfs = null;
                }
                // Components are set only when bundle components are present; otherwise the
                // default is kept.
                if (transactionDetail.offline_Bundle_Components != null)
                {
                    //Database Components
                    List<SAL.ComponentInv> components = new List<SAL.ComponentInv>();
                    foreach (var comp in transactionDetail.offline_Bundle_Components)
                    {
                        SAL.ComponentInv tempcom = new SAL.ComponentInv()
                        {
                            _Id = comp.item_name,
                            ItemID = comp.ItemID,
                            _Qty = comp.qty.ToString()
                        };
                        components.Add(tempcom);
                    }
                    returnInv.Components = new SAL.ComponentsInv { Component = components };
                }
                returnInvs.Add(returnInv);
            }
            return returnInvs;
        }

        /// <summary>
        /// Same flow as DAL2SALRecentIssueTransaction but marked "Return"; the returning user is
        /// looked up from returned_by and written to the consumed-by fields, and the last record
        /// again decides the per-transaction fields.
        /// </summary>
        public async Task<SAL.RecentTransaction> DAL2SALRecentReturnTransaction(List<DB.TransactionDetail> transactionDetails
            , SAL.RecentTransaction recentTransaction)
        {
            var transactionItems = new List<SAL.TransactionItem>();

            App.LoggingService.Debug("Offline Return Recent Transaction", 794, nameof(DAL2SALRecentReturnTransaction));
            recentTransaction._TransactionType = "Return";
            recentTransaction._CompanyName = _configuration.CurrentCompany;
            recentTransaction._CompanyMnemonic = _configuration.CurrentCompany;
            recentTransaction._InventoryLocationName = _configuration.DefaultLocation;
            recentTransaction._InventoryLocationMnemonic = _configuration.DefaultLocation;

            foreach (var transDetail in transactionDetails)
            {
                // Get consumed user and performed user details.
                var returnedUser = await DataManager.Instance.UserRepository.GetUser(transDetail.returned_by);
                // If no user matches returned_by, the consumed-by names keep their earlier values.
                if (returnedUser != null)
                {
                    recentTransaction._ConsumedByFirstName = returnedUser.FirstName;
                    recentTransaction._ConsumedByLastName = returnedUser.LastName;
                }

                recentTransaction._PerformedByFirstName = _configuration.UserDetails._Firstname;
                recentTransaction._PerformedByLastName = _configuration.UserDetails._Lastname;
                recentTransaction._TransactionDate = transDetail.due_date.ToLocalTime();
                recentTransaction._Note = transDetail.note;

                // Create Transaction Item instance
                var transactionItem = new SAL.TransactionItem
                {
                    _ItemNumber = transDetail.item_name,
                    _ItemShortDescription = transDetail.item_short_description,
                    _ItemLongDescription = transDetail.item_long_description,
                    _TransactionQuantity = transDetail.qty,
                    _IssueUOM = transDetail.issue_Uom
                };

                var itemDetails = await DataManager.Instance.ComponentItemRepository.Get(x => x.ID == transDetail.ItemID);
                if (itemDetails != null)
                {
                    transactionItem._ImageUrl = itemDetails.ImagePath;
                }

                if (transDetail.refs != null)
                {
                    //Database Refs
                    var salrefs = new List<SAL.Ref>();
                    foreach (var dbRef in transDetail.refs)
                    {
                        var salref = new SAL.Ref
                        {
                            _Name = dbRef.name,
                            _Value = dbRef.value
                        };
                        salrefs.Add(salref);
                    }
                    recentTransaction.Refs = new SAL.References { Ref = salrefs };
                }
                else
                    recentTransaction.Refs = null;

                if (transDetail.udfs != null)
                {
                    //Database UDFs
                    var salUDFs = new List<SAL.IssueUDF>();
                    foreach (var dbUDF in transDetail.udfs)
                    {
                        var salUDF = new SAL.IssueUDF
                        {
                            _Name = dbUDF.name,
                            _Value = dbUDF.value,
                            _Required = dbUDF.Required,
                            _Type = dbUDF.Type
                        };
                        salUDFs.Add(salUDF);
                    }
                    recentTransaction.Udfs = new SAL.IssueUDFs { Udf = salUDFs };
                }
                else
                {
                    recentTransaction.Udfs = null;
                }

                if (transDetail.offline_Bundle_Components != null)
                {
                    //Database Components
                    var components = new List<SAL.Component>();
                    foreach (var comp in transDetail.offline_Bundle_Components)
                    {
                        var tempcom = new SAL.Component
                        {
                            _Id = comp.item_name,
                            Id = comp.ItemID,
                            _sDesc = comp._sdesc,
                            _IDesc = comp._ldesc,
                            _IssueUOM = comp._issue_uom,
                            _Qty = comp.qty.ToString()
                        };

                        var itemDetail = await DataManager.Instance.ComponentItemRepository.Get(x => x.ID == comp.ItemID);
                        if (itemDetail != null)
                        {
                            tempcom._ImageUrl = itemDetail.ImagePath;
                        }

                        components.Add(tempcom);
                    }
                    transactionItem.Components = new SAL.Components { Component = components };
                }
                else
                {
                    transactionItem.Components = null;
                }

                // Check to see whether the transaction item is bundle or not.
                if (transactionItem.Components != null && transactionItem.Components?.Component?.Count > 0)
                {
                    var parentItemDetails = await DataManager.Instance.KitRepository.Get(x => x.ID == transDetail.ItemID);
                    if (parentItemDetails != null)
                        transactionItem._ImageUrl = parentItemDetails.ImagePath;

                    transactionItem._IsBundleTx = true;
                }

                transactionItems.Add(transactionItem);
            }
            recentTransaction.TransactionItems = new SAL.TransactionItems() { TransactionItem = transactionItems };
            return recentTransaction;
        }

        /// <summary>
        /// Produces one ReplenishInventory, not a list. Every record overwrites location, due date,
        /// note and lines, so the result reflects only the last record, and an empty input returns
        /// an object with nothing set.
        /// </summary>
        public SAL.ReplenishInventory DAL2SALReplenishInv(List<DB.TransactionDetail> transactionDetails)
        {
            SAL.ReplenishInventory replenishInventory = new SAL.ReplenishInventory();
            App.LoggingService.Debug("SyncReplenishInv", 947, nameof(DAL2SALReplenishInv));
            foreach (var transactionDetail in transactionDetails)
            {
                replenishInventory._LocMnemonic = transactionDetail.loc_mnemonic;
                // The custom format writes year-month-day, a literal T, 24-hour time and a literal
                // Z; this call itself does no conversion to UTC.
                replenishInventory._DueDate = transactionDetail.due_date.ToString("yyyy-MM-ddTHH:mm:ssZ");
                replenishInventory._Note = transactionDetail.note;

                List<SAL.ReplenishLine> replenishLines = new List<SAL.ReplenishLine>();
                if (transactionDetail.offline_Lines != null)
                {
                    //Database Lines
                    foreach (var dbLine in transactionDetail.offline_Lines)
                    {
                        // Line numbers and quantities are sent as text, and line UDFs are always
                        // null.
                        SAL.ReplenishLine repLine = new SAL.ReplenishLine
                        {
                            _Currency = dbLine.currency,
                            _UnitPrice = dbLine.unit_price,
                            _SupplierItemId = dbLine.supplier_item_id,
                            _BuyerItemId = dbLine.buyer_item_id,
                            _LineNum = dbLine.line_num.ToString(),
                            _Qty = dbLine.qty.ToString(),
                            Udfs = null
                        };
                        replenishLines.Add(repLine);
                    }
                    replenishInventory.Lines = new SAL.ReplenishLines { Line = replenishLines };
                }
                else
                {
                    // A record without offline lines sets Lines to null, which also discards lines
                    // from any earlier record.
                    replenishInventory.Lines = null;
                }
            }
            return replenishInventory;
        }
        /// <summary>
        /// Converts each offline cycle-count record into a CycleCountInv, keeping both the counted
        /// quantity and the previous quantity so the change can be worked out later.
        /// </summary>
        public List<SAL.CycleCountInv> DAL2SALCycleCountInv(List<DB.TransactionDetail> transactionDetails)
        {
            List<SAL.CycleCountInv> cycleCountInvs = new List<SAL.CycleCountInv>();
            App.LoggingService.Debug("SyncCycleCountInv", 986, nameof(DAL2SALCycleCountInv));
            //Database
            foreach (var transactionDetail in transactionDetails)
            {
                SAL.CycleCountInv cycleCountInv = new SAL.CycleCountInv();
                cycleCountInv._Note = transactionDetail.note;
                cycleCountInv._LocMnemonic = transactionDetail.loc_mnemonic;
                cycleCountInv.ItemID = transactionDetail.ItemID;
                cycleCountInv._ItemID = transactionDetail.item_name;
                cycleCountInv._Map = transactionDetail.map;
                cycleCountInv._UserName = transactionDetail.user_name;
                // Counted quantity is copied without text conversion, unlike the string quantities
                // in the other payloads.
                cycleCountInv._Qty = transactionDetail.qty;
                cycleCountInv.PreQty = transactionDetail.previousQty;
                cycleCountInv.LocID = transactionDetail.LocationID;
                cycleCountInv.BinID = transactionDetail.BinID;
                // Refs and bins are always cleared for cycle counts; only UDFs, as DestockUDF
                // entries, are carried.
                cycleCountInv.Refs = null;
                cycleCountInv.Bins = null;
                if (transactionDetail.udfs != null)
                {
                    //Database UDFs
                    List<SAL.DestockUDF> salUDFs = new List<SAL.DestockUDF>();
                    foreach (var dbUDF in transactionDetail.udfs)
                    {
                        SAL.DestockUDF salUDF = new SAL.DestockUDF
                        {
                            _Name = dbUDF.name,
                            _Value = dbUDF.value
                        };
                        salUDFs.Add(salUDF);
                    }
                    cycleCountInv.Udfs = new SAL.DestockUDFs { Udf = salUDFs };
                }
                else
                {
                    cycleCountInv.Udfs = null;
                }
                cycleCountInvs.Add(cycleCountInv);
            }

            return cycleCountInvs;
        }
        /// <summary>
        /// Builds one PostRestockReq per record, with its lines and optional UDFs. Lines are always
        /// wrapped, so a record without offline lines posts an empty line list rather than null.
        /// </summary>
        public List<SAL.PostRestockReq> DAL2SALPostRestockReq(List<DB.TransactionDetail> transactionDetails)
        {
            List<SAL.PostRestockReq> postRestockReqs = new List<SAL.PostRestockReq>();
            App.LoggingService.Debug("SyncPostRestockReq", 1034, nameof(DAL2SALPostRestockReq));
            //Database
            foreach (var transactionDetail in transactionDetails)
            {
                // Created per record, so lines never leak between requisitions.
                List<SAL.PostLine> postLines = new List<SAL.PostLine>();
                SAL.PostRestockReq postRestockReq = new SAL.PostRestockReq();
                postRestockReq._ReqNum = transactionDetail.req_num;
                postRestockReq._LocMnemonic = transactionDetail.loc_mnemonic;
                postRestockReq._Note = transactionDetail.note;
                postRestockReq._UserName = transactionDetail.user_name;
                if (transactionDetail.offline_Lines != null)
                {
                    //Database OfflineLine
                    foreach (var dbLine in transactionDetail.offline_Lines)
                    {
                        SAL.PostLine line = new SAL.PostLine();
                        line._Qty = dbLine.qty.ToString();
                        line._Id = dbLine.id;
                        // The open quantity goes through Convert.ToString, while qty and line_num
                        // use ToString.
                        line._OpenQty = Convert.ToString(dbLine.openQty);
                        line._LineNum = dbLine.line_num.ToString();
                        line._LineId = dbLine.lineID;
                        line.Udfs = null;
                        line.Bins = null;
                        postLines.Add(line);
                    }
                }
                // Cleared first so that the payload only has UDFs when the record has them.
                postRestockReq.Udfs = null;
                if (transactionDetail?.udfs != null)
                {
                    //Database UDFs
                    List<SAL.TransferUDF> transferUDFs = new List<SAL.TransferUDF>();
                    if (transactionDetail.udfs != null)
                    {
                        foreach (var udf in transactionDetail.udfs)
                        {
                            SAL.TransferUDF tempudf = new SAL.TransferUDF()
                            {
                                _Name = udf.name,
                                _Value = udf.value
                            };
                            transferUDFs.Add(tempudf);
                        }
                        postRestockReq.Udfs = new SAL.TransferUDFs { Udf = transferUDFs };
                    }

                }
                postRestockReq.Lines = new SAL.PostLines { Line = postLines };
                postRestockReqs.Add(postRestockReq);
            }
            return postRestockReqs;
        }

        /// <summary>
        /// Builds one PostTransferReq per record. For outbound transfers the same location is also
        /// sent as the source location; in every case UDFs are copied when present and lines are
        /// always wrapped, possibly empty.
        /// </summary>
        public List<SAL.PostTransferReq> DAL2SALPostTransferReq(List<DB.TransactionDetail> transactionDetails)
        {
            List<SAL.PostTransferReq> postTransferReqs = new List<SAL.PostTransferReq>();
            App.LoggingService.Debug("SyncPostTransferReq", 1097, nameof(DAL2SALPostTransferReq));
            //Database
            foreach (var transactionDetail in transactionDetails)
            {
                List<SAL.PostLine> postLines = new List<SAL.PostLine>();
                SAL.PostTransferReq postTransferReq = new SAL.PostTransferReq();
                postTransferReq._ReqNum = transactionDetail.req_num;
                postTransferReq._LocMnemonic = transactionDetail.loc_mnemonic;
                postTransferReq._Note = transactionDetail.note;
                postTransferReq._UserName = transactionDetail.user_name;
                if (transactionDetail.offline_Lines != null)
                {
                    //Database OfflineLine
                    foreach (var dbLine in transactionDetail.offline_Lines)
                    {
                        SAL.PostLine line = new SAL.PostLine();
                        line._Qty = dbLine.qty.ToString();
                        line._Id = dbLine.id;
                        line._OpenQty = Convert.ToString(dbLine.openQty);
                        line._LineNum = dbLine.line_num.ToString();
                        line._LineId = dbLine.lineID;
                        line.Udfs = null;
                        line.Bins = null;
                        postLines.Add(line);
                    }
                }
                postTransferReq.Udfs = null;
                // An exact Equals match on req_type against the outbound constant; a null req_type
                // throws. Inbound or other types skip _SourceLocMnemonic.
                if (transactionDetail.req_type.Equals(Constants.OUTBOUND_TRANSFER_REQ))
                {
                    // The record stores one location, so for outbound transfers it serves as both
                    // _LocMnemonic and the source.
                    postTransferReq._SourceLocMnemonic = transactionDetail.loc_mnemonic;
                    if (transactionDetail.udfs != null)
                    {
                        //Database UDFs
                        List<SAL.TransferUDF> transferUDFs = new List<SAL.TransferUDF>();
                        if (transactionDetail.udfs != null)
                        {
                            foreach (var udf in transactionDetail.udfs)
                            {
                                SAL.TransferUDF tempudf = new SAL.TransferUDF()
                                {
                                    _Name = udf.name,
                                    _Value = udf.value
                                };
                                transferUDFs.Add(tempudf);
                            }
                            postTransferReq.Udfs = new SAL.TransferUDFs { Udf = transferUDFs };
                        }
                    }
                    else
                    {
                        postTransferReq.Udfs = null;
                    }
                }
                else if (transactionDetail.udfs != null)
                {
                    //Database UDFs
                    List<SAL.TransferUDF> transferUDFs = new List<SAL.TransferUDF>();
                    if (transactionDetail.udfs != null)
                    {
                        foreach (var udf in transactionDetail.udfs)
                        {
                            SAL.TransferUDF tempudf = new SAL.TransferUDF()
                            {
                                _Name = udf.name,
                                _Value = udf.value
                            };
                            transferUDFs.Add(tempudf);
                        }
                        postTransferReq.Udfs = new SAL.TransferUDFs { Udf = transferUDFs };
                    }
                }
                // Lines are always set, even when empty, matching DAL2SALPostRestockReq.
                postTransferReq.Lines = new SAL.PostLines { Line = postLines };
                postTransferReqs.Add(postTransferReq);
            }
            return postTransferReqs;
        }
        #endregion
    }
}
