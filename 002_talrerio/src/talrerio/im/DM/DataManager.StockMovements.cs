/*
 * Applies a batch of inventory transactions to the local stock and then requests a bin refresh
 * when online. UpdateInventory casts the list according to the transaction type. Issues and
 * returns go to UpdateIssue or UpdateReturn, once per item or once per component. Destock,
 * supplemental restock and cycle count update the matching bin quantity and then recompute the
 * inventory total from its bins. Exceptions raised while processing are shown as an alert or
 * logged instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Serialization;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using QuasaLio;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.Logger;
using QuasaLio.Sync.DAL;
using Newtonsoft.Json;
using Plugin.Connectivity;
using SQLite;
using Xamarin.Forms;
using System.Linq.Expressions;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {


        /// <summary>
        /// T must match the class cast for the transaction type, or Cast throws an
        /// InvalidCastException that the general handler logs. Types with no case still reach the
        /// sync call.
        /// </summary>
        public async Task UpdateInventory<T>(List<T> inv, TransactionType transactionType)
        {
            // An empty list does nothing, not even the sync call.
            if (inv.Count > 0)
            {
                try
                {
                    switch (transactionType)
                    {
                        case TransactionType.Issue:
                            {
                                var issueList = inv.Cast<IssueInv>().ToList();
                                foreach (var issue in issueList)
                                {
                                    // When an issue has components, each component's quantity is
                                    // applied and the parent's own quantity is ignored.
                                    if (issue?.Components?.Component?.Count > 0)
                                    {
                                        foreach (var Item in issue.Components?.Component)
                                        {
                                            // A failed parse leaves qty at 0, so an unparseable
                                            // quantity such as "abc" still calls UpdateIssue with
                                            // 0.
                                            double.TryParse(Item._Qty, out var qty);
                                            await UpdateIssue(transactionType, Item.ItemID, qty);
                                        }
                                    }
                                    else
                                    {
                                        double.TryParse(issue._Qty, out var qty);
                                        await UpdateIssue(transactionType, issue.ItemID, qty);
                                    }
                                }
                                break;
                            }
                        case TransactionType.Return:
                            {
                                var returnList = inv.Cast<ReturnInv>().ToList();
                                foreach (var Return in returnList)
                                {
                                    // Same split as for issues: the components replace the
                                    // return's own quantity.
                                    if (Return.Components?.Component?.Count > 0)
                                    {
                                        foreach (var Item in Return.Components?.Component)
                                        {
                                            // As with issues, a quantity that does not parse is
                                            // applied as 0.
                                            double.TryParse(Item._Qty, out var qty);
                                            await UpdateReturn(transactionType, Item.ItemID, qty);
                                        }
                                    }
                                    else
                                    {
                                        double.TryParse(Return._Qty, out var qty);
                                        await UpdateReturn(transactionType, Return.ItemID, qty);
                                    }
                                }
                                break;
                            }
                        case TransactionType.Destock:
                        case TransactionType.SupplementalRestock:
                        case TransactionType.CycleCount:
                            {
                                var destock = inv.Cast<CycleCountInv>().ToList();
                                foreach (var issue in destock)
                                {
                                    // The row must match both the item and the current location; a
                                    // record without one is skipped silently.
                                    var localInventory = await InventoryRepository?.Get(x => x.ItemID.Equals(issue.ItemID) && x.InventoryLocationID == Settings.CurrentLocationID);
                                    if (localInventory is not null)
                                    {
                                        // Soft-deleted bins are excluded, and a missing bin is
                                        // passed on as null.
                                        var localInventoryBin = await InventoryBinRepository?.Get(x => x.BinID == issue.BinID && x.InventoryID.Equals(localInventory.ID) && x.DeleteDate == null);
                                        await updateInventoryAtBinQty(localInventoryBin, Convert.ToString(issue._Qty), localInventory, transactionType);
                                        // This must come after the bin update so the recomputed
                                        // total includes the new bin quantity.
                                        await UpdateInvQtyAsPerInvBins(localInventory);
                                    }
                                }
                                break;
                            }
                    }

                    // This runs once, after every record has been applied; the result of
                    // GetInventoryBin is not awaited.
                    if (IsConnectedToIntrenet())
                    {
                        //WS Call
                        SyncService.Instance?.GetInventoryBin();
                    }
                }
                catch (MPException ex)
                {
                    // Application exceptions are shown to the user, while the other failures below
                    // are only logged, with codes 3043 and 3044.
                    await ShowExceptionAlert(ex);
                }
                catch (SQLiteException ex)
                {
                    App.LoggingService.Info("Database exception in Transaction API : " + ex.Message, null, 3043, "SaveInventoryInLocalDeltaDb");
                }
                catch (Exception ex)
                {
                    App.LoggingService.Info("Exception in Transaction API:" + ex.Message, null, 3044, "SaveInventoryInLocalDeltaDb");
                }
            }
        }
    }
}
