/*
 * Describes one component line of a kit: its display fields, whether it is required, and its
 * integer quantity.
 */
namespace QuasaLio.BusinessLayer.Entity.DeltaDBModels
{
    public  class KitComponentWithDetails
    {
        public string short_desc { get; set; }
        public string long_desc { get; set; }
        public string base_uom { get; set; }
        public string image_url { get; set; }
        public int bundle_component_id { get; set; }
        public bool is_required { get; set; }
        public int qty { get; set; }
        public string component_name { get; set; }
        public string item_name { get; set; }
    }
}
