/*
 * Row describing an attachment of a ComponentItem, with a name, description and path. It has
 * optional attachment-type and external-attachment references to CodeTypeSystem.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class ItemAttachments
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [ForeignKey(typeof(ComponentItem)), NotNull]
        public Guid ItemID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? AttachmentTypeID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? ExternalAttachmentID { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public string AttachmentPath { get; set; }
        public DateTime? ParentDeleteDate { get; set; }
        /// <summary>
        /// Like ComponentItem, it keeps a stored-image flag and both DeleteDate and
        /// ParentDeleteDate beside the IsDeleted flag.
        /// </summary>
        public bool IsImageStored { get; set; }
        public DateTime? DeleteDate { get; set; }
        public bool IsDeleted { get; set; }
    }
}
