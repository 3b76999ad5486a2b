/*
 * Stores synced KitInventory records. An empty table gets a bulk insert; otherwise each record is
 * inserted or updated by ID.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace QuasaLio.Sync.DAL
{
    public class KitInventoryRepository : Repository<KitInventory>
    {
        public async Task Save(List<KitInventory> enity)
        {
            var data = await Get(1);
            // If Get returns null, null <= 0 is false, so the per-item path runs instead of the
            // bulk insert.
            if (data?.Count <= 0)
            {
                await InsertAll(enity, 1);
            }
            else
            {
                // A null list writes nothing here, and each item costs one lookup.
                foreach (var item in enity ?? new List<KitInventory>())
                {
                    if ((await Get(x => x.ID == item.ID, 1)) == null)
                    {
                        await Insert(item, 1);
                    }
                    else
                    {
                        await Update(item, 1);
                    }
                }
            }
        }
    }
}
