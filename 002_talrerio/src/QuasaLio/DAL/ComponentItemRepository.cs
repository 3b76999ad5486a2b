/*
 * Reads and writes component items in the local SQLite database on top of the
 * Repository<ComponentItem> base, using its Get, Insert, Update, InsertAll and db connection. The
 * two inventory listing methods build raw SQL from the shared count and select prefixes plus a
 * join fragment, then run a count query for the total and a paged query for the rows, binding
 * values positionally in placeholder order. When bundles are included, each returned row is
 * enriched first with bundle component details and then with attachments. The supplier and alias
 * lookups build an IN clause with one placeholder per requested item. GetItemInfo filters the
 * whole item table in memory, loads child relations and swaps bundle components for detailed
 * copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im;
using talrerio.im.DM;
using talrerio.im.Db_Entity;
using talrerio.im.Entity;
using QuasaLio.Database;
using SQLiteNetExtensionsAsync.Extensions;
using Entity = talrerio.im.Entity;

namespace QuasaLio.DAL
{
    #region
    
    /// <summary>
    /// Component item repository.
    /// </summary>
    public class ComponentItemRepository : Repository<ComponentItem>
    {
        /// <summary>
        /// The query count prefix is used for generating count query.
        /// </summary>
        private static string _countQueryPrefix = "SELECT COUNT(*)  FROM (SELECT COUNT(C.item_name) FROM ";

        /// <summary>
        /// The query search prefix is used for generating select query.
        /// </summary>
        private static string _searchQueryPrefix = "SELECT C.item_name AS comp_item_name,short_desc, "
            + "long_desc, image_url, is_bundle, base_uom, attachment_names,attachment_url,"
            + "is_returnable, is_restricted, company_mnemonic,"
            + "loc_mnemonic, auto_replenish, blocked, uom_conv_factor,"
            + "issue_uom, I.qoh AS inv_qoh, repl_method, crit,"
            + "min, max, roq, p_restock_q, pxfer_in_q, p_issue_q,"
            + "pxfer_out_q, group_concat(component_name) AS bundle_components,"
            + "group_concat(qty) AS component_qtys, group_concat(is_required)"
            + "AS comp_is_required FROM ";


        /// <summary>
        /// Saves the item.
        /// </summary>
        /// <returns>The component item.</returns>
        /// <param name="item">The item to be saved.</param>
        public async Task SaveComponentItem(ComponentItem item)
        {
            // Upsert keyed on item_name: if a row with the same name exists, the passed item is
            // written with Update, otherwise it is inserted.
            var existingItem = await Get(x => x.item_name.Equals(item.item_name));
            if (existingItem != null)
            {
                await Update(item);
            }
            else
            {
                await Insert(item);
            }
        }

        /// <summary>
        /// Saves the items.
        /// </summary>
        /// <returns>The component items.</returns>
        /// <param name="items">The list of component item to be saved.</param>
        public async Task SaveComponentItems(List<ComponentItem> items)
        {
            // Bulk insert with no existence check, unlike SaveComponentItem, so names already
            // stored are not routed to Update here.
            await InsertAll(items);
        }


        /// <summary>
        /// Gets all inventory items.
        /// </summary>
        /// <returns>The all inventory items.</returns>
        /// <param name="locMnemonic">Loc mnemonic.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="limit">Limit.</param>
        /// <param name="includeBundles">If set to <c>true</c> include bundles.</param>
        public async Task<(int, List<ComponentItemWithInventory>)> GetAllInventoryItems(string locMnemonic,
            int startIndex, int limit, bool includeBundles = false)
        {
            // The inner join keeps only items that have an inventory row at the location bound to
            // the first placeholder. The left join keeps items without bundle components, but it
            // yields one row per component, and GROUP BY later collapses those rows back to one
            // per item.
            var query = $"Db_ComponentItem AS C INNER JOIN Db_Inventory AS I ON C.item_name = I.item_name "
                + $"AND I.loc_mnemonic = ? LEFT OUTER JOIN BundleComponent AS B ON "
                + $"C.item_name = B.item_name";

            // Bound to 0 below, so only non-bundle items are listed when bundles are excluded.
            var bundleCondition = $" WHERE C.is_bundle = ?";

            // Parameters are passed as limit then startIndex to match LIMIT ? OFFSET ?; for
            // example, startIndex 40 and limit 20 return rows 41 to 60 in item_name order.
            var limitCondition = " ORDER BY C.item_name LIMIT ? OFFSET ?";

            var groupCondition = " GROUP BY C.item_name";

            // Zero for both startIndex and limit means no paging: the ordering is kept but the
            // LIMIT/OFFSET clause is dropped.
            if (startIndex == limit && limit == 0)
            {
                limitCondition = " ORDER BY C.item_name";
            }

            int totalRecords;
            List<ComponentItemWithInventory> invList;
            // Without bundles the rows are returned as queried, with no component or attachment
            // enrichment.
            if (!includeBundles)
            {
                // The count prefix opens a subquery that this call closes with ")", giving SELECT
                // COUNT(*) FROM (... GROUP BY C.item_name). That counts grouped item names, so the
                // total is independent of the page. Arguments bind as locMnemonic for the join,
                // then 0 for is_bundle.
                totalRecords = await db.ExecuteScalarAsync<int>(_countQueryPrefix
                    + query + bundleCondition + groupCondition + ")", locMnemonic, 0);
                // Argument order locMnemonic, 0, limit, startIndex follows the placeholders in
                // join, WHERE, LIMIT and OFFSET order.
                invList = await db.QueryAsync<ComponentItemWithInventory>(_searchQueryPrefix
                    + query + bundleCondition + groupCondition + limitCondition, locMnemonic, 0, limit, startIndex);
                return (totalRecords, invList);
            }
            else
            {
                // No is_bundle condition, so bundles and plain items are both counted, with only
                // locMnemonic bound.
                totalRecords = await db.ExecuteScalarAsync<int>(_countQueryPrefix + query + groupCondition + ")",
                    locMnemonic);
                invList = await db.QueryAsync<ComponentItemWithInventory>(_searchQueryPrefix
                    + query + groupCondition + limitCondition, locMnemonic, limit, startIndex);
                // Each enrichment step returns the same list, or null if it received null, and the
                // result feeds the next step.
                invList = await AddBundleComponentInfo(invList);
                invList = await AddItemAttachmentsInfo(invList);
                return (totalRecords, invList);
            }
        }

        /// <summary>
        /// Searches the inventory items.
        /// </summary>
        /// <returns>The inventory items.</returns>
        /// <param name="locMnemonic">Loc mnemonic.</param>
        /// <param name="searchStr">Search string.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="limit">Limit.</param>
        /// <param name="includeBundles">If set to <c>true</c> include bundles.</param>
        /// <param name="isScan">If set to <c>true</c> is scan.</param>
        public async Task<(int, List<ComponentItemWithInventory>)> SearchInventoryItems(string locMnemonic,
            string searchStr, int startIndex, int limit, bool includeBundles = false,
            bool isScan = false)
        {
            // Both LIKE placeholders are bound to searchStr as given, so an item matches on either
            // its name or its short description. Any wildcard characters must already be in
            // searchStr.
            var query = $"Db_ComponentItem AS C INNER JOIN Db_Inventory AS I ON C.item_name = I.item_name "
                + $"AND I.loc_mnemonic = ? LEFT OUTER JOIN BundleComponent AS B ON "
                + $"C.item_name = B.item_name WHERE (C.item_name LIKE ? "
                + $"OR C.short_desc LIKE ?)" ;

            // Starts with AND because this fragment follows the WHERE clause already in the query.
            var bundleCondition = $" AND C.is_bundle = ?";

            var limitCondition = " ORDER BY C.item_name LIMIT ? OFFSET ?";

            var groupCondition = " GROUP BY C.item_name";

            if (startIndex == limit && limit == 0)
            {
                limitCondition = " ORDER BY C.item_name";
            }

            int totalRecords;
            List<ComponentItemWithInventory> invList;
            if (!includeBundles)
            {
                // Placeholder order is location, name pattern, description pattern, then is_bundle
                // 0.
                totalRecords = await db.ExecuteScalarAsync<int>(_countQueryPrefix + query
                    + bundleCondition + groupCondition + ")", locMnemonic, searchStr, searchStr, 0);
                invList = await db.QueryAsync<ComponentItemWithInventory>(_searchQueryPrefix
                    + query + bundleCondition + groupCondition + limitCondition,
                    locMnemonic, searchStr, searchStr, 0, limit, startIndex);
                return (totalRecords, invList);
            }
            else
            {
                totalRecords = await db.ExecuteScalarAsync<int>(_countQueryPrefix + query
                    + groupCondition + ")", locMnemonic, searchStr, searchStr);
                // With paging, limit and startIndex follow the three search values in placeholder
                // order.
                invList = await db.QueryAsync<ComponentItemWithInventory>(_searchQueryPrefix
                    + query + groupCondition + limitCondition, locMnemonic, searchStr, searchStr, limit, startIndex);
                invList = await AddBundleComponentInfo(invList);
                invList = await AddItemAttachmentsInfo(invList);
                return (totalRecords, invList);
            }
        }

        /// <summary>
        /// Adds the item attachments info.
        /// </summary>
        /// <returns>The item attachments info.</returns>
        /// <param name="invList">Inv list.</param>
        private async Task<List<ComponentItemWithInventory>> AddItemAttachmentsInfo(
            List<ComponentItemWithInventory> invList)
        {
            // A null list is logged and passed back as null, with no attachment lookups.
            if (invList == null)
            {
                App.LoggingService.Debug($"AddAttachmentsInfo() list is null");
                return null;
            }

            foreach (var inv in invList)
            {
                // One attachment lookup per row by comp_item_name. Each row then gets a fresh
                // Attachments container, so a row with no attachment records ends with an empty
                // list.
                var attachmentsList = await DataManager.Instance.GetItemAttachments(inv.comp_item_name);
                inv.Attachments = new Attachments
                {
                    Attachment = new List<Entity.Attachment>()
                };

                foreach (var attachmentInfo in attachmentsList)
                {
                    // Maps each record's name, url, type, item_name and description onto the
                    // entity the caller consumes.
                    var attachment = new Entity.Attachment()
                    {
                        Name = attachmentInfo.name,
                        AttachmentPath = attachmentInfo.url,
                        AttachmentType = attachmentInfo.type,
                        ItemNumber = attachmentInfo.item_name,
                        Description = attachmentInfo.description
                    };
                    inv.Attachments.Attachment.Add(attachment);
                }
            }
            return invList;
        }

        /// <summary>
        /// Adds the bundle component info.
        /// </summary>
        /// <returns>The bundle component info.</returns>
        /// <param name="invList">Inv list.</param>
        private async Task<List<ComponentItemWithInventory>> AddBundleComponentInfo(
            List<ComponentItemWithInventory> invList)
        {
            if (invList == null)
            {
                App.LoggingService.Debug($"AddBundleComponentInfo() list is null");
                return null;
            }

            foreach (var inv in invList)
            {
                // Only bundle rows are expanded; for other rows component_details is left
                // untouched.
                if (inv.is_bundle)
                {
                    // The three group_concat columns are split on commas, and index i across the
                    // three arrays is read as one component. For example, "A,B", "2,1" and "1,0"
                    // give A with qty "2" required and B with qty "1" not required.
                    var componentNames = inv.bundle_components.Split(new Char[] { ',' });
                    var componentQtys = inv.component_qtys.Split(new Char[] { ',' });
                    var componentIsRequired = inv.comp_is_required.Split(new Char[] { ',' });

                    var componentDetailList = new List<Entity.Component>();
                    for (int i = 0; i < componentNames.Length; i++)
                    {
                        var componentName = componentNames[i];
                        // One Get per component name. Names without a ComponentItem row are
                        // skipped, but index i still addresses the qty and required arrays, so the
                        // remaining entries stay paired correctly.
                        var componentItem = await Get(x => x.item_name.Equals(componentName));
                        if (componentItem != null)
                        {
                            var componentDetail = new Entity.Component
                            {
                                _Id = componentItem.item_name,
                                _sDesc = componentItem.short_desc,
                                _IDesc = componentItem.long_desc,
                                _BaseUOM = componentItem.base_uom,
                                _ImageUrl = componentItem.image_url,
                                _IsRequired =
                                    componentIsRequired[i].Equals("1") ? true : false,
                                _Qty = componentQtys[i]
                            };
                            componentDetailList.Add(componentDetail);
                        }
                    }
                    inv.component_details = componentDetailList;
                }
            }
            return invList;
        }

        /// <summary>
        /// Gets the items with supplier.
        /// </summary>
        /// <returns>The items with supplier.</returns>
        /// <param name="reqItemList">Req item list.</param>
        public async Task<List<ComponentItemWithSupplier>> GetItemsWithSupplier(List<Entity.CatlogRequestItem> reqItemList)
        {
            // The left join yields one row per supplier record, so an item with several suppliers
            // appears several times. An item with no supplier appears once, with empty supplier
            // columns.
            var query = $"SELECT C.item_name AS comp_item_name, short_desc, long_desc, image_url, is_bundle, " +
                $"base_uom, is_restricted, is_returnable, supplier_name, purch_uom, pref_supplier, " +
                $"purch_min, purch_mult, price, currency, supplier_item_name" +
                $" FROM Db_ComponentItem AS C LEFT OUTER JOIN Db_Supplier AS S ON" +
                $" C.item_name = S.item_name WHERE C.item_name IN (";

            // A null request list returns an empty list without querying.
            if (reqItemList == null)
            {
                return new List<ComponentItemWithSupplier>();
            }

            // One "?" per request item, so three items give IN (?,?,?), bound to their Ids in list
            // order.
            var parameters = string.Join(",", Enumerable.Repeat("?", reqItemList.Count));
            query += parameters + ")";
            var itemNames = reqItemList.Select(s => s.Id).ToArray();
            var items = await db.QueryAsync<ComponentItemWithSupplier>(query, itemNames);
            return items;
        }

        /// <summary>
        /// Gets the items with alias.
        /// </summary>
        /// <returns>The items with alias.</returns>
        /// <param name="reqItemList">Req item list.</param>
        public async Task<List<ComponentItemWithAlias>> GetItemsWithAlias(List<Entity.RequestItem> reqItemList)
        {
            // As with suppliers, an item appears once per alias row, or once with empty alias
            // columns when it has none.
            var query = $"SELECT C.item_name AS comp_item_name, company_mnemonic, value, is_active" +
                $" FROM Db_ComponentItem AS C LEFT OUTER JOIN Db_ItemAlias AS I ON" +
                $" C.item_name = I.item_name WHERE C.item_name IN (";

            if (reqItemList == null)
            {
                return new List<ComponentItemWithAlias>();
            }

            var parameters = string.Join(",", Enumerable.Repeat("?", reqItemList.Count));
            query += parameters + ")";
            var itemNames = reqItemList.Select(s => s.Id).ToArray();
            var items = await db.QueryAsync<ComponentItemWithAlias>(query, itemNames);
            return items;
        }

        /// <summary>
        /// Gets the item info.
        /// </summary>
        /// <returns>The item info.</returns>
        /// <param name="itemInfoReqItems">Item info req items.</param>
        public async Task<List<ComponentItem>> GetItemInfo(List<Entity.ItemInfoRequestItem> itemInfoReqItems)
        {
            if (itemInfoReqItems == null)
            {
                return new List<ComponentItem>();
            }

            // The whole table is loaded and filtered in memory, matching requested Ids to
            // item_name case-insensitively under the current culture.
            var itemNames = itemInfoReqItems.Select(x => x.Id).ToList();
            var items = (await Get())
                .Where(x => itemNames.Contains(x.item_name, StringComparer.CurrentCultureIgnoreCase)).ToList();

            if (items != null)
            {
                List<BundleComponentWithDetails> componentDetailsList;
                BundleComponentWithDetails componentDetails;
                ComponentItem componentItem;

                foreach (var item in items)
                {
                    // Loads the Items relation recursively (third argument true) for every matched
                    // item.
                    await db.GetChildAsync(item, x => x.Items, true);
                    if (item.is_bundle)
                    {
                        // BundleComponents is loaded non-recursively; only the component rows are
                        // needed, since details come from the Get calls below.
                        await db.GetChildAsync(item, x => x.BundleComponents, false);
                        componentDetailsList = new List<BundleComponentWithDetails>();

                        foreach (var bundleComponent in item.BundleComponents)
                        {
                            // A component_name with no ComponentItem row is skipped, so the
                            // details list can be shorter than BundleComponents.
                            componentItem = await Get(x => x.item_name.Equals(bundleComponent.component_name));
                            if (componentItem == null)
                            {
                                continue;
                            }
                            componentDetails = new BundleComponentWithDetails
                            {
                                item_name = bundleComponent.item_name,
                                is_required = bundleComponent.is_required,
                                qty = bundleComponent.qty,
                                component_name = bundleComponent.component_name,
                                image_url = componentItem.image_url,
                                short_desc = componentItem.short_desc,
                                long_desc = componentItem.long_desc,
                                base_uom = componentItem.base_uom
                            };
                            componentDetailsList.Add(componentDetails);
                        }
                        // The loaded components are replaced by the detailed copies.
                        // Cast<BundleComponent> needs each BundleComponentWithDetails to be a
                        // BundleComponent.
                        item.BundleComponents = componentDetailsList.Cast<BundleComponent>().ToList();
                    }
                }
            }
            return items;
        }
    }
    #endregion
}
