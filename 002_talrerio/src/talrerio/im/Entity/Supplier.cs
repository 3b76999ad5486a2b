/*
 * Holds one supplier's offer for an item as strings and two flags. Item and ItemLite keep one as
 * PreferedSupplier.
 */
using System;
using talrerio.im.Entity;
using Newtonsoft.Json;
namespace talrerio.im.Entity
{
    public class Supplier
    {
        public string _Name { get; set; }
        public string _Mnemonic { get; set; }
        public string _Id { get; set; }
        public string _Price { get; set; }
        public string _Currency { get; set; }
        public string _PurchUOM { get; set; }
        public string _PurchMin { get; set; }
        public string _PurchMult { get; set; }
        public Boolean _PrefSupplier { get; set; }
        /// <summary>
        /// With Json.NET's default resolver, this flag decides whether _PrefSupplier is written
        /// out.
        /// </summary>
        public Boolean _PrefSupplierSpecified { get; set; }
    }
}
