/*
 * Flat query result pairing an item and its company with one alias value and its active flag.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class ComponentItemWithAlias
    {
        public string comp_item_name { get; set; }
        public string company_mnemonic { get; set; }
        public string value { get; set; }
        public bool is_active { get; set; }
    }
}
