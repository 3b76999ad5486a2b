/*
 * Shapes a cycle-count record for JSON. The Guid keys and PreQty stay on the object only, while
 * the mnemonic, item id, quantity, note, map, user, bins, references and user-defined fields are
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Xamarin.Essentials;
using Newtonsoft.Json;
namespace talrerio.im.Entity
{
    public class CycleCountInv
    {
        /// <summary>
        /// Marked JsonIgnore, so ItemID never reaches the JSON; _ItemID carries the item in the
        /// payload.
        /// </summary>
        [JsonIgnore]
        public Guid ItemID { get; set; }
        public string _Note { get; set; }
        [JsonIgnore]
        public Guid? LocID { get; set; }
        public string _LocMnemonic { get; set; }
        public string _ItemID { get; set; }
        public string _Map { get; set; }

        [JsonIgnore]
        public Guid? BinID { get; set; }
        public string _UserName { get; set; }
        public int _Qty { get; set; }

        public Bins Bins { get; set; }
        public References Refs { get; set; }
        [JsonIgnore]
        public int PreQty { get; set; }
        public DestockUDFs Udfs { get; set; }
    }

    public class DestockUDFs
    {
        /// <summary>
        /// A lone Udf object or an array both deserialize into a list.
        /// </summary>
        [JsonConverter(typeof(SingleOrArrayConverter<DestockUDF>))]
        public List<DestockUDF> Udf { get; set; }
    }
    public class DestockUDF
    {
        public string _Name { get; set; }
        public string _Value { get; set; }
    }
}
