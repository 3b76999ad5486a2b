/*
 * Saves a batch of restock requisition lines, bulk-inserting when Get(1) reports no rows and
 * otherwise looking up each line by ID to insert or update it.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace QuasaLio.Sync.DAL
{
    public class RestockRequisitionLineRepository : Repository<RestockRequisitionLine>
    {
        public async Task Save(List<RestockRequisitionLine> enity)
        {
            // A null result from Get(1) makes this comparison false, so that case takes the
            // per-item branch, not the bulk insert.
            if ((await Get(1))?.Count <= 0)
            {
                await InsertAll(enity);
            }
            else
            {
                foreach (var item in enity ?? new List<RestockRequisitionLine>())
                {
                    var existing = await Get(x => x.ID == item.ID);
                    if (existing == null)
                        await Insert(item);
                    else
                        await Update(item);
                }
            }
        }
    }
}
