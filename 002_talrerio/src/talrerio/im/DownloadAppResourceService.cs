/*
 * Downloads images for stored records that have a remote image path but are not yet flagged as
 * stored, saves each through the platform file utility, and writes the saved local path back to
 * that record's repository. Each record kind follows the same path: load with Get(1), filter, pass
 * each path to ProcessImage (which calls DownloadImageAsync, then SaveFile), and update the record
 * only when a path comes back. DownloadImagesInBackground handles component items and then kits.
 * The attachment methods are not called from it. All calls share one HttpClient held by the
 * singleton instance.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.BusinessLayer.Helpers;
using talrerio.im.DM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using System.Threading.Tasks;
using talrerio.im.Helpers;

namespace talrerio.im
{
    public class DownloadAppResourceService
    {
        private const int _downloadImageTimeoutInSeconds = 15;
        /// <summary>
        /// One client is reused for every download. Timeout applies per request, so a request still
        /// unfinished after 15 seconds throws, and DownloadImageAsync turns that into null.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(_downloadImageTimeoutInSeconds)
        };

        static DownloadAppResourceService instance = null;
        static readonly object padlock = new object();
        public DownloadAppResourceService()
        {
        }

        // Singleton Pattern 
        public static DownloadAppResourceService Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once an instance exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new DownloadAppResourceService();
                        }
                    }
                }
                return instance;
            }
        }

        public async Task DownloadImagesInBackground()
        {
            // Nothing is downloaded until user details exist and InvLocIDs is non-empty.
            if (ConfigurationManager.Instance.Configuration.UserDetails == null || string.IsNullOrEmpty(ConfigurationManager.Instance.Configuration.InvLocIDs))
                return;

            // These are awaited in sequence, so kit downloads start only after every component
            // item has been processed.
            await DownloadComponentItemsImage();
            await DownloadKitImage();
        }

        /// <summary>
        /// Yields the body bytes only for a 200 OK response. Being offline, any other status, a
        /// timeout or any exception all give null, so callers cannot tell these failures apart.
        /// </summary>
        private async Task<byte[]> DownloadImageAsync(string imageUrl)
        {
            try
            {
                if (!DataManager.Instance.IsConnectedToIntrenet())
                    return null;
                using (var httpResponse = await _httpClient.GetAsync(imageUrl))
                {
                    if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        return await httpResponse.Content.ReadAsByteArrayAsync();
                    }
                }
            }
            catch (Exception) { }
            return null;
        }



        private async Task<string> ProcessImage(string imagePath, string folderName)
        {
            // A null buffer skips saving and falls through to the empty-string result.
            byte[] buffer = await DownloadImageAsync(imagePath);
            if (buffer != null)
            {
                //Save File
                var imageName = Convert.ToString(DateTime.Now.Ticks);
                // The file name is the current tick count with ".png" appended, whatever format
                // the server sent.
                string ImagePath = DependencyService.Get<IFileUtility>().SaveFile(folderName, imageName + ".png", buffer);
                if (!string.IsNullOrEmpty(ImagePath))
                {
                    return ImagePath;
                }
            }
            // Empty string means the download failed or SaveFile returned no path; every caller
            // treats this as "leave the record unchanged".
            return string.Empty;
        }

        public async Task DownloadComponentItemsImage()
        {
            List<ComponentItem> componentItemList = await DataManager.Instance.ComponentItemRepository.Get(1);
            // Records without an ImagePath, or already flagged IsImageStored, are skipped.
            List<ComponentItem> itemList = componentItemList.Where(x => !string.IsNullOrEmpty(x.ImagePath)
            && !x.IsImageStored).ToList();
            if (itemList.Any())
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    // On every platform except Android, the folder name gets a leading dot.
                    string path = await ProcessImage(itemList[i].ImagePath, Device.RuntimePlatform == Device.Android ? "ComponentItemsImagesFolder" : ".ComponentItemsImagesFolder");
                    // A failed item gets no update here, so it still matches the filter on a later
                    // call.
                    if (!string.IsNullOrEmpty(path))
                    {
                        await DataManager.Instance.ComponentItemRepository.UpdateComponentItemImagePath(itemList[i].ID, path);
                    }
                }
            }
        }

        public async Task DownloadKitImage()
        {
            // Same flow as component items, using kit folders and the kit repository.
            List<Kit> itemsList = await DataManager.Instance.KitRepository.Get(1);
            List<Kit> kitsList = itemsList.Where(x => !string.IsNullOrEmpty(x.ImagePath) 
            && !x.IsImageStored).ToList();
            if (kitsList.Any())
            {
                for (int i = 0; i < kitsList.Count; i++)
                {
                    string path = await ProcessImage(kitsList[i].ImagePath, Device.RuntimePlatform == Device.Android ? "KitsImagesFolder" : ".KitsImagesFolder");
                    if (!string.IsNullOrEmpty(path))
                    {
                        await DataManager.Instance.KitRepository.UpdateKitImagePath(kitsList[i].ID, path);
                    }
                }
            }
        }

        public async Task DownloadItemAttachments()
        {
            // Attachments are filtered on AttachmentPath rather than ImagePath, but they reuse the
            // IsImageStored flag.
            List<ItemAttachments> attachments = await DataManager.Instance.ItemAttachmentRepository.Get(1);
            List<ItemAttachments> attachmentsList = attachments.Where(x => !string.IsNullOrEmpty(x.AttachmentPath)
            && !x.IsImageStored).ToList();
            if (attachmentsList.Any())
            {
                for (int i = 0; i < attachmentsList.Count; i++)
                {
                    string path = await ProcessImage(attachmentsList[i].AttachmentPath, Device.RuntimePlatform == Device.Android ? "ItemAttachmentImagesFolder" : ".ItemAttachmentImagesFolder");
                    if (!string.IsNullOrEmpty(path))
                    {
                        await DataManager.Instance.ItemAttachmentRepository.UpdateAttachmentImagePath(attachmentsList[i].ID, path);
                    }
                }
            }
        }

        public async Task DownloadKitAttachments()
        {
            // Same flow as item attachments, using the kit attachment repository and folder.
            List<KitAttachments> attachments = await DataManager.Instance.KitAttachmentsRespository.Get(1);
            List<KitAttachments> kitAttachmentsList = attachments.Where(x => !string.IsNullOrEmpty(x.AttachmentPath)
            && !x.IsImageStored).ToList();
            if (kitAttachmentsList.Any())
            {
                for (int i = 0; i < kitAttachmentsList.Count; i++)
                {
                    string path = await ProcessImage(kitAttachmentsList[i].AttachmentPath, Device.RuntimePlatform == Device.Android ? "KitAttachmentImagesFolder" : ".KitAttachmentImagesFolder");
                    if (!string.IsNullOrEmpty(path))
                    {
                        // Updates go by ID, so only the record whose download succeeded changes.
                        await DataManager.Instance.KitAttachmentsRespository.UpdateKitAttachmentImagePath(kitAttachmentsList[i].ID, path);
                    }
                }
            }
        }

     
    }
}
