using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using QuasaLio.DataLayer;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuasaLio.Sync.DAL
{
    public class LocationRepository : Repository<Location>
    {
        public async Task Save(List<Location> enity)
        {
            if ((await Get())?.Count <= 0)
            {
                await InsertAll(enity);
                return;
            }
            enity?.ForEach(async item =>
            {
                if (await Get(x => x.ID == item.ID) == null)
                {
                    await Insert(item);
                    return;
                }
                await Update(item);
            });
        }

        public async Task<List<LocModel>> GetLocations(string CompanyMnemonic)
        {
            return await db.QueryAsync<LocModel>(string.Format(SqlQueries.GetLocation, CompanyMnemonic));
        }
    }
}
