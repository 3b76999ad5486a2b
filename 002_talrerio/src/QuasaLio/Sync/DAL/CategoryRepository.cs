/*
 * Saves categories to the local store. When the table is empty the whole list is inserted at once.
 * Otherwise each category is inserted or updated according to whether its ID is already stored.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuasaLio.DAL;

namespace QuasaLio.Sync.DAL
{
    public class CategoryRepository : Repository<Category>
    {
        public async Task Save(List<Category> enity)
        {

            var q = await Get();

            // When q is null, q?.Count <= 0 is false, so a null result takes the per-item path.
            if (q?.Count <= 0)
            {
                await this.InsertAll(enity);
            }
            else
            {
                // A null list is treated as empty.
                foreach (var item in enity ?? new List<Category>())
                {
                    // A null result from the ID lookup means the category is new.
                    if (await Get(x => x.ID == item.ID) == null)
                    {
                        await this.Insert(item);
                    }
                    else
                    {
                        await Update(item);
                    }

                }
            }


        }
    }
}
