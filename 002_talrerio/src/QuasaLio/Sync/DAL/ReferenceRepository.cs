/*
 * Stores and reads Reference rows: Save bulk-inserts into an empty table, otherwise upserts each
 * item matched by Identity; GetAllReferences binds company and user to a shared SQL text.
 */
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using QuasaLio.DataLayer;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuasaLio.Sync.DAL
{
    public class ReferenceRepository : Repository<Reference>
    {
        public async Task Save(List<Reference> enity)
        {
            // A null result from Get makes this comparison false, so Save then takes the per-item
            // path.
            if ((await Get())?.Count <= 0)
            {
                await InsertAll(enity);
                return;
            }
            foreach (var item in enity ?? new List<Reference>())
            {
                if (await Get(x => x.Identity == item.Identity) == null)
                    await Insert(item);
                else
                    await Update(item);
            }
        }

        public async Task<List<ReferenceModel>> GetAllReferences(string companyId, string userId)
        {
            // Quoted '{0}' becomes ?1 for companyId and '{1}' becomes ?2 for userId.
            return await db.QueryAsync<ReferenceModel>(SqlQueries.GetAllReferenceValues.Replace("'{0}'", "?1").Replace("'{1}'", "?2"), companyId, userId);
        }
    }
}
