/*
 * Model for a requisition being received or transferred, holding source and destination locations,
 * state, company and supplier, its lines and its UDFs. Dates arrive as strings, and FormatDueDate
 * turns DueDate into a display label.
 */
using System;
using System.Globalization;
using talrerio.im.Entity;

namespace QuasaLio.BusinessLayer.Entity.DeltaDBModels
{
    public class ReceiveRequisitionModel
    {
        public String ID { get; set; }
        public String RequisitionNum { get; set; }
        public String LocMnemonic { get; set; }
        public String SourceLocName { get; set; }
        public String DestLocMnemonic { get; set; }
        public Guid? DestLocId { get; set; }
        public Guid? SourceLocId { get; set; }
        public String DestLocName { get; set; }
        public String Note { get; set; }
        public String TransDateTime { get; set; }
        public String CurrentState { get; set; }
        public String CompanyName { get; set; }
        public String CompanyMnemonic { get; set; }
        public String SupplierName { get; set; }
        public String SupplierMnemonic { get; set; }
        public String LocName { get; set; }

        public string DueDate { get; set; }

        /// <summary>
        /// Parses DueDate with the invariant culture and, on success, prints "Due: " then two-digit
        /// month, two-digit day and four-digit year joined by dots. If parsing fails, including a
        /// null or empty DueDate, the raw text follows the prefix, so null gives just "Due: ".
        /// </summary>
        public string FormatDueDate
        { get
            {
                if (DateTime.TryParse(DueDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var Dt))
                {
                    return $"Due: {Dt.ToString("MM.dd.yyyy", CultureInfo.InvariantCulture)}";
                }

                return $"Due: {DueDate}";

            }

            // The setter discards any value, so an assignment leaves the label unchanged; it
            // always follows DueDate.
            set { }

        }

        public bool isOutboundTransferReq { get; set; }
        public bool isRecieveTransaction { get; set; }

        public String DestinationLoc { get; set; }
        public String DestinationLocName { get; set; }
        public Lines Lines { get; set; }
        public UDFs Udfs { get; set; }
    }
}
