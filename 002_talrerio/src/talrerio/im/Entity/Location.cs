/*
 * Describes inventory locations as read from JSON. An InventoryLocation lists Inventories, and
 * each of those holds bins, string-typed stock levels, reorder settings and an item summary.
 * LocationLite and CompanyLite are separate flat records keyed by Guid, with deletion flags and
 * dates.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace talrerio.im.Entity
{
    public class InventoryLocation
    {
        /// <summary>
        /// No single-or-array converter is applied here, so Inventories and Bins must come as JSON
        /// arrays; a lone object fails to deserialize into the List.
        /// </summary>
        public List<Inventories> Inventories { get; set; }

        public string _Name { get; set; }
        public string _Mnemonic { get; set; }
        public string _Type { get; set; }
        public string _CompanyID { get; set; }
        public string _CompanyMnemonic { get; set; }
    }

    public class Inventories
    {
        public List<Bin> Bins { get; set; }

        public string _Id { get; set; }
        public bool _IsAutoReplenish { get; set; }
        /// <summary>
        /// Quantities, limits and the conversion factor are strings, so any arithmetic on them
        /// needs parsing first.
        /// </summary>
        public string _IssueConversionFactor { get; set; }
        public string _IssueUOM { get; set; }
        public string _Qty { get; set; }
        public string _ReplinishmentMethod { get; set; }
        public string _Critical { get; set; }
        public string _Max { get; set; }
        public string _Min { get; set; }
        public string _ROQ { get; set; }
        public string _OpenRestockQty { get; set; }
        public string _OpenTransferInQty { get; set; }
        public string _OpenTransferOutQty { get; set; }
        public string _OpenIssueQty { get; set; }
        public ItemLite ItemLite { get; set; } 
    }
    public class LocationLite
    {
        /// <summary>
        /// The non-nullable Guids cannot take a JSON null, while the Guid? members can.
        /// </summary>
        public Guid _ID { get; set; }
        public Guid _ParentLocationID { get; set; }
        public Guid _InventoryLocationTypeID { get; set; }
        public Guid? _ConfigurationID { get; set; }
        public Guid? _ManagedByCompanyID { get; set; }
        public Guid? _LocationManagementTypeID { get; set; }
        public Guid? _PrimaryContactID { get; set; }
        public string _Name { get; set; }
        public string _Description { get; set; }
        public bool _IsDeleted { get; set; }
        /// <summary>
        /// Several flags are bool?, so a missing or null value stays distinct from false.
        /// </summary>
        public bool? _IsNonStockLocation { get; set; }
        public DateTime? _DeleteDate { get; set; }
        public string _Mnemonic { get; set; }
        public bool? _IsIdentifyUserByBadge { get; set; }
        public bool _Restricted { get; set; }
    }

    public class CompanyLite
    {
        public Guid _ID { get; set; }
        public string _Hierarchy { get; set; }
        public string _Name { get; set; }
        public string _Abbreviation { get; set; }
        public string _Division { get; set; }
        public string _Logo { get; set; }
        public Guid? _BrandingID { get; set; }
        public bool _IsDeleted { get; set; }
        public DateTime? _DeleteDate { get; set; }
        public string _Mnemonic { get; set; }
        public bool _IsAccessible { get; set; }
    }
}
