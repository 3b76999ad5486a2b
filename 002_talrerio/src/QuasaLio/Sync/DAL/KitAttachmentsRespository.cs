/*
 * Saves KitAttachments records without children, using the same bulk-insert or per-ID upsert
 * choice, and marks one attachment's image as stored at a given path.
 */
namespace QuasaLio.Sync.DAL
{
    using QuasaLio.BusinessLayer.Entity.DeltaEntities;
    using QuasaLio.DAL;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Xamarin.Forms.Internals;

    public class KitAttachmentsRespository : Repository<KitAttachments>
    {
        public async Task Save(List<KitAttachments> enity)
        {
            // A null result from Get(1) makes this comparison false, so the item-by-item path is
            // taken.
            if ((await Get(1))?.Count<= 0)
            {
                await InsertAll(enity, 1);
            }
            else
            {
                foreach (var item in enity ?? new List<KitAttachments>())
                {
                    // A null result means no record with this ID exists yet.
                    var exiting = await Get(x => x.ID == item.ID);
                    if (exiting == null)
                    {
                        await Insert(item);
                    }
                    else
                    {
                        await Update(item);
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing when no attachment matches the ID; otherwise it sets the path and the
        /// stored flag together in one update.
        /// </summary>
        public async Task UpdateKitAttachmentImagePath(Guid kitAttachmentID, string imagePath)
        {
            var details = await Get(x => x.ID == kitAttachmentID);
            if (details != null)
            {
                details.AttachmentPath = imagePath;
                details.IsImageStored = true;
                await Update(details);
            }
        }
    }
}
