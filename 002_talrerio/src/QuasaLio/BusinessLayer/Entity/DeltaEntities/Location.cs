/*
 * SQLite table of inventory locations arranged as a tree: ParentLocationID points back into the
 * same table, and several CodeTypeSystem keys give the location's type, configuration, managing
 * company and management type. InventoryLocationType is a relationship property that
 * SQLiteNetExtensions fills from InventoryLocationTypeID only on reads with children.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class Location
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        /// <summary>
        /// Non-nullable self-reference, so every row carries a parent value; this key is what links
        /// locations into a tree.
        /// </summary>
        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(Location)), NotNull]
        public Guid ParentLocationID { get; set; }

        [NotNull]
        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(CodeTypeSystem))]
        public Guid InventoryLocationTypeID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(CodeTypeSystem))]
        public Guid? ConfigurationID { get; set; }
        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(CodeTypeSystem))]
        public Guid? ManagedByCompanyID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(CodeTypeSystem))]
        public Guid? LocationManagementTypeID { get; set; }
        /// <summary>
        /// No foreign-key attribute, so the relationship helpers leave this as a plain value.
        /// </summary>
        public Guid? PrimaryContactID { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public bool IsDeleted { get; set; }
        public bool? IsNonStockLocation { get; set; }
        public DateTime? DeleteDate { get; set; }
        public String Mnemonic { get; set; }
        public bool? IsIdentifyUserByBadge { get; set; }
        public bool Restricted { get; set; }

        [OneToOne]
        public CodeTypeSystem InventoryLocationType { get; set; }
    }
}
