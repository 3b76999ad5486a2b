/*
 * Maps the Db_Location table: a named, typed location that belongs to a company and is keyed by
 * its mnemonic. Inventories and requisitions hang off it through cascading relationships.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    [Table("Db_Location")]
    public class Location
    {
        [NotNull]
        [MaxLength(256)]
        public string name { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string type { get; set; }

        //works as a unique key 
        [PrimaryKey]
        [NotNull]
        [MaxLength(45)]
        [Unique]
        public string mnemonic { get; set; }

        [NotNull]
        [ForeignKey(typeof(Company))]
        public string company_mnemonic { get; set; }

        /// <summary>
        /// Filled from Inventory rows whose loc_mnemonic equals this mnemonic when the extension's
        /// child-reading methods are used.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Inventory> Inventories { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Requisition> Requisitions { get; set; }
    }
}
