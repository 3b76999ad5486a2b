/*
 * SQLite table of code types, each keyed by a Guid and carrying a code and a name.
 */
using System;
using SQLite;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class CodeType
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        public String Code { get; set; }
        public String Name { get; set; }
    }
}
