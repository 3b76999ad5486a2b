/*
 * Holds an alternate value for an item name, with an auto-incremented id and an active flag, so
 * one item can have several aliases.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;


namespace talrerio.im.Db_Entity
{
    [Table("Db_ItemAlias")]
    public class ItemAlias
    {

        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }

        [ForeignKey(typeof(ComponentItem))]
        public string item_name { get; set; }

        [MaxLength(45)]
        public string value { get; set; }

        public bool is_active { get; set; }
    }
}
