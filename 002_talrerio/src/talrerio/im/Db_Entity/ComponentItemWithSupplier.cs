/*
 * Flat query result joining an item's catalogue fields with one supplier's purchase terms.
 */
namespace talrerio.im.Db_Entity
{
    public class ComponentItemWithSupplier
    {
        public string comp_item_name { get; set; }

        public string short_desc { get; set; }

        public string long_desc { get; set; }

        public string image_url { get; set; }

        public bool is_bundle { get; set; }

        public string base_uom { get; set; }

        public bool is_returnable { get; set; }

        public bool is_restricted { get; set; }

        public string supplier_name { get; set; }

        public string purch_uom { get; set; }

        public bool pref_supplier { get; set; }

        /// <summary>
        /// Purchase minimum, multiple and price are carried as strings, not numbers.
        /// </summary>
        public string purch_min { get; set; }

        public string purch_mult { get; set; }
        
        public string price { get; set; }


        public string currency { get; set; }

        public string supplier_item_name { get; set; }
       
    }
}
