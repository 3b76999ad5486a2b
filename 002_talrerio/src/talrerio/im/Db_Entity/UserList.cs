/*
 * Lists a company's user by user name with first and last names; user name is the key, so each
 * user appears once, tied to one company mnemonic.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class UserList
    {
        [PrimaryKey]
        [NotNull]
        [Unique]
        [MaxLength(45)]
        public string user_name { get; set; }

        [MaxLength(256)]
        public string first_name { get; set; }

        [MaxLength(256)]
        public string last_name { get; set; }

        [NotNull]
        [ForeignKey(typeof(Company))]
        public string company_mnemonic { get; set; }
    }
}
