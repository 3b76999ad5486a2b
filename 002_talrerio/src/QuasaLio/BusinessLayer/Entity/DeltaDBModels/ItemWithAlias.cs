/*
 * Row pairing an item number and company mnemonic with one alias value and whether that alias is
 * active.
 */
using System;

namespace QuasaLio.BusinessLayer.Entity.DeltaDBModels
{
    public class ItemWithAlias
    {
        public String ItemNumber { get; set; }
        public string CompanyMnemonic { get; set; }
        public string Value { get; set; }
        public bool IsActive { get; set; }
    }
}
