/*
 * Stores per-application session state in SQLite, one row per AppName, with an active flag, a
 * session id and creation and modification times.
 */
using System;
using SQLite;

namespace talrerio.im.Db_Entity
{
    public class ActiveSession
    {
        public Guid? ID { get; set; } 

        [PrimaryKey]
        [NotNull]
        public string AppName { get; set; }

        public bool? IsActive { get; set; }

        public string SessionId { get; set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? ModifieDate { get; set; }
    }
}
