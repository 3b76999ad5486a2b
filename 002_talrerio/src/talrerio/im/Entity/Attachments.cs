/*
 * Plain data holders for attachments. Attachments wraps a public list field of Attachment, and
 * each Attachment carries both unprefixed and underscore-prefixed name, description and type
 * strings, plus a path, an item number and a URL.
 */
using System.Collections.Generic;

namespace talrerio.im.Entity
{
    public class Attachments
    {
        public List<Attachment> Attachment;
    }

    public class Attachment
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string AttachmentPath { get; set; }
        public string ItemNumber { get; set; }
        public string AttachmentType { get; set; }
      
        public string _Name { get; set; }
        public string _Description { get; set; }
        public string _AttachmentType { get; set; }
        public string _URL { get; set; }
    }

}
