/*
 * Describes one Udf definition for a company and entity: its name, data type, description and
 * required flag, plus a free-text formatted input string. UdfID is nullable, so a definition can
 * be held before it has an identifier.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using System;

namespace QuasaLio.BusinessLayer.Entity.DeltaDBModels
{
    public class UdfModel
    {
        public Guid? UdfID { get; set; }
        public string Name { get; set; }
        public bool IsRequired { get; set; }
        public string DataType { get; set; }
        public string Description { get; set; }
        public string CompanyMnemonic { get; set; }
        public string EntityName { get; set; }
        public string EntityCode { get; set; }
        public string CustomFormattedInputString { get; set; }
    }
}
