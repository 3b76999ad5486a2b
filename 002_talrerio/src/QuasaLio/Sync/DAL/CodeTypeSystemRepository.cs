/*
 * Saves CodeTypeSystem records with their children: it bulk-inserts when Get(1) reports a count of
 * zero, and otherwise inserts or updates each record by ID.
 */
namespace QuasaLio.Sync.DAL
{
    using QuasaLio.BusinessLayer.Entity.DeltaEntities;
    using QuasaLio.DAL;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Xamarin.Forms.Internals;

    public class CodeTypeSystemRepository : Repository<CodeTypeSystem>
    {
        public async Task Save(List<CodeTypeSystem> enity)
        {
            // If Get(1) returns null, the null-conditional Count is null and the comparison is
            // false, so the per-item branch runs.
            if ((await Get(1))?.Count <= 0)
            {
                await InsertAllWithChildren(enity, 1);
            }
            else
            {
                // A null list falls back to an empty one, so nothing is saved.
                foreach (var item in enity ?? new List<CodeTypeSystem>())
                {
                    var existing = await Get(x => x.ID == item.ID);
                    if (existing == null)
                    {
                        await InsertWithChildren(item);
                    }
                    else
                    {
                        await UpdateWithChildren(item);
                    }
                }
            }
        }
    }
}
