/*
 * Stores one permission code and its granted flag, linked to a user; code is the primary key, so
 * each code is held once.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class Permission
    {
        [PrimaryKey]
        [NotNull]
        [MaxLength(256)]
        public string code { get; set; }

        [NotNull]
        public bool value { get; set; }

        [MaxLength(256)]
        [ForeignKey(typeof(UserDetail))]
        public string user_name { get; set; }
    }
}
