/*
 * Maps a requisition keyed by its number, with its location, note, transaction and due dates,
 * current state and type, and its lines attached through a cascading one-to-many relationship.
 */
using System;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;


namespace talrerio.im.Db_Entity
{
    public class Requisition
    {
        [PrimaryKey]
        [MaxLength(45)]
        [NotNull]
        public string req_num { get; set; }

        [MaxLength(45)]
        [ForeignKey(typeof(Location))]
        public string loc_mnemonic { get; set; }

        [MaxLength(45)]
        [ForeignKey(typeof(Location))]
        public string loc_name { get; set; }

        [MaxLength(256)]
        public string note { get; set; }

        [NotNull]
        public DateTime trans_datetime { get; set; }

        [NotNull]
        public DateTime due_date { get; set; }

        [NotNull]
        [MaxLength(256)]
        public string current_state { get; set; }

        [NotNull]
        [MaxLength(256)]
        public string req_type { get; set; }

        /// <summary>
        /// Lines are matched by RequisitionLine.req_num equal to this req_num, and recursive
        /// deletes of the requisition also delete them.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<RequisitionLine> Lines { get; set; }
    }
}
