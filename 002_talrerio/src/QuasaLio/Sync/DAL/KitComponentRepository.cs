/*
 * Saves a batch of kit components, bulk-inserting when the table is empty and otherwise inserting
 * or updating each record by ID.
 */
using FFImageLoading.Helpers;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuasaLio.Sync.DAL
{
    public class KitComponentRepository : Repository<KitComponent>
    {
        public async Task Save(List<KitComponent> enity)
        {
            // A null result from Get makes null <= 0 false, so the per-item path runs, which
            // treats a null batch as empty.
            if ((await Get(1))?.Count <= 0)
            {
                await InsertAll(enity, 1);
            }
            else
                foreach (var item in enity ?? new List<KitComponent>())
                {
                    if (await Get(x => x.ID == item.ID, 1) == null)
                        await Insert(item, 1);
                    else
                        await Update(item, 1);
                }
        }
    }
}
