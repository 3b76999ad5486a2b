using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im.Utility;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {

        /*This function updates the selected item quantity  based on the type of request 
         * if request type is Restock or Transfer the quantity is incremented 
         * otherwise (release) the quantity is decremented  
         */
        public async Task GiveInRestock(string ItemID, int qoh, string reqType)
        {
            // Guid.Parse throws on a null or malformed ItemID, so bad input fails here before any
            // lookup.
            Guid itemGuid = Guid.Parse(ItemID);

            Location location =await DataManager.Instance.LocationRepository.Get(x => x.Mnemonic == _configuration.DefaultLocation, 1);

            if(location != null)
            {
                var inventory = await DataManager.Instance.InventoryRepository.Get(x => x.InventoryLocationID ==location.ID && x.ItemID == itemGuid, 1);

                if (inventory!=null)
                {

                    // The release and transfer branches use this converted amount, also for the
                    // open transfer amounts, which are stored converted; the restock branch uses
                    // raw qoh. Example: qoh 3 with factor 12 gives 36.
                    int quantity = qoh * Convert.ToInt32(inventory.IssueConversionFactor);                   

                    var inventoryBin = await DataManager.Instance.InventoryBinRepository. Get(x => x.InventoryID == inventory.ID && x.DeleteDate==null, 1);

                    if(inventoryBin!=null)
                    {
                        // Any reqType other than restock or transfer counts as a release,
                        // including an unknown or null type.
                        if(reqType == Constants.RESTOCK_REQ)
                        {
                            // Restock adds qoh unconverted to stock and bin, and the open restock
                            // amount drops by the same qoh.
                            inventory.Quantity = inventory.Quantity + qoh;
                            inventory.OpenRestockQuantity = inventory.OpenRestockQuantity - qoh;

                            inventoryBin.Quantity =inventoryBin.Quantity+ qoh;

                        }
                        else if (reqType == Constants.TRANSFER_REQ)
                        {
                            inventory.Quantity = inventory.Quantity + quantity;
                            inventory.OpenTransferQuantityIn = inventory.OpenTransferQuantityIn - quantity;

                            inventoryBin.Quantity = inventoryBin.Quantity + quantity;
                        }
                        else
                        {
                            inventory.Quantity = inventory.Quantity - quantity;
                            inventoryBin.Quantity = inventoryBin.Quantity - quantity;
                            inventory.OpenTransferQuantityOut = inventory.OpenTransferQuantityOut - quantity;

                        }
                        // The inventory row is saved before its bin, so a failed bin update leaves
                        // the two quantities out of step.
                        await DataManager.Instance.InventoryRepository.Update(inventory, 1);

                        await DataManager.Instance.InventoryBinRepository.Update(inventoryBin, 1);
                    }
                }
            }
        }
    }
}
