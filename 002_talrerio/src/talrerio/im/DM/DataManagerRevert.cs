/*
 * Reverts local inventory records after a list of transactions, choosing a path by transaction
 * type. For returns and issues, it loads the inventory row at the transaction's location for each
 * component, or for the item itself when there are no components, and passes it with the
 * transaction to the matching update method. For destock, supplemental restock and cycle count, it
 * loads the inventory row and its undeleted bin, reverts the bin, then recalculates the inventory
 * from its bins. Failures are caught here: an MPException shows an alert, and database and other
 * exceptions are only logged.
 */
using talrerio.im.Entity;
using QuasaLio;
using QuasaLio.BusinessLayer.Entity;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.Logger;
using QuasaLio.Sync.DAL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.LatestVersion;
using SQLite;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {


        /// <summary>
        /// This method revert inventory Data With Transactions. 
        /// </summary>
        public async Task RevertBackInventory<T>(List<T> inv, TransactionType transactionType)
        {
            // Exceptions are not rethrown, so the caller cannot tell whether a revert failed. A
            // null list throws at the Count check and is logged by the general catch. An empty
            // list does nothing.
            try
            {
                // if cycle Count and Return-> either local or server transaction not exist-> re-calculate ROd to previous
                if (inv.Count > 0)
                {

                    // The element type T must match the cast for the chosen case. For example,
                    // passing IssueInv items with TransactionType.Return makes Cast throw
                    // InvalidCastException, which is caught and logged by the last handler.
                    switch (transactionType)
                    {
                        case TransactionType.Return:
                            var returnInvs = inv.Cast<ReturnInv>().ToList();

                            foreach (var issue in returnInvs)
                            {
                                // A transaction with a non-empty component list is reverted once
                                // per component. Otherwise the item's own inventory is used.
                                if (issue.Components != null && issue.Components?.Component?.Count > 0)
                                {
                                    foreach (var component in issue.Components?.Component)
                                    {
                                        //update return  transactions for components
                                        // component current RoD
                                        QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory componentInventory =
                                            await InventoryRepository.Get(x => x.ItemID == component.ItemID && x.InventoryLocationID == issue.LocID);

                                        // Each call gets the parent return together with one
                                        // component's inventory row. The row is passed as is, even
                                        // when the lookup finds nothing.
                                        await this.UpdateReturnTransaction(issue, componentInventory);
                                    }
                                }
                                else
                                {
                                    //update Return transaction
                                    QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory itemInventory =
                                        await InventoryRepository.Get(x => x.ItemID == issue.ItemID && x.InventoryLocationID == issue.LocID);

                                    // The item's inventory row is looked up by item and location
                                    // and may be null when no row matches.
                                    await this.UpdateReturnTransaction(issue, itemInventory);

                                }
                            }

                            break;
                        case TransactionType.Issue:
                            var issueInvs = inv.Cast<IssueInv>().ToList();
                            foreach (var issue in issueInvs)
                            {
                                //for each issue check component exist or not
                                if (issue.Components != null && issue.Components?.Component?.Count > 0)
                                {
                                    // As with returns, an issue is updated once for each
                                    // component, using that component's inventory at the issue's
                                    // location.
                                    foreach (var component in issue.Components?.Component)
                                    {
                                        //update issue transactions for components
                                        //update component current RoD
                                        QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory componentInventory =
                                            await InventoryRepository.Get(x => x.ItemID == component.ItemID && x.InventoryLocationID == issue.LocID);

                                        await this.UpdateIssueTransaction(issue, componentInventory);
                                    }
                                }
                                else
                                {
                                    //update Issue transaction
                                    QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory itemInventory =
                                        await InventoryRepository.Get(x => x.ItemID == issue.ItemID && x.InventoryLocationID == issue.LocID);

                                    // This runs only when the issue has no components.
                                    await this.UpdateIssueTransaction(issue, itemInventory);

                                }
                            }

                            break;
                        // Destock, supplemental restock and cycle count share one path, and all
                        // three treat their items as CycleCountInv.
                        case TransactionType.Destock:
                        case TransactionType.SupplementalRestock:
                        case TransactionType.CycleCount:
                            var cycleInvs = inv.Cast<CycleCountInv>().ToList();
                            foreach (var cycle in cycleInvs)
                            {
                                QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory inventory =
                                    await InventoryRepository.Get(x => x.ItemID == cycle.ItemID && x.InventoryLocationID == cycle.LocID);

                                // Items with no inventory row at that location are skipped. Only a
                                // bin with a null DeleteDate is looked up, and it is reverted
                                // before RevertInvQtyAsPerInvBins runs on the same inventory row.
                                if (inventory != null)
                                {
                                    //update cycle count latest transaction 
                                    await this.revertCycleCountInventoryBinInLocalDeltaDB(await InventoryBinRepository.Get(x => x.BinID == cycle.BinID && x.InventoryID == inventory.ID && x.DeleteDate == null), cycle, inventory, transactionType);

                                    //update RoD and FinalQty
                                    await RevertInvQtyAsPerInvBins(inventory);
                                }
                            }
                            break;
                    }

                }
            }
            catch (MPException mpe)
            {
                // Only this exception type reaches the user as an alert.
                await ShowExceptionAlert(mpe);
            }
            catch (SQLiteException exp)
            {
                // Database errors are logged with their message only.
                App.LoggingService.Info("Database exception in Transaction API : " + exp.Message);
            }
            catch (Exception exp)
            {
                App.LoggingService.Info("Exception in Transaction API:" + exp.Message);
            }
        }
    }
}
