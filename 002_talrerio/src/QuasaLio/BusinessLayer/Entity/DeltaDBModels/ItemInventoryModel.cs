/*
 * Plain model carrying one item's catalog details together with its stock figures at one location
 * and its kit component details. It has no behaviour of its own. Every member is an auto-property
 * except Attachments, which is a public field.
 */
using talrerio.im.Entity;
using System;
using System.Collections.Generic;

namespace QuasaLio.BusinessLayer.Entity.DeltaDBModels
{
    public class ItemInventoryModel
    {
        public Guid ID { set; get; }
        public string ItemNumber { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string ImagePath { set; get; }
        /// <summary>
        /// Unlike every other member this is a field, not a property, so anything that reflects
        /// over properties alone will not find it.
        /// </summary>
        public Attachments Attachments;
        public Boolean IsBundle { set; get; }
        public String BaseUOM { get; set; }
        public bool Returnable { get; set; }
        public bool RestrictedIssue { get; set; }
        public string CompanyMnemonic { get; set; }
        /// <summary>
        /// Nullable, so an item with no known location or source location carries null here rather
        /// than an identifier.
        /// </summary>
        public Guid? LocationID { get; set; }
        public Guid? SourceLocationID { get; set; }
        public string LocationName { get; set; }
        public string LocationMnemonic { get; set; }
        public string LocationType { get; set; }
        public bool EnableAutoReplenishment { get; set; }
        public bool BlockedFromReordering { get; set; }
        /// <summary>
        /// Held as text here, while Inventory.IssueConversionFactor is a double?, so moving the
        /// value between the two needs parsing or formatting.
        /// </summary>
        public string IssueConversionFactor { get; set; }
        public string IssueUOM { get; set; }
        /// <summary>
        /// Quantities are whole numbers here but nullable doubles in the Inventory table, so
        /// copying them across needs a conversion and a rule for null.
        /// </summary>
        public int InventoryQOH { get; set; }
        public string ReplenishmentMethod { get; set; }
        public int Critical { get; set; }
        public int Max { get; set; }
        public int Min { get; set; }
        public int ROQ { get; set; }
        public int OpenRestockQuantity { get; set; }
        public int OpenTransferQuantityIn { get; set; }
        public int OpenIssueQuantity { get; set; }
        public int OpenTransferQuantityOut { get; set; }
        /// <summary>
        /// No initializer, so this list is null until something assigns it.
        /// </summary>
        public List<Component> component_details { get; set; }
    }
}
