/*
 * SQLite table of lines under a TransferRequistion, each for one ComponentItem, with requested,
 * open-transfer and open-receive quantities and a line number.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class TransferRequisitionLine
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(TransferRequistion)), NotNull]
        public Guid? TransferRequisitionID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(ComponentItem)), NotNull]
        public Guid ItemID { get; set; }

        public double? QuantityRequested { get; set; }
        public double? OpenTransferQuantity { get; set; }
        public double? OpenReceiveQuantity { get; set; }
        public int? LineNum { get; set; }
        public DateTime? DeleteDate { get; set; }

        /// <summary>
        /// Resolved from ItemID only when loaded with children; the parent's Lines relation loads
        /// these lines in turn.
        /// </summary>
        [OneToOne]
        public ComponentItem Item { get; set; }
    }
}
