/*
 * Bundles a single UserDetail with lists of the other entity types, so the whole data set can be
 * carried as one object. It has no SQLite attributes and only holds whatever lists are assigned to
 * it.
 */
using System.Collections.Generic;

namespace talrerio.im.Db_Entity
{
    public class UserDatabase
    {
        /// <summary>
        /// The only single value here; every other member is a list that stays null until assigned.
        /// </summary>
        public UserDetail UserDetail { get; set; }

        public List<Permission> Permissions { get; set; }

        public List<Notification> Notifications { get; set; }

        public List<Company> Companies { get; set; }

        public List<Reference> References { get; set; }

        public List<Udf> Udfs { get; set; }

        public List<Location> Locations { get; set; }

        public List<UserList> Users { get; set; }

        public List<ComponentItem> ComponentItems { get; set; }

        public List<Inventory> Inventories { get; set; }

        public List<InventoryBin> InventoryBins { get; set; }

        public List<Supplier> Suppliers { get; set; }

        public List<ItemAlias> ItemAliases { get; set; }

        public List<BundleComponent> BundleComponents { get; set; }

        public List<Requisition> Requisitions { get; set; }

        public List<RequisitionLine> RequisitionLines { get; set; }

        public List<ItemAttachments> ItemAttachments { get; set; }
    }
}
