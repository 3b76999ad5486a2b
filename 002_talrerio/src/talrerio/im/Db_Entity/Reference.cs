/*
 * Defines a company's reference field in Db_Reference: a name, a stored value and a mandatory
 * flag, keyed by an auto-incremented id.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    [Table("Db_Reference")]
    public class Reference
    {
        [PrimaryKey, NotNull, AutoIncrement, Unique]
        public int ref_id { get; set; }

        [MaxLength(45)]
        public string name { get; set; }

        [NotNull]
        public bool mandatory { get; set; }

        [MaxLength(256)]
        public string value { get; set; }

        [NotNull]
        [ForeignKey(typeof(Company))]
        public string company_mnemonic { get; set; }
    }
}
