/*
 * Pairs an item with a quantity, a preferred supplier, default components and an automation index,
 * for batch handling.
 */
using Newtonsoft.Json;

namespace talrerio.im.Entity
{
    public class BatchItem
    {
        public Item Item { get; set; }
        public int Qty { get; set; }

        public Supplier PreferredSupplier { get; set; }
        public Components defaultComponents;
        public int AutomationIndex { get; set; }

    }
}
