/*
 * Stores synced item attachments in the local SQLite store. Save bulk-inserts into an empty table
 * and otherwise upserts by ID. UpdateAttachmentImagePath records where an image was saved, and
 * UpdateItemAttachmentWithItemID replaces an item's whole attachment set.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace QuasaLio.Sync.DAL
{
    public class ItemAttachmentRepository : Repository<ItemAttachments>
    {
        public async Task Save(List<ItemAttachments> enity)
        {
            // An empty table takes the bulk path, which also inserts deleted rows. A null result
            // skips it, because a lifted comparison with null is false.
            if ((await Get())?.Count <= 0)
            {
                await InsertAll(enity);
                return;
            }
            // Deleted attachments are skipped only on this path, and a null list inserts nothing.
            foreach (var item in enity?.Where(x => x.IsDeleted == false) ?? new List<ItemAttachments>())
            {
                var existing = await Get(x => x.ID == item.ID);
                if (existing == null)
                    await Insert(item);
                else
                {
                    existing.IsImageStored = false;
                    await Update(item);
                }
            }
        }

        public async Task UpdateAttachmentImagePath(Guid itemID, string imagePath)
        {
            var item = await Get(x => x.ID == itemID);
            // An unknown ID leaves the table unchanged.
            if (item != null)
            {
                item.AttachmentPath = imagePath;
                item.IsImageStored = true;
                await Update(item);
            }
        }

        public async Task UpdateItemAttachmentWithItemID(List<ItemAttachments> enity, Guid itemID)
        {
            // The old rows are deleted first, so the new list replaces them rather than adding to
            // them.
            var matchingItemAttachments = await GetAllWithChildren(x => x.ItemID == itemID);
            if(matchingItemAttachments?.Count > 0)
                await DeleteAllWithChildren(matchingItemAttachments);

            await InsertAll(enity);
        }
    }
}
