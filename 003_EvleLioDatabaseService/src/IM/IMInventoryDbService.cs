/*
 * Reads and writes Inventory rows on the TalreRioIM connection, with every repository call naming
 * that connection. A list save bulk-inserts when no rows are stored yet. Otherwise it upserts item
 * by item, looking each one up by item_n_loc. SaveInventoryInIM does the same
 * lookup-then-insert-or-update for a single record.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using talrerio.im.Db_Entity;
using EvleLio.Utils;

namespace EvleLio.DatabaseService.IM
{
    public class IMInventoryDbService : Repository<Inventory>
    {
        public async Task<List<Inventory>> GetInventoriesFromIM()
        {
            return await GetAllWithChildren(connection: CoreDbConnectionType.TalreRioIM);
        }

        public async Task SaveInventoriesInIM(List<Inventory> inventories)
        {
            if ((await Get(CoreDbConnectionType.TalreRioIM))?.Count <= 0)
            {
                await InsertAll(inventories, CoreDbConnectionType.TalreRioIM);
            }
            else if (inventories != null)
            {
                foreach (Inventory item in inventories)
                {
                    // Matching is by item_n_loc, not by an ID, and each item costs one lookup
                    // before its write. If two items in the list share item_n_loc, the second
                    // updates the row the first inserted.
                    if ((await Get(x => x.item_n_loc == item.item_n_loc, CoreDbConnectionType.TalreRioIM)) == null)
                    {
                        await Insert(item, CoreDbConnectionType.TalreRioIM);
                    }
                    else
                    {
                        await Update(item, CoreDbConnectionType.TalreRioIM);
                    }
                }
            }
        }

        public async Task SaveInventoryInIM(Inventory inventory)
        {
            if ((await Get(x => x.item_n_loc == inventory.item_n_loc, CoreDbConnectionType.TalreRioIM)) == null)
            {
                await Insert(inventory, CoreDbConnectionType.TalreRioIM);
            }
            else
            {
                await Update(inventory, CoreDbConnectionType.TalreRioIM);
            }
        }
    }
}
