/*
 * Stores a company in table Db_Company, keyed by its mnemonic. Its udfs, references, user lists,
 * items and locations are one-to-many children. The cascade setting lets SQLiteNetExtensions'
 * recursive insert, update and delete carry on into those lists.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;

namespace talrerio.im.Db_Entity
{
    [Table("Db_Company")]
    public class Company
    {
        [PrimaryKey, NotNull, Unique, MaxLength(256)]
        public string company_mnemonic { get; set; }

        [NotNull, MaxLength(256)]
        public string name { get; set; }

        /// <summary>
        /// Optional link to a UserDetail row; unlike name it carries no NotNull constraint.
        /// </summary>
        [MaxLength(256), ForeignKey(typeof(UserDetail))]
        public string user_name { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Udf> Udfs { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Reference> References { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<UserList> UserList { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ComponentItem> Inventory { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Location> Locations { get; set; }

    }
}
