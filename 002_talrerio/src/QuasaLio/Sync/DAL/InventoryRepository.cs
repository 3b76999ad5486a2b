/*
 * Saves Inventory records with the same logic as the other sync repositories: bulk insert into an
 * empty table, otherwise update or insert per ID. It also runs caller-supplied SQL that returns
 * Inventory rows.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuasaLio.Sync.DAL
{
    public class InventoryRepository : Repository<Inventory>
    {
        public async Task Save(List<Inventory> enity)
        {
            var result = await Get();

            if (result?.Count <= 0)
            {
                await InsertAll(enity);
            }
            else
            {
                foreach (var item in enity ?? new List<Inventory>())
                {
                    var res = await Get(x => x.ID == item.ID);
                    if (res != null)
                        await Update(item);
                    else
                        await Insert(item);
                }
            }
        }

        public async Task<List<Inventory>> GetInventories(string query)
        {
            // String.Format with no arguments still parses the text. Doubled braces collapse to
            // one and an unpaired brace throws FormatException, so the query must not contain
            // unpaired braces.
            return await this.db.QueryAsync<Inventory>(String.Format(query));
        }
    }
}
