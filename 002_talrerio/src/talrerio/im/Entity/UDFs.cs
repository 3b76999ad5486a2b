/*
 * Describes user-defined fields. UDF gives one field's definition and TransferUDF one name-value
 * pair, each kept in a list wrapper whose key is "UDF" or "Udf".
 */
using System.Collections.Generic;
namespace talrerio.im.Entity
{
    public class UDFs
    {
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<UDF>))]
        public List<UDF> UDF { get; set; }
    }

    public class TransferUDFs
    {
        /// <summary>
        /// The converter is declared for TransferUDF, so the type argument
        /// matches the property's element type.
        /// </summary>
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<TransferUDF>))]
        public List<TransferUDF> Udf { set; get; }
    }

    public class UDF 
    {
        public string _Name { get; set; }
        public string _Desc { get; set; }
        /// <summary>
        /// Configuration.IsUDFRequired counts a field as required only if _IsReq parses as Boolean
        /// true. "True" or "true" pass, while "1", "yes" or null do not.
        /// </summary>
        public string _IsReq { get; set; }
        public string _ObjectName { get; set; }
        public string _DataType { get; set; }
        public string _DataValues { get; set; }
    }

    public class TransferUDF
    {
        public string _Name { get; set; }
        public string _Value { get; set; }
    }
}
