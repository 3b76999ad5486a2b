/*
 * Request shape for replenishing a location. It has a header with mnemonic, due date and note, and
 * lines of supplier and buyer ids, price, currency and quantity, all held as strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace talrerio.im.Entity
{
    public class ReplenishInventory
    {
        public string _LocMnemonic { get; set; }
        public string _DueDate { get; set; }
        public string _Note { get; set; }
        public ReplenishLines Lines { get; set; }
    }
    public class ReplenishLines
    {
        /// <summary>
        /// A single Line object or an array both read into a list; writing uses default
        /// serialization.
        /// </summary>
        [JsonConverter(typeof(SingleOrArrayConverter<ReplenishLine>))]
        public List<ReplenishLine> Line { get; set; }
    }
    public class ReplenishLine
    {
        public string _Currency { get; set; }
        public string _UnitPrice { get; set; }
        public string _SupplierItemId { get; set; }
        public string _BuyerItemId { get; set; }
        public string _LineNum { get; set; }
        public string _Qty { get; set; }
        public string Udfs { get; set; }
    }

}
