/*
 * Describes the envelope of a service reply. ResponseMessage carries a Status, an Error and a
 * Body, and ResponseDetails pairs that message with an endpoint string. Body has one section per
 * kind of data, such as User, Items or Transactions, and a reply may fill any of them. Error holds
 * one code and message plus ErrorDetails, a list of per-record errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talrerio.im.Db_Entity;

namespace talrerio.im.Entity
{
    /// <summary>
    /// Response main Body
    /// </summary>
    public class Body
    {
        /// <summary>
        /// None of these sections has an initializer, so any section the reply JSON leaves out
        /// stays null and must be tested before use.
        /// </summary>
        public User User { get; set; }
        public Companies Companies { get; set; }
        public Locs Locs { get; set; }
        public References References { get; set; }
        public UDFs UDFs { get; set; }
        public Items Items { get; set; }
        public Requisitions Requisitions { get; set; }
        public InventoryLocation InventoryLocation { get; set; }

        public Users Users { get; set; }

        public RestockReqs RestockReqs { get; set; }

        public TransferReqs TransferReqs { get; set; }
        public TermsConditions TermsConditions { get; set; }

        public OneTimePasswords OneTimePasswords { get; set; }

        public RecentTransactions Transactions { get; set; }
    }

    public class Requisitions
    {
         /// <summary>
         /// Req is a public field, not a property, and Json.NET reads and writes public fields by
         /// default.
         /// </summary>
         [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<Requisition>))]
        public List<Requisition> Req;
    }

    public class Users
    {
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<User>))]
        public List<User> User { get; set; }
    }

    /// <summary>
    /// Response Message returned from the service
    /// </summary>
    public class ResponseMessage
    {
        public Status Status { get; set; }
        public Error Error { get; set; }
        public Body Body { get; set;}
    }
    /// <summary>
    /// Response details which contains Response Message along with Api Endpoint.
    /// </summary>
    public class ResponseDetails
    {
        public ResponseMessage ResponseMessage { get; set; }
        public string APPEndpoint { get; set; }
    }

    public class Error
    {
        public String _ErrorCode { get; set; }
        public String _ErrorMsg { get; set; }
        /// <summary>
        /// Like the Body sections, this stays null when the reply has no ErrorDetails entry.
        /// </summary>
        public ErrorDetails ErrorDetails { get; set; }
	}

    public class ErrorDetails
    { 
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<ErrorDetail>))]
        public List<ErrorDetail> ErrorDetail { get; set;}
	}

	public class ErrorDetail
	{
		public String _ErrorCode { get; set; }
		public String _ErrorMsg { get; set; }
		public String _RecordRef { get; set; }
    }
}
