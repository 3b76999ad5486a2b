/*
 * Stores a batch of suppliers in the local table, bulk-inserting when the table is empty and
 * otherwise upserting each one by ID, and looks up the live preferred supplier for an item.
 */
using QuasaLio.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;

namespace QuasaLio.Sync.DAL
{
    public class SupplierRepository : Repository<Supplier>
    {
        public async Task Save(List<Supplier> enity)
        {
            // A null count compares false here, so a null result takes the per-item path.
            if ((await Get(1))?.Count <= 0)
            {
                await InsertAll(enity, 1);
            }
            else
            {
                foreach (var item in enity ?? new List<Supplier>())
                {
                    var supDb = await Get(x => x.ID == item.ID);
                    if (supDb == null)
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
        /// Deleted rows, those with a DeleteDate, are excluded.
        /// </summary>
        public async Task<Supplier> GetPrefferedSupplierAsync(Guid itemID) =>
        await Get(s => s.ItemID == itemID && s.IsPreferredSupplier == true && s.DeleteDate == null);

    }
}
