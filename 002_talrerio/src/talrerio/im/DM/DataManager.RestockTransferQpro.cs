/*
 * Adjusts on-hand stock for one item at the configured default location after a restock or
 * transfer. It resolves the location by mnemonic, then the item's inventory record there, then
 * that inventory's first non-deleted bin, and changes both quantities by the same amount. The
 * inventory is written back before the bin. If any of the three lookups finds nothing, no record
 * is changed.
 */
using FFImageLoading;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.Sync.DAL;
using talrerio.im.Entity;
using talrerio.im.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace talrerio.im.DM
    {
    public sealed partial class DataManager
        {

        /// <summary>
        /// reqType picks the direction: RESTOCK_REQ subtracts qoh as given, TRANSFER_REQ subtracts
        /// the converted quantity, and any other value adds the converted quantity.
        /// </summary>
        private async Task RestockTransferQproProcess(System.Guid ItemID, int qoh , string reqType)
            {
            var location = await DataManager.Instance.LocationRepository.Get(x => x.Mnemonic == this._configuration.DefaultLocation, 1);
            if (location != null)
                {
                var inventory = await DataManager.Instance.InventoryRepository.Get(x => x.InventoryLocationID == location.ID && x.ItemID == ItemID, 1);
                if (inventory != null)
                    {
                    // qoh is scaled by the inventory's IssueConversionFactor; for example, qoh 5
                    // with a factor of 12 gives 60. It is computed for every reqType but used only
                    // in the transfer and fallback branches.
                    var restockqty = qoh * Convert.ToInt32(inventory.IssueConversionFactor);
                    var inventorybin = await DataManager.Instance.InventoryBinRepository.Get(x => x.InventoryID == inventory.ID && x.DeleteDate == null, 1);
                    if (inventorybin != null)
                        {
                        if (reqType == talrerio.im.Utility.Constants.RESTOCK_REQ)
                            {
                            // Restocks use the raw qoh, so with qoh 5 and factor 12 both
                            // quantities drop by 5, not 60.
                            inventory.Quantity = inventory.Quantity - qoh;
                            inventorybin.Quantity = inventorybin.Quantity - qoh;
                            }
                        else if (reqType == talrerio.im.Utility.Constants.TRANSFER_REQ)
                            {
                            inventory.Quantity = inventory.Quantity - restockqty;
                            inventorybin.Quantity = inventorybin.Quantity - restockqty;
                            }
                        else
                            {
                            inventory.Quantity = inventory.Quantity + restockqty;
                            inventorybin.Quantity = inventorybin.Quantity + restockqty;
                            }
                        // Both records are saved only when the bin exists: the inventory first,
                        // then the bin, as two separate awaited calls.
                        await DataManager.Instance.InventoryRepository.Update(inventory, 1);
                        await DataManager.Instance.InventoryBinRepository.Update(inventorybin, 1);
                        }
                    }
                }
            }
        }
    }
