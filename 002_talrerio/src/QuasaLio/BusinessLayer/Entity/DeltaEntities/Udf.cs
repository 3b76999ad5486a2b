/*
 * Definition of a user-defined field. It holds a code, name, description, a required DataTypeID
 * from CodeTypeSystem, a required flag, an input format string, a default value and a sequence
 * number for ordering.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class Udf
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem)), NotNull]
        public Guid DataTypeID { get; set; }

        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool? IsRequired { get; set; }
        public string CustomFormattedInputString { get; set; }
        public string DefaultValue { get; set; }
        public DateTime? DeleteDate { get; set; }
        public Guid? PartnerID { get; set; }
        public Guid? TradingPartnerTypeID { get; set; }

        /// <summary>
        /// ChildCompanyID is the only reference here with a ForeignKey attribute besides
        /// DataTypeID. PartnerID, TradingPartnerTypeID, ModifiableByID and ViewableByID are bare
        /// Guid? columns that the extension library does not relate.
        /// </summary>
        [ForeignKey(typeof(Company))]
        public Guid? ChildCompanyID { get; set; }
        public Guid? ModifiableByID { get; set; }
        public Guid? ViewableByID { get; set; }
        public int? SequenceNumber { get; set; }

        /// <summary>
        /// Text columns kept beside the ID references; nothing in this class derives one from the
        /// other.
        /// </summary>
        public string DataType { get; set; }
        public string EntityCode { get; set; }
        public string EntityName { get; set; }
    }
}
