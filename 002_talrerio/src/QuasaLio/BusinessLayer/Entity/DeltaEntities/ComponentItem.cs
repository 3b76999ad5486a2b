/*
 * Inventory item row for sqlite-net, keyed by a Guid. It belongs to one required Company. Its
 * currency, unit-of-measure and replenishment codes point to CodeTypeSystem rows through
 * SQLiteNetExtensions ForeignKey attributes. Of these references, only CompanyID and BaseUOMID are
 * non-nullable Guids marked NotNull. The rest are Guid? and may hold no value.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class ComponentItem
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [ForeignKey(typeof(Company)), NotNull]
        public Guid CompanyID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? CurrencyID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem)), NotNull]
        public Guid BaseUOMID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? SellingUOMID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? DefaultReplenishmentMethodID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? WeightUOMID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? VolumeUOMID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? DimensionUOMID { get; set; }

        /// <summary>
        /// Name kept as it stands; it is free text with no ForeignKey attribute.
        /// </summary>
        public string S7CatalogItemID { get; set; }
        public string ItemNumber { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public double? StandardCost { get; set; }
        public double? SellingConversionFactor { get; set; }
        /// <summary>
        /// The flags from here through Returnable are bool?, so a row can hold no value, which
        /// differs from false. CheckInOut, IsImageStored, IsDeleted and Restricted are plain bools
        /// and are false when unset.
        /// </summary>
        public bool? BlockedFromReordering { get; set; }
        public bool? RestrictedIssue { get; set; }
        public bool? NonStock { get; set; }
        public bool? Returnable { get; set; }
        public bool CheckInOut { get; set; }
        public string ImagePath { get; set; }
        public bool IsImageStored { get; set; }
        public string Notes { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// The measures and LeadTime are nullable doubles, so an absent value stays null rather
        /// than becoming 0.
        /// </summary>
        public double? Weight { get; set; }
        public double? Volume { get; set; }
        public double? LeadTime { get; set; }
        public double? Length { get; set; }
        public double? Width { get; set; }
        public double? Height { get; set; }
        public DateTime? DeleteDate { get; set; }
        public bool? AllowFractionalQuantities { get; set; }
        /// <summary>
        /// A nullable int stored next to the nullable AllowFractionalQuantities flag; nothing in
        /// this class ties the two together.
        /// </summary>
        public int? FractionalQuantityPrecision { get; set; }
        public bool? Perishable { get; set; }
        /// <summary>
        /// A second nullable timestamp, separate from DeleteDate; both can be set or empty
        /// independently of IsDeleted.
        /// </summary>
        public DateTime? ParentDeleteDate { get; set; }
        public bool Restricted { get; set; }
    }
}
