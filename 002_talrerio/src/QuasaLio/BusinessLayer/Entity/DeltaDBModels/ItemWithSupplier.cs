/*
 * Flat row combining an item's descriptive fields with one supplier's purchasing terms for that
 * item. Purchase minimum, multiple and price are kept as strings, so any arithmetic or comparison
 * on them has to parse them first and decide what to do with empty or non-numeric text.
 */
using System;

namespace QuasaLio.BusinessLayer.Entity.DeltaDBModels
{
    public class ItemWithSupplier
    {
        public String ItemNumber { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string ImagePath { get; set; }
        public Boolean IsBundle { get; set; }
        public String BaseUOM{ get; set; }
        public bool IsReturnable { get; set; }
        public bool IsRestricted { get; set; }
        public string SupplierName { get; set; }
        public string PurchaseUOM { get; set; }
        public bool PreferSupplier { get; set; }
        public string PurchaseMinimum { get; set; }
        public string PurchaseMultiple { get; set; }
        public string PurchasePrice { get; set; }
        public string currency { get; set; }
        public string SupplierItemName { get; set; }
    }

}
