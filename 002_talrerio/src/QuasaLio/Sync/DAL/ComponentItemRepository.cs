/*
 * Reads and writes component items in the local SQLite store and builds inventory views from them
 * for a location. Each inventory query takes a SQL template from SqlQueries, replaces its bundle
 * placeholder, fills location and search values with quotes doubled, and appends ORDER BY
 * ItemNumber with optional LIMIT/OFFSET paging. When bundles are requested, kit components are
 * added to each bundle row, one query per bundle. Other methods attach attachment lists to items,
 * fetch supplier and alias rows for requested IDs, rebuild indexes, and mark an item's image as
 * stored.
 */
using SQLiteNetExtensionsAsync.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im;
using talrerio.im.DM;
using talrerio.im.Entity;
using QuasaLio.BusinessLayer.Entity;
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using QuasaLio.Database;
using QuasaLio.DataLayer;
using SQLiteNetExtensions.Extensions;

namespace QuasaLio.Sync.DAL
{
    public class ComponentItemRepository : Repository<ComponentItem>
    {
        #region Public methods

        /// <summary>
        /// When the table holds no rows, the whole list goes in with one InsertAll call. Otherwise
        /// each incoming item is looked up by ID and then inserted or updated. If Get returns null,
        /// the null comparison is false, so the per-item path runs.
        /// </summary>
        public async Task Save(List<ComponentItem> enity)
        {
            var items = await Get();
            if (items?.Count <= 0)
                await InsertAll(enity);
            else if (enity != null)
                foreach (var item in enity)
                {
                    var result = await Get(x => x.ID == item.ID);
                    if (result == null)
                        await Insert(item);
                    else
                        await Update(item);
                }

        }
        /// <summary>
        /// The first tuple value is the size of the returned page, not a total row count.
        /// </summary>
        public async Task<(int, List<ItemInventoryModel>)> GetAllInventoryItems(
            string locId,
            int startIndex, int limit,
            bool includeBundles = false)
        {
            // The parameters are passed as limit and then startIndex, which matches the LIMIT ?
            // OFFSET ? order. For example, startIndex 20 and limit 10 give rows 21–30.
            string limitOffset = @" ORDER BY ItemNumber LIMIT ? OFFSET ?";

            // Passing both values as zero turns paging off, so every matching row comes back in
            // ItemNumber order.
            if (startIndex == limit && limit == 0)
            {
                limitOffset = @" ORDER BY ItemNumber";
            }
            // Without bundles, SqlQueries.BundleCondition is spliced in where the placeholder was.
            // With bundles, the placeholder is removed so bundle rows are kept.
            string sql = SqlQueries.GetAllItems.Replace("@BundleCondition", includeBundles ? string.Empty : SqlQueries.BundleCondition);
            var inventoryEntityList = await db.QueryAsync<ItemInventoryModel>(
                 string.Format(sql, EscapeSqlLiteral(locId)) + limitOffset
                , limit, startIndex);
            // Component details are loaded only after the page is fetched, so only bundles on this
            // page cost an extra query.
            if (includeBundles)
                inventoryEntityList = await AddBundleComponentInfo(inventoryEntityList, locId);
            return (inventoryEntityList.Count, inventoryEntityList);
        }

        public async Task<(int, List<ItemInventoryModel>)> GetInventoryForLocations(
            string destLocId, string sourceLocId,
            int startIndex, int limit,
            bool includeBundles = false,
            string searchText = "",
            bool isScan = false)
        {
            // Every value formatted into the SQL text has its single quotes doubled first, so a
            // value such as O'Brien stays inside its quoted literal as O''Brien.
            string searchStr = EscapeSqlLiteral(searchText);
            destLocId = EscapeSqlLiteral(destLocId);
            sourceLocId = EscapeSqlLiteral(sourceLocId);
            string limitOffset = @" ORDER BY ItemNumber LIMIT ? OFFSET ?";
            if (startIndex == limit && limit == 0)
            {
                limitOffset = @" ORDER BY ItemNumber";
            }
            var inventoryEntities = new List<ItemInventoryModel>();

            // The scan query takes precedence. The search query runs only when not scanning and
            // the escaped text is non-blank, and blank text falls back to the plain location
            // query.
            if (isScan)
            {
                inventoryEntities = await db.QueryAsync<ItemInventoryModel>(
                    string.Format(SqlQueries.GetAllLocationItemsByScan,
                    destLocId, sourceLocId, searchStr) + limitOffset, limit, startIndex);
            }
            else
            {
                if (String.IsNullOrWhiteSpace(searchStr))
                {
                    inventoryEntities = await db.QueryAsync<ItemInventoryModel>(
                    string.Format(SqlQueries.GetAllLocationItems,
                    destLocId, sourceLocId) + limitOffset, limit, startIndex);
                }
                else
                {
                    inventoryEntities = await db.QueryAsync<ItemInventoryModel>(
                    string.Format(SqlQueries.GetAllLocationItemsBySearch,
                    destLocId, sourceLocId, searchStr) + limitOffset, limit, startIndex);
                }
            }
            return (inventoryEntities.Count, inventoryEntities);

        }
        public async Task<(int totalRecord, List<ItemInventoryModel> result)> SearchInventoryItems(
            string locId,
            string searchStr, int startIndex,
            int limit,
            bool includeBundles = false,
            bool isScan = false)
        {
            // Quotes are doubled here inline. A null search string stays null, and string.Format
            // then inserts it as empty text.
            searchStr = searchStr?.Replace("'", "''");
            string limitOffset = @" ORDER BY ItemNumber LIMIT ? OFFSET ?";
            if (startIndex == limit && limit == 0)
            {
                limitOffset = @" ORDER BY ItemNumber";
            }
            string sql = string.Empty;
            // Scan and free-text search use different templates, but both get the same bundle
            // splice, location escaping and paging suffix.
            if (isScan)
            {
                sql = SqlQueries.GetAllItemsByScan.Replace("@BundleCondition", includeBundles ? string.Empty : SqlQueries.BundleCondition);
                sql = string.Format(sql, EscapeSqlLiteral(locId), searchStr) + limitOffset;
            }
            else
            {
                sql = SqlQueries.GetAllItemsBySearch.Replace("@BundleCondition", includeBundles ? string.Empty : SqlQueries.BundleCondition);
                sql = string.Format(sql, EscapeSqlLiteral(locId), searchStr) + limitOffset;
            }
            var inventoryEntityList = await db.QueryAsync<ItemInventoryModel>(sql, limit, startIndex);
            if (includeBundles)
                inventoryEntityList = await AddBundleComponentInfo(inventoryEntityList, locId);
            return (inventoryEntityList.Count, inventoryEntityList);
        }

        #endregion
        #region private methods
        /// <summary>
        /// Returns null for null input instead of throwing, so callers can pass optional IDs
        /// straight through.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }
        private async Task<List<ItemInventoryModel>> AddBundleComponentInfo(List<ItemInventoryModel> invList, string locationID)
        {
            // A null list is logged and returned as null, so callers must handle null rather than
            // an empty list.
            if (invList == null)
            {
                App.LoggingService.Debug("AddBundleComponentInfo() list is null", 201, "AddBundleComponentInfo");
                return null;
            }
            foreach (ItemInventoryModel inv in invList)
            {
                if (inv.IsBundle)
                {
                    // This placeholder list is immediately replaced by the query result. Each
                    // bundle gets its components for this location and its own ID.
                    inv.component_details = new List<Component>();
                    var kitcomponents = await db.QueryAsync<Component>(
                        string.Format(SqlQueries.GetAllKitComponents, EscapeSqlLiteral(locationID), inv.ID));
                    inv.component_details = kitcomponents;
                }
            }
            return invList;
        }
        /// <summary>
        /// Runs one attachment query per item and replaces any attachments already present on the
        /// item.
        /// </summary>
        public async Task<List<ItemInventoryModel>> AddItemAttachmentsInfo(List<ItemInventoryModel> invList)
        {
            if (invList == null)
            {
                App.LoggingService.Debug("AddAttachmentsInfo() list is null", 224, "AddItemAttachmentsInfo");
                return null;
            }
            foreach (ItemInventoryModel inv in invList)
            {
                inv.Attachments = new Attachments
                {
                    Attachment = new List<Attachment>()
                };
                var attachments = await db.QueryAsync<Attachment>(
                    string.Format(SqlQueries.GetAllItemsAttachments, inv.ID));
                inv.Attachments.Attachment = attachments;
            }
            return invList;
        }
        /// <summary>
        /// Converts stored attachment rows into Attachment objects on the item, resolving each
        /// AttachmentTypeID to a type code through the code-type repository.
        /// </summary>
        public async Task<Item> AddItemAttachmentsWithItem(Item inv, List<ItemAttachments> allAttachments)
        {
            inv.Attachments = new Attachments
            {
                Attachment = new List<Attachment>()
            };

            foreach (var attachmentObj in allAttachments)
            {
                {
                    // This runs one lookup per attachment. If no matching code type is found,
                    // AttachmentType is left null.
                    var attachmentType = await DataManager.Instance.
                        CodeTypeSystemRepository.Get(x => x.ID == attachmentObj.AttachmentTypeID);
                    var attachments = new Attachment()
                    {
                        Name = attachmentObj.Name,
                        AttachmentPath = attachmentObj.AttachmentPath,
                        AttachmentType = attachmentType?.Code,

                        ItemNumber = inv._ItemNumber,
                        Description = attachmentObj.Description,
                    };
                    inv.Attachments.Attachment.Add(attachments);
                }
            }
            return inv;
        }
        /// <summary>
        /// Returns all attachment records whose ItemID equals the given ID, loaded through the
        /// attachment repository with its children.
        /// </summary>
        public async Task<List<ItemAttachments>> GetItemAttachments(Guid itemID)
        {
            var invList = await DataManager.Instance.ItemAttachmentRepository.
                      GetAllWithChildren(x => x.ItemID.Equals(itemID), 1);
            return invList;
        }
        /// <summary>
        /// Loads every item at the location, bundles included, and then keeps only the rows whose
        /// ItemNumber matches a requested Id, ignoring case. The filtering happens in memory, not
        /// in SQL. The kept rows then get their attachments.
        /// </summary>
        public async Task<List<ItemInventoryModel>> GetItemInfo(
            List<ItemInfoRequestItem> itemInfoReqItems, string locId)
        {
            // A null request yields an empty list, so callers do not need a null check.
            if (itemInfoReqItems == null) { return new List<ItemInventoryModel>(); }
            var itemNames = itemInfoReqItems.Select(x => x.Id).ToList();

            List<ItemInventoryModel> invList = (await db.QueryAsync<ItemInventoryModel>(
                string.Format(SqlQueries.GetAllItems.Replace("@BundleCondition", string.Empty), EscapeSqlLiteral(locId))))
                 .Where(x => itemNames.Contains(x.ItemNumber, StringComparer.CurrentCultureIgnoreCase)).ToList();


            invList = await AddItemAttachmentsInfo(invList);
            return invList;
        }
        public async Task<List<ItemWithSupplier>> GetItemsWithSupplier(List<CatlogRequestItem> reqItemList)
        {
            if (reqItemList == null)
            { return new List<ItemWithSupplier>(); }
            // A string[] converts to object[] here, so each escaped ID becomes its own format
            // argument. For example, IDs A and B fill {0} and {1} of the template.
            var idArray = reqItemList.Select(s => s.Id.Replace("'", "''")).ToArray();
            return await db.QueryAsync<ItemWithSupplier>(string.Format(
                SqlQueries.GetSupplierInfo, idArray));
        }
        public async Task<List<ItemWithAlias>> GetItemsWithAlias(List<RequestItem> reqItemList)
        {
            if (reqItemList == null)
            { return new List<ItemWithAlias>(); }
            // A null Id stays null and is formatted as empty text rather than throwing.
            var idArray = reqItemList.Select(s => s.Id?.Replace("'", "''")).ToArray();
            return await db.QueryAsync<ItemWithAlias>(string.Format(
                SqlQueries.GetItemAliases, idArray));
        }
        /// <summary>
        /// Ensures the indexes exist and then rebuilds each named index in turn.
        /// </summary>
        public async Task ReIndexes()
        {
            // An exception at any step stops the remaining REINDEX calls and is not passed to the
            // caller.
            try
            {
                TalreRioDatabase.Instance.CreateIndexes(db);
                await db.ExecuteAsync("REINDEX codetypesystem_idx_id");
                await db.ExecuteAsync("REINDEX company_idx_id");
                await db.ExecuteAsync("REINDEX componentitem_idx_id");
                await db.ExecuteAsync("REINDEX inventory_idx_inventorylocationid");
                await db.ExecuteAsync("REINDEX kit_idx_deletedate_id");
                await db.ExecuteAsync("REINDEX kitinventory_idx_deletedate_inventorylocati");
                await db.ExecuteAsync("REINDEX location_idx_isdeleted_restricted");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sets the image path and marks the image as stored in one update. If no item has this ID,
        /// nothing is written.
        /// </summary>
        public async Task UpdateComponentItemImagePath(Guid itemID,string imagePath)
        {
            var item = await Get(x => x.ID == itemID);
            if (item != null)
            {
                item.ImagePath = imagePath;
                item.IsImageStored = true;
                await Update(item);
            }
        }
        #endregion

    }
}
