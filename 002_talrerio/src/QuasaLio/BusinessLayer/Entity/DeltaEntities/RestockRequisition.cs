/*
 * Restock requisition header for sqlite-net. It names a supplier Company, a destination Location,
 * and status and route codes, along with due date, partial-restock and partial-transfer options
 * and a requisition number. SQLiteNetExtensions uses the ForeignKey on
 * DestinationInventoryLocationID to fill the OneToOne DestinationInventoryLocation. Lines is a
 * OneToMany relation with cascade set to All.
 */
using System;
using System.Collections.Generic;
using SQLiteNetExtensions.Attributes;
using SQLite;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class RestockRequisition
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [ForeignKey(typeof(Company)), NotNull]
        public Guid SupplierCompanyID { get; set; }

        /// <summary>
        /// The column is Guid? even though it also carries the NotNull attribute.
        /// </summary>
        [ForeignKey(typeof(Location)), NotNull]
        public Guid? DestinationInventoryLocationID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? StatusID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? RouteID { get; set; }

        public DateTime? DueDate { get; set; }
        public string Notes { get; set; }
        public bool? AllowPartialRestock { get; set; }
        public bool? AllowPartialTransfer { get; set; }
        public bool IsDeleted { get; set; }
        public string RequisitionNo { get; set; }
        public DateTime? DeleteDate { get; set; }
        public bool? IsRequisitionEdited { get; set; }
        /// <summary>
        /// Name kept as it stands; it is free text held as a plain column.
        /// </summary>
        public string current_state { get; set; }

        /// <summary>
        /// A relationship property, not a column: plain sqlite-net queries leave it null, and the
        /// extension's WithChildren calls fill it.
        /// </summary>
        [OneToOne]
        public Location DestinationInventoryLocation { get; set; }

        /// <summary>
        /// CascadeOperation.All makes the extension's recursive WithChildren reads, inserts and
        /// deletes carry through to these lines.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<RestockRequisitionLine> Lines { get; set; }
    }
}
