using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using QuasaLio.DataLayer;
using System;
using System.Collections.Generic;
using System.Linq;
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
            foreach (var item in enity ?? new List<Location>())
            {
                if (await Get(x => x.ID == item.ID) == null)
                {
                    await Insert(item);
                    continue;
                }
                await Update(item);
            }
        }

        public async Task<List<LocModel>> GetLocations(string CompanyMnemonic)
        {
            return await db.QueryAsync<LocModel>(SqlQueries.GetLocation.Replace("'{0}'", "?"), CompanyMnemonic);
        }

        /// <summary>
        /// Live bins of the inventory rows at the location with this mnemonic: of one item, or of
        /// every item when itemId is null. Locations hold no company link, so, as in GetLocations,
        /// the company does not filter.
        /// </summary>
        public async Task<List<InventoryBin>> GetInventoryBins(string locMnemonic, string companyMnemonic, string itemId)
        {
            var location = await Get(x => x.Mnemonic == locMnemonic);
            if (location == null)
                return new List<InventoryBin>();
            var inventories = await db.Table<Inventory>().Where(x => x.InventoryLocationID == location.ID).ToListAsync();
            var inventoryIds = inventories.Where(x => itemId == null || x.ItemID == Guid.Parse(itemId)).Select(x => x.ID).ToList();
            return await db.Table<InventoryBin>().Where(x => inventoryIds.Contains(x.InventoryID) && x.DeleteDate == null).ToListAsync();
        }
    }
}
