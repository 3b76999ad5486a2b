/*
 * SQLite table of sync settings per company and location, keyed by Guid, with an integer sync type
 * and a nullable last sync time.
 */
using System;
using SQLite;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class Setting
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }
        public int SyncType { get; set; }
        public String CompanyMnemonic { get; set; }
        public String LocationMnemonic { get; set; }

        public DateTime? LastSyncDate { get; set; }
    }
}
