/*
 * Wraps suppliers; one Supplier object or an array both deserialize into a list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace talrerio.im.Entity
{
    public class Suppliers
    {
        [JsonConverter(typeof(SingleOrArrayConverter<Supplier>))]
        public List<Supplier> Supplier { get; set; }
    }
}
