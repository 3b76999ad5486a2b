/*
 * Models issue and return transactions for JSON. IssueInv and ReturnInv carry string ids,
 * mnemonic, quantity and note, with nested bins, references, user-defined fields and components.
 * Guid keys, descriptions and units are marked JsonIgnore, so they live only on the object and
 * never travel in the payload. The component and UDF wrappers accept either a single object or an
 * array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Timers;
using Xamarin.Essentials;

namespace talrerio.im.Entity
{
    public class IssueInv
    {
        /// <summary>
        /// ItemID and LocID are JSON-ignored; the payload names the item and location only through
        /// the _ItemID and _LocMnemonic strings.
        /// </summary>
        [JsonIgnore]
        public Guid ItemID { get; set; }
        public string _IssueTo { get; set; }

        [JsonIgnore]
        public Guid? LocID { get; set; }
        public string _LocMnemonic { get; set; }
        public string _ItemID { get; set; }
        [JsonIgnore]
        public string _Itemshortdesc { get; set; }
        [JsonIgnore]
        public string _Itemlongdesc { get; set; }
        [JsonIgnore]
        public string _Issue_Uom { get; set; }
        /// <summary>
        /// Quantity travels as a string, so callers must format and parse it themselves.
        /// </summary>
        public string _Qty { get; set; }
        public string _Note { get; set; }
        public Bins Bins { get; set; }
        public IssueRefs Refs { get; set; }
        public IssueUDFs Udfs { get; set; }
        public ComponentsInv Components { get; set; }

    }


    public class ComponentsInv
    {
        [JsonConverter(typeof(SingleOrArrayConverter<ComponentInv>))]
        public List<ComponentInv> Component { get; set; }
    }
    public class ComponentInv
    {
        [JsonIgnore]
        public Guid ItemID { get; set; }
        public string _Id { get; set; }
        public string _Qty { get; set; }
        [JsonIgnore]
        public string _sdesc { get; set; }
        [JsonIgnore]
        public string _ldesc { get; set; }
        [JsonIgnore]
        public string _issue_uom { get; set; }
    }
    public class IssueUDFs
    {
        [JsonConverter(typeof(SingleOrArrayConverter<IssueUDF>))]
        public List<IssueUDF> Udf { get; set; }
    }

    public class IssueUDF
    {
        public string _Name { get; set; }
        public string _Value { get; set; }
        /// <summary>
        /// _Required and _Type are never serialized, so they exist only on the in-memory object.
        /// </summary>
        [JsonIgnore]
        public bool _Required { get; set; }
        [JsonIgnore]
        public string _Type { get; set; }


    }
    public class IssueRefs
    {
        /// <summary>
        /// Unlike the UDF and component lists, Ref has no single-or-array converter, so it must
        /// arrive as a JSON array.
        /// </summary>
        public List<IssueRef> Ref { get; set; }
    }
    public class IssueRef
    {
        public string _Name { get; set; }
        public string _Value { get; set; }
    }

    public class ReturnInv
    {
        [JsonIgnore]
        public Guid ItemID { get; set; }
        public string _ReturnedBy { get; set; }
        [JsonIgnore]
        public Guid? LocID { get; set; }
        public string _LocMnemonic { get; set; }
        public string _ItemID { get; set; }
        [JsonIgnore]
        public string _Itemshortdesc { get; set; }
        [JsonIgnore]
        public string _Itemlongdesc { get; set; }
        [JsonIgnore]
        public string _Issue_Uom { get; set; }
        public string _Qty { get; set; }
        public string _Note { get; set; }
        /// <summary>
        /// Here Bins is a plain string, not the Bins type that IssueInv uses.
        /// </summary>
        public string Bins { get; set; }
        public IssueRefs Refs { get; set; }
        public IssueUDFs Udfs { get; set; }
        public ComponentsInv Components { get; set; }
    }
}
