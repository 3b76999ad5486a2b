/*
 * SQLite table of coded values, each belonging to one CodeType through CodeTypeID; Inventory,
 * Location, KitAttachments and TransferRequistion point here for their typed values.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class CodeTypeSystem
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(CodeType)), NotNull]
        public Guid CodeTypeID { get; set; }
        public String Code { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public Guid? NameResourceID { get; set; }
        public Guid? DescriptionResourceID { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Relationship property that SQLiteNetExtensions fills from CodeTypeID only on reads with
        /// children; a plain read leaves it null.
        /// </summary>
        [OneToOne]
        public CodeType CodeType { get; set; }

    }
}
