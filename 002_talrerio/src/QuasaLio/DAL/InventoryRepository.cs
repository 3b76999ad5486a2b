/*
 * Saves inventory rows keyed on item_name together with loc_mnemonic. SaveInventories reads the
 * table once, updates the matches and bulk inserts the rest. SaveInventoriesWithChildren queries
 * per row and uses the WithChildren calls, so related child records are written with each
 * inventory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;

namespace QuasaLio.DAL
{
    #region

    /// <summary>
    /// Inventory repository.
    /// </summary>
    public class InventoryRepository : Repository<Inventory>
    {
        /// <summary>
        /// Saves the inventories.
        /// </summary>
        /// <returns>The inventories.</returns>
        /// <param name="inventories">Inventories.</param>
        public async Task SaveInventories(List<Inventory> inventories)
        {
            var dbinventories = await Get();
            // An empty or missing table skips matching, and every incoming row is inserted in one
            // call.
            if (dbinventories == null || dbinventories.Count <= 0)
            {
                await InsertAll(inventories);
            }
            else
            {
                var newInvs = new List<Inventory>();
                foreach (var inventory in inventories)
                {
                    // Both fields must match; the same item_name at two locations counts as two
                    // separate rows.
                    var invs = dbinventories.FirstOrDefault(x =>
                                  x.item_name.Equals(inventory.item_name)
                                  && x.loc_mnemonic.Equals(inventory.loc_mnemonic));
                    if (invs != null)
                    {
                        // The incoming object is written as given; unlike the bin and requisition
                        // repositories, nothing is copied from the stored row first.
                        await Update(inventory);
                    }
                    else
                    {
                        newInvs.Add(inventory);
                    }
                }

                if (newInvs.Count > 0)
                {
                    await InsertAll(newInvs);
                }
            }
        }

        /// <summary>
        /// Saves the inventories with children.
        /// </summary>
        /// <returns>The inventories with children.</returns>
        /// <param name="inventories">Inventories.</param>
        public async Task SaveInventoriesWithChildren(List<Inventory> inventories)
        {
            foreach (var inventory in inventories)
            {
                // One database query per inventory, rather than a single table read as in
                // SaveInventories.
                var dbInv = await Get(x => x.item_name.Equals(inventory.item_name)
                                       && x.loc_mnemonic.Equals(inventory.loc_mnemonic));
                if (dbInv != null)
                {
                    await UpdateWithChildren(inventory);
                }
                else
                {
                    await InsertWithChildren(inventory);
                }
            }
        }
    }
    #endregion
}
