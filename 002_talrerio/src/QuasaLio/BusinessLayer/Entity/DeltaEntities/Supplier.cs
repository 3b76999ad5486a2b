/*
 * One supplier offering for a ComponentItem. It records the item, the supplier Company that sells
 * it, the supplier's own item reference and the customer Company it applies to. It also holds
 * purchase price, multiple, minimum, purchase unit and conversion factor. ItemID and
 * SupplierItemID both declare a ForeignKey to ComponentItem. SupplierCompanyID and
 * CustomerCompanyID both declare a ForeignKey to Company.
 */
using SQLite;
using System;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{

    public class Supplier
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [ForeignKey(typeof(ComponentItem)), NotNull]
        public Guid ItemID { get; set; }

        [ForeignKey(typeof(Company)), NotNull]
        public Guid SupplierCompanyID { get; set; }

        /// <summary>
        /// The supplier's mnemonic and name are plain text columns beside its ID; nothing in this
        /// class keeps them in step with the Company row.
        /// </summary>
        public string SupplierCompanyMnemonic { get; set; }
        public string SupplierCompanyName { get; set; }

        [ForeignKey(typeof(ComponentItem)), NotNull]
        public Guid SupplierItemID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? CurrencyID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? PurchaseUOMID { get; set; }

        [ForeignKey(typeof(Company)), NotNull]
        public Guid CustomerCompanyID { get; set; }

        public double? PurchasePrice { get; set; }
        public double? PurchaseMultiple { get; set; }
        public double? PurchaseMinimum { get; set; }
        public bool? BlockedFromReordering { get; set; }
        public string Notes { get; set; }
        public bool? IsPreferredSupplier { get; set; }
        public double? PurchaseConversionFactor { get; set; }
        /// <summary>
        /// Carries create and modify timestamps as well as DeleteDate, and has no IsDeleted flag.
        /// </summary>
        public DateTime? CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public DateTime? DeleteDate { get; set; }
    }
}
