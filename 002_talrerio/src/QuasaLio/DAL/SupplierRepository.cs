/*
 * Saves suppliers keyed by supplier_name, either one at a time as an update-or-insert or as a
 * plain bulk insert.
 */
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using System.Collections.Generic;

namespace QuasaLio.DAL
{
    public class SupplierRepository : Repository<Supplier>
    {
        public async Task SaveSupplier(Supplier supplier)
        {
            // A non-null match on supplier_name means the row exists, so the passed object updates
            // it; otherwise it is inserted.
            var check = await this.Get(x => x.supplier_name.Equals(supplier.supplier_name)).ConfigureAwait(false);
            if (check != null)
            {
                await this.Update(supplier).ConfigureAwait(false);
            }
            else
            {
                await this.Insert(supplier).ConfigureAwait(false);
            }
        }

        public async Task SaveSuppliers(List<Supplier> suppliers)
        {
            await this.InsertAll(suppliers).ConfigureAwait(false);
        }
    }
}
