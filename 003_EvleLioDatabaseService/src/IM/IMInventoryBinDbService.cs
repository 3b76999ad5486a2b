/*
 * Reads and writes InventoryBin rows on the TalreRioIM connection, passing that connection on
 * every repository call. Saving a list bulk-inserts it when the stored table is empty. Otherwise
 * each bin is looked up by item_n_loc, then updated if found or inserted if not. The single-bin
 * save applies that same keyed upsert to one bin.
 */
using EvleLio.Utils;
using talrerio.im.Db_Entity;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace EvleLio.DatabaseService.IM
{
    public class IMInventoryBinDbService : Repository<InventoryBin>
    {
        public async Task<List<InventoryBin>> GetInventoryAtBinsFromIM()
        {
            return await GetAllWithChildren(connection:CoreDbConnectionType.TalreRioIM);
        }

        public async Task SaveInventoryAtBinsInIM(List<InventoryBin> inventoryAtBins)
        {
            // If Get returns null rather than a list, null <= 0 is false, so the code takes the
            // per-item branch instead of the bulk insert.
            if ((await Get(CoreDbConnectionType.TalreRioIM))?.Count <= 0)
            {
                await InsertAll(inventoryAtBins, CoreDbConnectionType.TalreRioIM);
            }
            else if (inventoryAtBins != null)
            {
                foreach (InventoryBin item in inventoryAtBins)
                {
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

        public async Task SaveInventoryBinInIM(InventoryBin InventoryAtBin)
        {
            if ((await Get(x => x.item_n_loc == InventoryAtBin.item_n_loc, CoreDbConnectionType.TalreRioIM)) == null)
            {
                await Insert(InventoryAtBin, CoreDbConnectionType.TalreRioIM);
            }
            else
            {
                await Update(InventoryAtBin, CoreDbConnectionType.TalreRioIM);
            }
        }
    }
}
