/*
 * Writes a batch of ItemAlias records. It bulk-inserts when Get reports a count of zero, and
 * otherwise updates or inserts each record depending on whether its ID already matches.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuasaLio.Sync.DAL
{
    public class ItemAliasRepository : Repository<ItemAlias>
    {
        public async Task Save(List<ItemAlias> enity)
        {
            var result = await Get();

            if (result?.Count <= 0)
            {
                await InsertAll(enity);
            }
            else
            {
                // A null list is treated as empty here, so nothing is written.
                foreach (var item in enity ?? new List<ItemAlias>())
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
