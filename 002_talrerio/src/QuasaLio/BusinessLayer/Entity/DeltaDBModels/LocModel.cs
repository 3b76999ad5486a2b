/*
 * Lightweight location projection whose ID is nullable, so a location without a known identifier
 * can still carry its mnemonic, type and name.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using System;

namespace QuasaLio.BusinessLayer.Entity.DeltaDBModels
{
    public class LocModel
    {
        public Guid? ID { get; set; }        
        public String Mnemonic { get; set; }        
        public String Type { get; set; }
        public String Name { get; set; }
        public String CompanyMnemonic { get; set; }
    }
}
