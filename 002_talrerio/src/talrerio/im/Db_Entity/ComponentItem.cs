/*
 * Maps one company catalogue item to table Db_ComponentItem, keyed by item name. Its suppliers,
 * location inventory rows, bundle components, offline bundle components and aliases are
 * one-to-many children. The cascade setting lets recursive writes and deletes reach all of them.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    [Table("Db_ComponentItem")]
    public class ComponentItem
    {
        /// <summary>
        /// Primary key, and the value that BundleComponent.item_name refers back to.
        /// </summary>
        [PrimaryKey, NotNull, MaxLength(256)]
        public string item_name { get; set; }

        [MaxLength(256)]
        public string short_desc { get; set; }

        [MaxLength(256)]
        public string long_desc { get; set; }

        [MaxLength(256)]
        public string image_url { get; set; }

        public bool is_bundle { get; set; }

        [MaxLength(45)]
        public string base_uom { get; set; }

        /// <summary>
        /// Attachment names and links each share a single text column of up to 4096 characters.
        /// </summary>
        [MaxLength(4096)]
        public string attachment_names { get; set; }

        [MaxLength(4096)]
        public string attachment_url { get; set; }

        public bool is_returnable { get; set; }

        public bool is_restricted { get; set; }

        /// <summary>
        /// Foreign key to Company; it places this item in that company's Inventory list.
        /// </summary>
        [ForeignKey(typeof(Company))]
        public string company_mnemonic { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Supplier> Suppliers { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Inventory> Items { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<BundleComponent> BundleComponents { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<OfflineBundleComponent> OfflineBundleCompnents { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ItemAlias> ItemAliases { get; set; }
    }
}
