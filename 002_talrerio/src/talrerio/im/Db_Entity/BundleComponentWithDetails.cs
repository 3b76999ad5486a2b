/*
 * Bundle component row with the referenced item's descriptions, base unit and image, for joined
 * query results.
 */
namespace talrerio.im.Db_Entity
{
    public class BundleComponentWithDetails : BundleComponent
    {
        public string short_desc { get; set; }
        public string long_desc { get; set; }
        public string base_uom { get; set; }

        public string image_url { get; set; }
    }
}
