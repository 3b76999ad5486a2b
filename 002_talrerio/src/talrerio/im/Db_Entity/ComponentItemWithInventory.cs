/*
 * Flat shape that joins an item's catalogue fields with one location's inventory figures and its
 * bundle data. It has no table or key attributes, so it is a query or display result, not a stored
 * row.
 */
using System.Collections.Generic;
using talrerio.im.Entity;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class ComponentItemWithInventory
    {
        public string comp_item_name { get; set; }

        public string short_desc { get; set; }

        public string long_desc { get; set; }

        public string image_url { get; set; }

        public bool is_bundle { get; set; }

        public string base_uom { get; set; }

		/// <summary>
		/// A public field rather than a property, so SQLite-net column mapping and Xamarin
		/// bindings, which work on properties, pass over it.
		/// </summary>
		public Attachments Attachments;

        public bool is_returnable { get; set; }

        public bool is_restricted { get; set; }

        // company
        public string company_mnemonic { get; set; }
        public string loc_mnemonic { get; set; }

        public bool auto_replenish { get; set; }

        public bool blocked { get; set; }

        public string uom_conv_factor { get; set; }

        public string issue_uom { get; set; }

        public int inv_qoh { get; set; }

        public string repl_method { get; set; }

        public int crit { get; set; }

        public int max { get; set; }

        public int min { get; set; }

        public int roq { get; set; }

        public int p_restock_q { get; set; }

        public int pxfer_in_q { get; set; }

        public int p_issue_q { get; set; }

        public int pxfer_out_q { get; set; }

        /// <summary>
        /// Required flags, quantities and bundle component names are each held as one string, next
        /// to the typed component_details list.
        /// </summary>
        public string comp_is_required { get; set; }

        public string component_qtys { get; set; }

        public string bundle_components { get; set; }

        public List<Component> component_details { get; set; }
    }
}
