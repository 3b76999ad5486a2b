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
        /// <summary>
        /// An empty table gets a single bulk insert; otherwise each category is inserted or updated
        /// by ID.
        /// </summary>
        public async Task Save(List<Category> enity)
        {

            var q = await Get();

            if (q?.Count <= 0)
            {
                await this.InsertAll(enity);
            }
            else
            {
                // ForEach does not await async lambdas, so Save can return before these inserts
                // and updates finish.
                enity?.ForEach(async item =>
                {
                    if (await Get(x => x.ID == item.ID) == null)
                    {
                        await this.Insert(item);
                    }
                    else
                    {
                        await Update(item);
                    }

                });
            }


        }
    }
}
