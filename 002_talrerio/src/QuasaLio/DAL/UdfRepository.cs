using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using System.Collections.Generic;

namespace QuasaLio.DAL
{
    /// <summary>
    /// Repository for user-defined fields, matched by name.
    /// </summary>
    public class UdfRepository : Repository<Udf>
    {
        /// <summary>
        /// Save single UDFs
        /// </summary>
        /// <param name="udf">Udf</param>
        public async Task SaveUdf(Udf udf)
        {
            // Matching is by name only, so fields sharing a name across companies count as the
            // same record.
            var check = await this.Get(x => x.name.Equals(udf.name)).ConfigureAwait(false);
            if (check != null)
            {
                await this.Update(udf).ConfigureAwait(false);
            }
            else
            {
                await this.Insert(udf).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Save list UDFs
        /// </summary>
        /// <param name="udfs">List of Udf</param>
        public async Task SaveUdfs(List<Udf> udfs)
        {
            // No existence check, so saving an already stored list may clash or duplicate.
            await this.InsertAll(udfs).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete all UDFs for a company
        /// </summary>
        /// <param name="companyMnemonic">Current Company</param>
        public async Task<int> DeleteUdfsWithCompany(string companyMnemonic)
        {
            // A DELETE returns no result row, so the scalar read yields the default 0 rather than
            // the deleted count.
            var result = await db.ExecuteScalarAsync<int>("DELETE FROM Db_Udf WHERE company_mnemonic = ?", companyMnemonic).ConfigureAwait(false);
            return result;
        }
    }
}
