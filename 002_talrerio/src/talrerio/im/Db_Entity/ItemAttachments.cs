/*
 * Describes an attachment of an item by name, description, URL and type; rows are tied to an item
 * only by the item_name text, with no key attribute.
 */
using SQLite;

namespace talrerio.im.Db_Entity
{
    [Table("Db_ItemAttachments")]
    public class ItemAttachments
    {
        [MaxLength(256)]
        public string item_name { get; set; }

        [MaxLength(4096)]
        public string name { get; set; }

        [MaxLength(4096)]
        public string description { get; set; }

        [MaxLength(4096)]
        public string url { get; set; }

        [MaxLength(256)]
        public string type { get; set; }
    }
}
