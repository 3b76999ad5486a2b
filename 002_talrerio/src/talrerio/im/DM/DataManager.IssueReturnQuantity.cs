/*
 * Adjusts stored stock levels for an inventory item and its bin record through the
 * InventoryRepository and InventoryBinRepository that DataManager holds. The IssueInv and
 * ReturnInv overloads parse the transaction quantity, scale it by the item's
 * IssueConversionFactor, and apply the same change to the inventory and to its matching bin. The
 * IssueInv overload adds and the ReturnInv overload subtracts. The single-argument overload
 * instead rebuilds the item's quantity from its live bins.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im.Entity;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {
        /// <summary>
        /// A null inventory makes the call do nothing. The inventory is saved before the bin
        /// lookup, so when no bin matches, only the inventory changes.
        /// </summary>
        private async Task UpdateInventoryQuantity(Inventory inventory, IssueInv issue)
        {
            if (inventory != null)
            {
                double issQty;
                // If _Qty does not parse, issQty stays 0 and the quantity is left unchanged.
                double.TryParse(issue._Qty, out issQty);
                // When IssueConversionFactor is null the issued amount is added unconverted;
                // otherwise, for example, 3 issued at factor 12
                // adds 36.
                inventory.Quantity = inventory.Quantity + (issQty * (inventory.IssueConversionFactor ?? 1));
                await InventoryRepository.UpdateWithChildren(inventory);
                // The bin counts only while its DeleteDate is null. It gets the same converted
                // change as the inventory, so the two move in step.
                var invBin = await InventoryBinRepository.Get(x => x.InventoryID.Equals(inventory.ID) && x.DeleteDate == null);
                if (invBin != null)
                {
                    invBin.Quantity = invBin.Quantity + (issQty * (inventory.IssueConversionFactor ?? 1));
                    await InventoryBinRepository.Update(invBin);
                }
            }
        }

        /// <summary>
        /// This overload does the same steps in the same order as the IssueInv one, with the sign
        /// reversed.
        /// </summary>
        private async Task UpdateInventoryQuantity(Inventory inventory, ReturnInv issue)
        {
            if (inventory != null)
            {
                double issQty;
                double.TryParse(issue._Qty, out issQty);
                // A return subtracts the converted amount; a null factor subtracts it unconverted.
                inventory.Quantity = inventory.Quantity - (issQty * (inventory.IssueConversionFactor ?? 1));
                await InventoryRepository.UpdateWithChildren(inventory);
                var invBin = await InventoryBinRepository.Get(x => x.InventoryID.Equals(inventory.ID) && x.DeleteDate == null);
                if (invBin != null)
                {
                    invBin.Quantity = invBin.Quantity - (issQty * (inventory.IssueConversionFactor ?? 1));
                    await InventoryBinRepository.Update(invBin);
                }
            }
        }

        private async Task UpdateInventoryQuantity(Inventory updatedInventory)
        {
            // Bins with a DeleteDate set are excluded from the total.
            var inventorries = await InventoryBinRepository.GetAllWithChildren(x => x.DeleteDate == null && x.InventoryID.Equals(updatedInventory.ID));
            // The quantity is the plain sum of bin quantities, with no conversion factor. For
            // example, live bins holding 4 and 6 give 10, and no live bins give 0.
            updatedInventory.Quantity = inventorries.Sum(b => b.Quantity);
            await InventoryRepository.UpdateWithChildren(updatedInventory);
        }
    }
}
