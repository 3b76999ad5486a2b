/*
 * SQLite table of transfer requisitions between a source and a destination Location, with
 * CodeTypeSystem status and route, a due date, notes and partial restock or transfer flags. Lines
 * is a one-to-many relation with CascadeOperation.All, so SQLiteNetExtensions operations with
 * children also insert, read, update or delete its TransferRequisitionLine rows, while plain
 * inserts and updates leave them alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class TransferRequistion
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [ForeignKey(typeof(Location)), NotNull]
        public Guid? SourceInventoryLocationID { get; set; }

        [ForeignKey(typeof(Location)), NotNull]
        public Guid? DestinationInventoryLocationID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? StatusID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? RouteID { get; set; }
        public DateTime? DueDate { get; set; }
        public String Notes { get; set; }
        public bool? AllowPartialRestock { get; set; }
        public bool? AllowPartialTransfer { get; set; }
        public bool IsDeleted { get; set; }
        public String RequisitionNo { get; set; }
        public DateTime? DeleteDate { get; set; }
        public bool? IsRequisitionEdited { get; set; }
        /// <summary>
        /// Free-text state held alongside the coded StatusID; the two are set independently.
        /// </summary>
        public String current_state { get; set; }

        /// <summary>
        /// Both location properties are filled from their matching IDs only by reads with children.
        /// </summary>
        [OneToOne]
        public Location SourceInventoryLocation { get; set; }
        [OneToOne]
        public Location DestinationInventoryLocation { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<TransferRequisitionLine> Lines { get; set; }

    }
}
