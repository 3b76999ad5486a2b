/*
 * Holds plain data read from service JSON: a code type with its system codes, and the bins of a
 * location with a quantity each. Bins wraps the list that Loc.Bins holds.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace talrerio.im.Entity
{

    public class CodeTypeSystemDO
    {
        public Guid ID { get; set; }
        public Guid CodeTypeID { get; set; }
        public String Code { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public CodeTypeDO CodeType { get; set; }
    }

    public class CodeTypeDO
    {
        public Guid ID { get; set; }
        public String Code { get; set; }
        public String Name { get; set; }
    }

    public class Bins
    {
        [JsonConverterAttribute(typeof(SingleOrArrayConverter<Bin>))]
        public List<Bin> Bin
        {
            get;
            set;
        }
    }

    public class Bin
    {
        /// <summary>
        /// Json.NET skips BinID, so it only gets a value when code sets it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid? BinID { get; set; }
        public string _ID { get; set; }
        public string _Map { get; set; }
        /// <summary>
        /// _QOH is an int here, while Item and Loc keep their _QOH as a string.
        /// </summary>
        public int _QOH { get; set; }
    }
}
