/*
 * Defines a company's user-defined field in Db_Udf: its name, required flag, data type,
 * description, type and a values text of up to 512 characters, keyed by an auto-incremented id.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    [Table("Db_Udf")]
    public class Udf
    {
        [PrimaryKey, NotNull, AutoIncrement]
        public int udf_id { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string name { get; set; }

        [NotNull]
        public bool is_req { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string data_type { get; set; }

        [MaxLength(256)]
        public string desc { get; set; }

        [NotNull]
        [ForeignKey(typeof(Company))]
        public string company_mnemonic { get; set; }

        [MaxLength(45)]
        public string udf_type { get; set; }

        [MaxLength(512)]
        public string values { get; set; }
    }
}
