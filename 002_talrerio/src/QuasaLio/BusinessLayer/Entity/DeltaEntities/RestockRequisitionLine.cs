/*
 * SQLite table of lines within a RestockRequisition: each line links one ComponentItem and
 * optionally a Supplier, and tracks the requested quantity in two units plus open ship, transfer
 * and receive quantities, a line number and a unit price.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class RestockRequisitionLine
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(RestockRequisition)), NotNull]
        public Guid? RestockRequisitionID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(ComponentItem)), NotNull]
        public Guid ItemID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(Supplier))]
        public Guid? ItemSupplierID { get; set; }

        public double? QuantityRequested { get; set; }
        public double? QuantityRequestedInIssueUOM { get; set; }
        public double? OpenShipQuantity { get; set; }
        public double? OpenTransferQuantity { get; set; }
        public double? OpenReceiveQuantity { get; set; }
        public int? LineNum { get; set; }
        public double? UnitPrice { get; set; }
        public DateTime? DeleteDate { get; set; }
        /// <summary>
        /// Relationship property resolved from ItemID only by SQLiteNetExtensions reads with
        /// children; it is null after a plain read.
        /// </summary>
        [OneToOne]
        public ComponentItem Item { get; set; }

    }
}
