/*
 * Models restock and transfer requisitions read from JSON, with header fields, lines and UDFs
 * stored mostly as strings. Computed members turn raw strings into display or numeric forms:
 * DueDate becomes a labelled date text and LineNum becomes an int. The RestockReqs and Lines
 * wrappers accept either a single object or an array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
namespace talrerio.im.Entity
{
    public class RestockReqs
    {
        [JsonConverter(typeof(SingleOrArrayConverter<Requisition>))]
        public List<Requisition> RestockReq { get; set; }
    }
    public class Requisition
    {
        public string _ReqId { get; set; }
        public string _ReqNum { get; set; }
        public string _LocMnemonic { get; set; }
        public string _SourceLocName { get; set; }
        public string _DestLocMnemonic { get; set; }
        public string _DestLocName { get; set; }
        public string _Note { get; set; }
        public string _TransDateTime { get; set; }
        public string _CurrentState { get; set; } //"Open"
        public string _CompanyName { get; set; }
        public string _CompanyMnemonic { get; set; }

        public string _SupplierName { get; set; }//"SupplierName":"string",
        public string _SupplierMnemonic { get; set; }//"SupplierMnemonic":"string",
        public string _LocName { get; set; }
        public string _DueDate { get; set; }
        /// <summary>
        /// These flags and unprefixed location and name fields are separate from the underscore
        /// fields, and nothing here copies one set into the other.
        /// </summary>
        public bool isOutboundTransferReq { get; set; }

        public bool isRecieveTransaction { get; set; }

        public string DestinationLoc { get; set; }
        public string DestinationLocName { get; set; }
        public string SourceLoc { get; set; }

        public string SourceLocName { get; set; }
        public Lines Lines { get; set; }

        public TransferUDFs Udfs { get; set; }

        /// <summary>
        /// Read-only in effect: the setter discards values, so an incoming DueDate in JSON is
        /// dropped, while serializing writes out the formatted text.
        /// </summary>
        public string DueDate
        {
            get
            {
                DateTime dtResult;
                // Parses with the invariant culture; on success the date is rewritten as
                // month.day.four-digit-year after the "Due: " label.
                if (DateTime.TryParse(_DueDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtResult))
                {
                    return $"Due: {dtResult.ToString("MM.dd.yyyy", CultureInfo.InvariantCulture)}";
                }
                // Text that cannot be parsed is kept as is: "soon" gives "Due: soon", and null
                // gives just "Due: ".
                return "Due: "+ _DueDate;

            }
            set { }
        }
        public string _RequisitionType { get; set; }
        public string RequisitionName { get; set; }
        public string UserName { get; set; }
        public string SourceLocMneumonic { get; set; }
        public int AutomationIndex { get; set; }
    }
    public class Lines
    {
        [JsonConverter(typeof(SingleOrArrayConverter<Line>))]
        public List<Line> Line { get; set; }
    }

    public class Line
    {
        public string _LineNum { get; set; }
        public string _Id { get; set; }//"Id":"guid",
        public string _Qty { get; set; }//"Qty":"3.0001",
        public string _SupplierItemId { get; set; }//"SupplierItemId":"string",
        public string _BuyerItemId { get; set; }//"BuyerItemId":"string",
        public string _BuyerItemNumber { get; set; }
        public string _BuyerItemDescr { get; set; }
        public string _ReqQty { get; set; }
        public string _UOM { get; set; }//""UOM":"string",
        public string _UnitPrice { get; set; }// "UnitPrice":"string",
        public string _Currency { get; set; }//"Currency":"XXX"
        public string _OpenQty { get; set; }
        public string _OpenTransferQty { get; set; }
        public string _OpenReceiveQty { get; set; }
        public Bins Bins { get; set; }
        public UDFs Udfs { get; set; }

        /// <summary>
        /// Parses _LineNum as an integer, and a failed parse leaves 0. For example, "3" gives 3,
        /// while "3.0" or null gives 0.
        /// </summary>
        public int LineNum {
            get
            {
                int nVal;
                Int32.TryParse(this._LineNum,out nVal);
                return nVal;
            }
        }
        public int AutomationIndex { get; set; }
    }
}
