/*
 * Adjusts an item's inventory quantity at the current location. The decrease and increase methods
 * scale the given quantity by the record's IssueConversionFactor, save the inventory record, then
 * pass the unscaled quantity, as a string, to the four-argument updateInventoryAtBinQty for an
 * undeleted bin. The one-argument updateInventoryAtBinQty instead rebuilds an inventory's Quantity
 * as the sum of its undeleted bins.
 */
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Plugin.Connectivity;
using Plugin.Multilingual;
using Plugin.Permissions.Abstractions;
using Plugin.SimpleAudioPlayer;
using Plugin.Vibrate.Abstractions;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;


using DeltaEntities = QuasaLio.BusinessLayer.Entity.DeltaEntities;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {
        public async Task decreaseInventoryQty(Guid ItemID, double Qty, TransactionType transactionType)
        {
            DeltaEntities.Inventory inventoryobj = await InventoryRepository.Get(x => x.ItemID == ItemID && x.InventoryLocationID == Settings.CurrentLocationID);
            // If the item has no inventory row at this location, nothing changes and no error is
            // raised.
            if (inventoryobj != null)
            {
                // Qty is in issue units: Qty 2 with IssueConversionFactor 12 lowers Quantity by
                // 24. No lower bound is checked, so Quantity can go negative.
                inventoryobj.Quantity -= Qty * inventoryobj.IssueConversionFactor;
                await InventoryRepository.UpdateWithChildren(inventoryobj);
                var inventoryBin = await InventoryBinRepository.Get(x => x.InventoryID == inventoryobj.ID && x.DeleteDate == null);
                if (inventoryBin != null)
                {
                    // The bin call gets the raw Qty, not the converted amount.
                    await updateInventoryAtBinQty(inventoryBin, Convert.ToString(Qty), inventoryobj, transactionType);

                }
            }

        }

        public async Task increaseInventoryQty(Guid ItemID, double Qty, TransactionType transactionType)
        {
            DeltaEntities.Inventory inventoryObject = await InventoryRepository.Get(x => x.ItemID == ItemID && x.InventoryLocationID == Settings.CurrentLocationID);
            if (inventoryObject != null)
            {
                inventoryObject.Quantity += Qty * inventoryObject.IssueConversionFactor;
                await InventoryRepository.UpdateWithChildren(inventoryObject);
                var inventoryBin = await InventoryBinRepository.Get(x => x.InventoryID == inventoryObject.ID && x.DeleteDate == null);
                if (inventoryBin != null)
                {
                    await updateInventoryAtBinQty(inventoryBin, System.Convert.ToString(Qty), inventoryObject, transactionType);

                }
            }

        }
        public async Task updateInventoryAtBinQty(DeltaEntities.Inventory inventory)
        {
            var invBinList = await InventoryBinRepository.GetAllWithChildren(x => x.DeleteDate == null && x.InventoryID == inventory.ID);

            // This replaces the stored total with the bin sum. With no undeleted bins the sum is
            // 0.
            inventory.Quantity = invBinList.Sum(b => b.Quantity);

            await InventoryRepository.UpdateWithChildren(inventory);

        }
    }
}
