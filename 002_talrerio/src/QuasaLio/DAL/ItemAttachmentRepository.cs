/*
 * Stores and reads attachment rows for items by item name through the shared generic repository:
 * bulk insert, fetch with child relations, and delete by name with a parameterised SQL statement.
 */
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using System.Collections.Generic;

namespace QuasaLio.DAL
{
    public class ItemAttachmentRepository : Repository<ItemAttachments>
    {
        public async Task SaveItemAttachments(List<ItemAttachments> items)
        {
            await this.InsertAll(items).ConfigureAwait(false);
        }

        public async Task<List<ItemAttachments>> GetAllAttachmentsForItem(string item_name)
        {
            var result = await this.GetAllWithChildren(x => x.item_name.Equals(item_name)).ConfigureAwait(false);
            return result;
        }

        public async Task<int> DeleteAttachmentsForItem(string item_name)
        {
            // The item name is bound to the ? placeholder, not spliced into the SQL text.
            var result = await db.ExecuteScalarAsync<int>("DELETE FROM Db_ItemAttachments WHERE item_name = ?", item_name).ConfigureAwait(false);
            return result;
        }

    }
}
