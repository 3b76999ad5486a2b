/*
 * Flattened reference entry: a reference's ID, name and mandatory flag paired with one chosen
 * value and the company it belongs to.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using System;

namespace QuasaLio.BusinessLayer.Entity.DeltaDBModels
{
    public class ReferenceModel
    {
        public Guid ReferenceID { get; set; }
        public string ReferenceName { get; set; }
        public bool Mandatory { get; set; }
        public string ReferenceValue { get; set; }
        public string CompanyMnemonic { get; set; }
    }
}
