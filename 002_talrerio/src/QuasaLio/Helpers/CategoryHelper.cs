/*
 * Loads companies and categories into static caches and classifies each category's owner relative
 * to the configured company. A company's place is reduced to a "hierarchy number", the sum of its
 * slash-separated Hierarchy segments. GetCategoryAndCompanies must run before GetCategoryOwnwer,
 * because the owner check reads AllCopanies and HeirarchyNumberCurrentCompany. The class also runs
 * raw SQLite count queries for items and subcategories per category.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using Company = QuasaLio.BusinessLayer.Entity.DeltaEntities.Company;

namespace QuasaLio.Helpers
{
    public class CategoryHelper
    {
        public static async Task GetCategoryAndCompanies()
        {
          
            // Replaces the bag with a fresh set of non-deleted companies, so earlier contents are
            // dropped.
            AllCopanies = new ConcurrentBag<Company>(await DataManager.Instance.CompanyRepository.Get<Company>(x => x.IsDeleted == false));
            // If the configured company is not found, HeirarchyNumberCurrentCompany keeps its
            // previous value, which starts at 0.
            var company = AllCopanies.FirstOrDefault(x=> x.ID == ConfigurationManager.Instance.Configuration.CompanyID);
            if (company != null)
            {
                // Empty segments are dropped. For example, "/1/4/2/" splits into 1, 4 and 2 and
                // gives 7.
                HeirarchyNumberCurrentCompany = company.Hierarchy.Split(new char[] { '/' },options: StringSplitOptions.RemoveEmptyEntries).Sum(x => System.Convert.ToInt32(x));
            }
            AllCategories = new ConcurrentBag<Category>(await DataManager.Instance.CategoryRepository.Get<Category>(x => x.IsDeleted == false));
         
        }


        public static ConcurrentBag<Company> AllCopanies = new ConcurrentBag<Company>();
        public static ConcurrentBag<Category> AllCategories = new ConcurrentBag<Category>();

        /// <summary>
        /// Maps a company ID to its hierarchy number. GetCategoryOwnwer fills it the first time it
        /// meets each company, and nothing in this class clears it.
        /// </summary>
        public static ConcurrentDictionary<Guid, int> CompaniesHeirarncyNumberCache = new ConcurrentDictionary<Guid, int>();
        public static  int HeirarchyNumberCurrentCompany = 0;
        /// <summary>
        /// strCategoryIds is placed verbatim inside IN (...), so it must already be a SQL value
        /// list of category IDs separated by commas. The result has one row per category that has
        /// at least one matching item: Value is the category ID and Count is the item count.
        /// </summary>
        public static async Task<List<EntityCountInfo>> GetCateroysItemCountInfo(string strCategoryIds, Loc destinationLoc = null , Loc sourceLoc = null)
        {
            // When out-of-stock items are hidden, each inventory subquery also requires a positive
            // quantity.
            string stockCondition = ShouldHideOutOfStockItems() ? " AND INV.Quantity > 0 " : " ";
            // The two-location count needs both locations, and the source must be in the synced
            // location list. An item then counts only if it has live inventory at both locations.
            // Otherwise only the configured default location is checked.
            if (destinationLoc != null && sourceLoc != null && ConfigurationManager.Instance.Configuration.SyncedLocationList.Any(x => x.ID == sourceLoc.ID))
            {
                string strSqlQuery = @" SELECT CategoryID Value, COUNT(*) Count " +
                                     @"   FROM ComponentItem I " +
                                     @"   WHERE I.IsDeleted = 0 " +
                                     @"   AND I.CategoryID IN (" + strCategoryIds + ") " +
                                     $@"  AND I.ID IN (SELECT ItemID FROM Inventory INV WHERE INV.InventoryLocationID = '{destinationLoc.ID}' AND INV.IsDeleted = 0 {stockCondition} ) " +
                                     $@"  AND I.ID IN (SELECT ItemID FROM Inventory INV WHERE INV.InventoryLocationID = '{sourceLoc.ID}' AND INV.IsDeleted = 0 {stockCondition} ) " +

                                     @"  GROUP BY I.CategoryID";
                var sqliteConnection = Database.TalreRioDatabase.Instance.database;
                return await sqliteConnection.QueryAsync<EntityCountInfo>(strSqlQuery);
            }
            else
            {
                string strSqlQuery = @" SELECT CategoryID Value, COUNT(*) Count " +
                                    @"   FROM ComponentItem I " +
                                    @"   WHERE I.IsDeleted = 0 " +
                                    @"   AND I.CategoryID IN (" + strCategoryIds + ") " +
                                    $@"  AND I.ID IN (SELECT ItemID FROM Inventory INV WHERE INV.InventoryLocationID = '{ConfigurationManager.Instance.Configuration.DefaultLocationID}' AND INV.IsDeleted = 0 {stockCondition} ) " +

                                    @"  GROUP BY I.CategoryID";
                var sqliteConnection = Database.TalreRioDatabase.Instance.database;
                return await sqliteConnection.QueryAsync<EntityCountInfo>(strSqlQuery);
            }

        }

        public static bool ShouldHideOutOfStockItems()
        {
            // An unset HideOutstockItems setting counts as false.
            if (talrerio.im.Helpers.ConfigurationManager.Instance.Configuration.HideOutstockItems.HasValue)
                return talrerio.im.Helpers.ConfigurationManager.Instance.Configuration.HideOutstockItems.Value;

            return false;
        }

        /// <summary>
        /// Counts non-deleted child categories per parent ID in strCategoryIds. Parents without
        /// children give no row.
        /// </summary>
        public static async Task<List<EntityCountInfo>> GetCategorysSubCategoryCountInfo(string strCategoryIds)
        {

            string strSqlQuery = @"SELECT ParentID Value, COUNT(*) Count" +
                                 @" FROM Category" +
                                 @" WHERE IsDeleted = 0" +
                                 @" AND ParentID IN (" + strCategoryIds + ")" +
                                 @" GROUP BY ParentID";
            var sqliteConnection = Database.TalreRioDatabase.Instance.database;
            return await sqliteConnection.QueryAsync<EntityCountInfo>(strSqlQuery);
        }

        /// <summary>
        /// Compares the category company's hierarchy number with the current company's. A larger
        /// number gives Child, a smaller one Parent, and an equal one Current. For example, current
        /// 3 and category 5 give Child. A category with no CompanyID is Current.
        /// </summary>
        public static CategoryOwner GetCategoryOwnwer(Category category)
        {

            if (category.CompanyID.HasValue)
            {
                var heirarchyNumberCategory = 0;
                if (CategoryHelper.CompaniesHeirarncyNumberCache.ContainsKey(category.CompanyID.Value))
                {
                    heirarchyNumberCategory = CompaniesHeirarncyNumberCache[category.CompanyID.Value];
                }
                else
                {
                    // The lookup needs the category's company to be in AllCopanies, as loaded by
                    // GetCategoryAndCompanies.
                    var categoryCompany = AllCopanies.FirstOrDefault(x => x.ID == category.CompanyID);
                    heirarchyNumberCategory = categoryCompany.Hierarchy.Split(new char[] { '/' }, options: StringSplitOptions.RemoveEmptyEntries).Sum(x => System.Convert.ToInt32(x));
                    // Storing the sum means the Hierarchy split runs once per company ID. If the
                    // key already exists, the new value replaces the old one.
                    CategoryHelper.CompaniesHeirarncyNumberCache.AddOrUpdate(category.CompanyID.Value, heirarchyNumberCategory, (key, oldvalue) => oldvalue = heirarchyNumberCategory);
                }
                if (heirarchyNumberCategory > HeirarchyNumberCurrentCompany)
                {
                    return CategoryOwner.Child;
                }
                else if (heirarchyNumberCategory < HeirarchyNumberCurrentCompany)
                {
                    return CategoryOwner.Parent;
                }
                else
                {
                    return CategoryOwner.Current;
                }
            }
            return CategoryOwner.Current;
        }
        public static string AddIndicaorForCategoryIfFromOtherCompany(Category category)
        {
                // Adds an asterisk to the name when the category's CompanyID does not equal the
                // configured company ID.
                var categoryNameAppended = category.Name + (ConfigurationManager.Instance.Configuration.CompanyID == category.CompanyID ? string.Empty : "*");
                return categoryNameAppended;
        }
    }
}
