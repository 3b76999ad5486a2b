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
            // Bulk insert only when the lookup returns an empty list; a null result falls to the
            // per-item path.
            if ((await Get(1))?.Count <= 0)
            {
                await InsertAllWithChildren(enity, 1);
            }
            else
            {
                // The async lambdas are not awaited, so Save can complete before children are
                // written.
                enity?.ForEach(async item =>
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
                });
            }
        }
    }
}
