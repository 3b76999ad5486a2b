/*
 * Records whether a user is subscribed to a named notification; because the name alone is the
 * primary key, each name occupies one row.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class Notification
    {
        //pk
        [PrimaryKey]
        [NotNull]
        [MaxLength(256)]
        public string name { get; set; }

        [NotNull]
        public bool subscribed { get; set; }

        //fk
        [ForeignKey(typeof(UserDetail))]
        [NotNull]
        [MaxLength(256)]
        public string user_name { get; set; }
    }
}
