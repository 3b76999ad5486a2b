/*
 * SQLite table of attachments for a kit, linked by KitID, with an optional CodeTypeSystem
 * attachment type, a name, description and path. IsImageStored is not nullable, so a row left
 * unset reads as false.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class KitAttachments
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(Kit)), NotNull]
        public Guid KitID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(CodeTypeSystem))]
        public Guid? AttachmentTypeID { get; set; }

        public String Name { get; set; }
        public String Description { get; set; }
        public String AttachmentPath { get; set; }
        public DateTime? ParentDeleteDate { get; set; }
        public bool IsImageStored { get; set; }
    }
}
