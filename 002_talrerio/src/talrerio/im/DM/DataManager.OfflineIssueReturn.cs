/*
 * Records issue and return transactions on the device so they can be kept while offline. Each
 * method turns a list of inventory line items into one OfflineTransaction with one
 * TransactionDetail per item. It copies each item's udfs, refs and bundle components into offline
 * child records, and stores the item's current quantity at the current location as previousQty.
 * The transaction is saved with its children through _offlineTranRepo, and a 200 OK response with
 * no body is returned, so callers can handle an offline save like a successful API reply. SQLite
 * errors come back as a custom error with code 1100; other exceptions are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using SQLite;
using QuasaLio.DAL;
using Db_Entity = talrerio.im.Db_Entity;
using System.Xml.Serialization;
using Xamarin.Essentials;
using System.Net.Http;
using Plugin.Connectivity;
using Location = QuasaLio.BusinessLayer.Entity.DeltaEntities.Location;
using talrerio.im.Db_Entity;


namespace talrerio.im.DM
{
    /// <summary>
    /// Get Data
    /// This class is used as data controller. All request and responses data parsing are handle here
    /// </summary>
    public sealed partial class DataManager
    {
                
        /// <summary>
        /// Builds and saves one offline issue transaction. The header takes the enum name of
        /// transactionType and Settings.CurrentLocationID, while each detail keeps the item's own
        /// LocID.
        /// </summary>
        public async Task<ResponseDetails> OfflineIssue(TransactionType transactionType, bool isBatch, List<IssueInv> issueInvs)
        {         
            try
            {
                var trans = new OfflineTransaction();
                var details = new List<TransactionDetail>();

                trans.transaction_type = transactionType.ToString();
                trans.is_batch = isBatch;
                trans.LocationID = Settings.CurrentLocationID;


                foreach (var issue in issueInvs)
                {
                    // Looks up the inventory row for this item at the current location. If there
                    // is no row, inventory is null and so is the quantity passed on.
                    var inventory = await InventoryRepository.Get(x => x.ItemID.Equals(issue.ItemID) && x.InventoryLocationID == Settings.CurrentLocationID, 1);
                    // Convert.ToString on null gives an empty string and TryParse then sets
                    // previousQty to 0. Any other text that is not a plain integer, such as "2.5",
                    // also gives 0, while a quantity of 12 gives 12.
                    int.TryParse(Convert.ToString(inventory?.Quantity), out var previousQty);
                    // item_name is filled from _ItemID and ItemID from ItemID. due_date is the
                    // current transaction time from _utility, not a value taken from the input.
                    var detail = new TransactionDetail
                    {
                        issue_to = issue._IssueTo,
                        loc_mnemonic = issue._LocMnemonic,
                        ItemID = issue.ItemID,
                        item_name = issue._ItemID,
                        item_short_description = issue._Itemshortdesc,
                        item_long_description = issue._Itemlongdesc,
                        issue_Uom = issue._Issue_Uom,
                        qty = _utility.ConvertInt(issue._Qty),
                        note = issue._Note,
                        due_date = _utility.GetCurrentTransDateTime(),
                        LocationID = issue.LocID,
                        previousQty = previousQty,
                    };
                    // udfs are copied only when both the Udfs wrapper and its Udf list are
                    // present. Otherwise detail.udfs is left as TransactionDetail sets it.
                    if (issue.Udfs != null)
                    {
                        if (issue.Udfs.Udf != null)
                        {
                            var udfs = new List<OfflineUdf>();
                            foreach (var udf in issue.Udfs.Udf)
                            {
                                var issueUdf = new OfflineUdf
                                {
                                    name = udf._Name,
                                    value = udf._Value,
                                    Required = udf._Required,
                                    Type = udf._Type
                                };
                                udfs.Add(issueUdf);
                            }
                            detail.udfs = udfs;
                        }
                    }
                    // Refs follow the same two-level null check, copying only name and value into
                    // OfflineReferences.
                    if (issue.Refs != null)
                    {
                        if (issue.Refs.Ref != null)
                        {
                            var item_ref = new List<OfflineReferences>();
                            foreach (var r in issue.Refs.Ref)
                            {
                                var item = new OfflineReferences
                                {
                                    name = r._Name,
                                    value = r._Value
                                };
                                item_ref.Add(item);
                            }
                            detail.refs = item_ref;
                        }
                    }
                    // Bundle components are copied with their quantity converted by
                    // _utility.ConvertInt, and item_name is taken from the component's _Id.
                    if (issue.Components != null)
                    {
                        if (issue.Components.Component != null)
                        {
                            var components = new List<OfflineBundleComponent>();
                            foreach (var component in issue.Components.Component)
                            {
                                var comp = new OfflineBundleComponent
                                {
                                    qty = _utility.ConvertInt(component._Qty),
                                    ItemID = component.ItemID,
                                    _sdesc = component._sdesc,
                                    _ldesc = component._ldesc,
                                    _issue_uom = component._issue_uom,
                                    item_name = component._Id
                                };
                                components.Add(comp);
                            }
                            detail.offline_Bundle_Components = components;
                        }
                    }
                    details.Add(detail);
                }
                // The details must be attached before the save below, because the header and its
                // details are stored in one call.
                trans.transactionDetail = details;

                // Persists the header together with its detail, udf, ref and component children.
                await _offlineTranRepo.SaveOfflineTransactionsWithChildren(trans);

                // Builds a synthetic success reply: the status code is the string "200", the text
                // is "OK" and the body is null.
                var response = _utility.GetEmptyResponse();
                response.ResponseMessage.Status._Code = "200";
                response.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                response.ResponseMessage.Body = null;

                trans = null;
                details = null;

               return response;
            }
            catch (SQLiteException dbex)
            {
                // A database failure is logged and returned as an error response with code "1100"
                // instead of being thrown, so the caller still gets a ResponseDetails.
                App.LoggingService.Info("Database exception in OfflineIssue API : " + dbex.Message);
           
                return GetCustomError(dbex.Message, 1100.ToString());
            }
            catch (Exception e)
            {
                // Any other failure is logged and then propagated to the caller.
                App.LoggingService.Info("Exception in OfflineIssue API :" + e.Message);
         
                throw e;
            }
        }

        /// <summary>
        /// Mirrors OfflineIssue for returns: the list, although named issueInvs, holds ReturnInv
        /// items, and each detail records returned_by instead of issue_to.
        /// </summary>
        public async Task<ResponseDetails> OfflineReturn(TransactionType transactionType, bool isBatch, List<ReturnInv> issueInvs)
        {
            try
            {
                var trans = new OfflineTransaction();              

                var details = new List<TransactionDetail>();

                // Replaces the shared _offlineTranRepo field with a new repository before saving.
                // OfflineIssue, by contrast, uses whatever instance the field currently holds.
                _offlineTranRepo = new OfflineTransactionRepository();

                trans.transaction_type = transactionType.ToString();
                trans.is_batch = isBatch;
                trans.LocationID = Settings.CurrentLocationID;

                // Declared outside the loop but overwritten on every pass. The out parameter of
                // TryParse is always assigned, so an item with no inventory row gets 0 rather than
                // the previous item's quantity.
                int previousQty;
                
                foreach (var returnInv in issueInvs)
                {
                    // Same lookup as in the issue path: the item at Settings.CurrentLocationID,
                    // not at the return line's LocID.
                    var inventory = await InventoryRepository.Get(x => x.ItemID.Equals(returnInv.ItemID) && x.InventoryLocationID == Settings.CurrentLocationID, 1);
                    int.TryParse(Convert.ToString(inventory?.Quantity), out previousQty);

                    // Field mapping matches the issue detail, with due_date again set to the
                    // current transaction time.
                    var detail = new TransactionDetail
                    {
                        returned_by = returnInv._ReturnedBy,
                        loc_mnemonic = returnInv._LocMnemonic,
                        ItemID = returnInv.ItemID,
                        item_name = returnInv._ItemID,
                        item_short_description = returnInv._Itemshortdesc,
                        item_long_description = returnInv._Itemlongdesc,
                        issue_Uom = returnInv._Issue_Uom,
                        qty = _utility.ConvertInt(returnInv._Qty),
                        note = returnInv._Note,
                        due_date = _utility.GetCurrentTransDateTime(),
                        previousQty = previousQty,
                        LocationID = returnInv.LocID
                    };
                    // udfs are copied only when both Udfs and Udf are non-null, as in the issue
                    // path.
                    if (returnInv.Udfs != null)
                    {
                        if (returnInv.Udfs.Udf != null)
                        {
                            var udfs = new List<OfflineUdf>();
                            foreach (var udf in returnInv.Udfs.Udf)
                            {
                                var issueUdf = new OfflineUdf
                                {
                                    name = udf._Name,
                                    value = udf._Value,
                                    Required = udf._Required,
                                    Type = udf._Type
                                };
                                udfs.Add(issueUdf);
                            }
                            detail.udfs = udfs;
                        }
                    }
                    // Refs are copied under the same two-level null check.
                    if (returnInv.Refs != null)
                    {
                        if (returnInv.Refs.Ref != null)
                        {
                            var item_ref = new List<OfflineReferences>();
                            foreach (var r in returnInv.Refs.Ref)
                            {
                                var item = new OfflineReferences
                                {
                                    name = r._Name,
                                    value = r._Value
                                };
                                item_ref.Add(item);
                            }
                            detail.refs = item_ref;
                        }
                    }
                    // Bundle components of the returned item are kept with the detail. Their
                    // quantities go through _utility.ConvertInt.
                    if (returnInv.Components != null)
                    {
                        if (returnInv.Components.Component != null)
                        {
                            var components = new List<OfflineBundleComponent>();
                            foreach (var component in returnInv.Components.Component)
                            {
                                var comp = new OfflineBundleComponent
                                {     
                                    qty = _utility.ConvertInt(component._Qty),
                                    _sdesc = component._sdesc,
                                    _ldesc = component._ldesc,
                                    _issue_uom = component._issue_uom,
                                    ItemID = component.ItemID,
                                    item_name = component._Id
                                };
                                components.Add(comp);
                            }
                            detail.offline_Bundle_Components = components;
                        }
                    }
                    details.Add(detail);
                }
                trans.transactionDetail = details;
                
                // Saves through the repository created at the top of this method.
                await _offlineTranRepo.SaveOfflineTransactionsWithChildren(trans);

                // Returns the same synthetic 200 OK reply with no body as the issue path.
                var response = _utility.GetEmptyResponse();
                response.ResponseMessage.Status._Code = "200";
                response.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                response.ResponseMessage.Body = null;

                return response;

            }
            catch (SQLiteException dbex)
            {
                // As with issues, SQLite errors are logged and turned into an error response with
                // code "1100".
                App.LoggingService.Info("Database exception in OfflineReturn API : " + dbex.Message);

                return GetCustomError(dbex.Message, 1100.ToString());
            }
            catch (Exception e)
            {
                // Other exceptions are logged and rethrown to the caller.
                App.LoggingService.Info("Exception in OfflineReturn API :" + e.Message);
                throw e;
            }
        }
        
    }
}
