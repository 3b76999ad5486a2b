/*
 * Stores synced Kit records keyed by ID, with a bulk insert into an empty table and otherwise a
 * per-item insert or update. On update it keeps the image path already stored locally, and it lets
 * callers record a kit's image path once the image is saved.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace QuasaLio.Sync.DAL
{
    public class KitRepository : Repository<Kit>
    {
        public async Task Save(List<Kit> enity)
        {
            var data = await Get(1);
            if (data?.Count <= 0)
            {
                await InsertAll(enity, 1);
            }
            else
            {
                foreach (var item in enity ?? new List<Kit>())
                {
                    // The stored ImagePath overwrites the incoming one on update, so a path saved
                    // by UpdateKitImagePath survives later syncs.
                    var ImagePath = (await Get(x => x.ID == item.ID, 1))?.ImagePath;

                    if ((await Get(x => x.ID == item.ID, 1)) == null)
                    {
                        await Insert(item, 1);
                    }
                    else
                    {
                        item.ImagePath = ImagePath;
                        await Update(item, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no kit has the ID; otherwise it also sets IsImageStored.
        /// </summary>
        public async Task UpdateKitImagePath(Guid itemID, string imagePath)
        {
            var kit = await Get(x => x.ID == itemID, 1);
            if (kit != null)
            {
                kit.ImagePath = imagePath;
                kit.IsImageStored = true;
                await Update(kit, 1);
            }
        }

    }
}
