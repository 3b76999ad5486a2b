/*
 * Stores one component of a bundle as its own row with an auto-increment key; item_name is the
 * foreign key to the owning ComponentItem.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class BundleComponent
    {
        [PrimaryKey, AutoIncrement, NotNull]
        public int bundle_component_id { get; set; }

        [NotNull]
        public bool is_required { get; set; }

        [NotNull]
        public int qty { get; set; }

        [MaxLength(256)]
        public string component_name { get; set; }

        [ForeignKey(typeof(ComponentItem))]
        public string item_name { get; set; }
    }
}
