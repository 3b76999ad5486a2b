/*
 * Persists a batch of Udf records into the local table, bulk-inserting into an empty table and
 * otherwise inserting or updating each record by ID, and reads UDF models for a company through a
 * raw SQL query.
 */
using QuasaLio.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using QuasaLio.DataLayer;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;

namespace QuasaLio.Sync.DAL
{
    public class UdfRepository : Repository<Udf>
    {
        public async Task Save(List<Udf> udfs)
        {
            if ((await Get(1))?.Count <= 0)
            {
                await InsertAll(udfs, 1);
            }
            else
            {
                foreach (var item in udfs ?? new List<Udf>())
                {
                    var udfDb = await Get(x => x.ID == item.ID);
                    if (udfDb == null)
                    {
                        var result = await Insert(item, 1);
                    }
                    else
                    {
                        var result = await Update(item, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Single quotes in companyId are doubled so it can sit inside a quoted SQL literal; a null
        /// id formats as an empty string.
        /// </summary>
        public async Task<List<UdfModel>> GetUdfs(string companyId) =>
            await db.QueryAsync<UdfModel>(string.Format(SqlQueries.GetAllUdfs, companyId?.Replace("'", "''")));
    }
}
