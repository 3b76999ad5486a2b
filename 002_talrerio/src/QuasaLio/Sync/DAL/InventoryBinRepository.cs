/*
 * Stores a batch of InventoryBin records. When the table is empty, the whole list goes in through
 * one InsertAll call; otherwise each record is looked up by ID and then updated or inserted.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuasaLio.Sync.DAL
{
    public class InventoryBinRepository : Repository<InventoryBin>
    {

        public async Task Save(List<InventoryBin> enity)
        {
            var result = await Get();

            // If Get returns null, this comparison is false, so control falls through to the
            // per-item path.
            if (result?.Count <= 0)
            {
                await InsertAll(enity);
            }
            else
            {
                foreach (var item in enity ?? new List<InventoryBin>())
                {
                    var res = await Get(x => x.ID == item.ID);
                    if (res != null)
                        await Update(item);
                    else
                        await Insert(item);
                }
            }
        }
    }
}
