/*
 * Merges a batch of inventory bins into the local table. When the table is empty, every bin is
 * bulk inserted. Otherwise each incoming bin is matched to a stored one by item_n_loc and updated,
 * and the unmatched bins are inserted together at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;

namespace QuasaLio.DAL
{
    #region
    /// <summary>
    /// Inventory bin repository.
    /// </summary>
    public class InventoryBinRepository : Repository<InventoryBin>
    {
        /// <summary>
        /// Saves all bins.
        /// </summary>
        /// <returns>The all bins.</returns>
        /// <param name="bins">Bins.</param>
        public async Task SaveAllBins(List<InventoryBin> bins)
        {
            // The table is read once, and all matching below happens in memory.
            var dbbins = await Get();
            if (dbbins == null || dbbins.Count <= 0)
            {
                await InsertAll(bins);
            }
            else
            {
                var newbins = new List<InventoryBin>();
                foreach (var iab in bins)
                {
                    var bin = dbbins.FirstOrDefault(x => x.item_n_loc.Equals(iab.item_n_loc));
                    if (bin != null)
                    {
                        // The incoming bin takes the stored bin_id, so the update carries the
                        // existing row's id.
                        iab.bin_id = bin.bin_id;
                        await Update(iab);
                    }
                    else
                    {
                        newbins.Add(iab);
                    }
                }

                if (newbins.Count > 0)
                {
                    await InsertAll(newbins);
                }
            }
        }
    }
    #endregion
}
