/*
 * Holds recent inventory transactions as read from JSON. Each one has its date, type, company,
 * location and people fields, plus nested items, user-defined fields and references. JSON-ignored
 * computed properties derive display values from these: local time, full names, the upper-case
 * type and item totals. A single Transaction or TransactionItem object is wrapped into a list by
 * the converter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
namespace talrerio.im.Entity
{
    public class RecentTransactions
    {
        [JsonConverter(typeof(SingleOrArrayConverter<RecentTransaction>))]
        public List<RecentTransaction> Transaction { get; set; }
    }
    public class RecentTransaction
    {
        public DateTime _TransactionDate { get; set; }
        public string _TransactionType { get; set; }
        public string _CompanyName { get; set; }
        public string _CompanyMnemonic { get; set; }
        public string _LocationGroupName { get; set; }
        public string _LocationGroupMnemonic { get; set; }
        public string _LocationGroupType { get; set; }
        public string _InventoryLocationName { get; set; }
        public string _InventoryLocationMnemonic { get; set; }
        public string _InventoryLocationType { get; set; }
        public string _ConsumedByUsername { get; set; }
        public string _ConsumedByFirstName { get; set; }
        public string _ConsumedByLastName { get; set; }
        public string _PerformedByUsername { get; set; }
        public string _PerformedByFirstName { get; set; }
        public string _PerformedByLastName { get; set; }
        public string _Note { get; set; }
        public string _RequisitionType { get; set; }
        public string _RequisitionNo { get; set; }
        public string _RestockSupplierName { get; set; }
        public string _RestockSupplierMnemonic { get; set; }
        public bool _CreateIfNotExist { get; set; }
        public TransactionItems TransactionItems { get; set; }
        [JsonIgnore]
        public DateTime TransactionDateLocal {
            get
            {
                // ToLocalTime treats a Utc or Unspecified value as UTC and converts it; a value
                // already of Local kind comes back unchanged.
                return this._TransactionDate.ToLocalTime();
            }
        }
        [JsonIgnore]
        public string PerformedByName { get { return $"{_PerformedByFirstName} {_PerformedByLastName}"; } }
        [JsonIgnore]
        public string ConsumedByName { get { return $"{_ConsumedByFirstName} {_ConsumedByLastName}"; } }
        [JsonIgnore]
        public string TransactionTypeUpper { get { return _TransactionType.ToUpper(); } }
        [JsonIgnore]
        public double TotalTransactionItemsQty
        {
            get
            {
                // A null wrapper, a null list or an empty list all give 0. Otherwise the
                // quantities are summed; for example, items of 2 and 3.5 give 5.5.
                if(TransactionItems != null && TransactionItems?.TransactionItem?.Count > 0)
                {
                    return  TransactionItems.TransactionItem.Sum(x => x._TransactionQuantity);
                }
                return 0;
            }
        }
        [JsonIgnore]
        public double TotalTransactionItemsCount
        {
            get
            {
                // Returns the item count as a double, so three items give 3.0. It returns 0 under
                // the same null or empty conditions as the quantity total.
                return (TransactionItems != null && TransactionItems?.TransactionItem?.Count > 0) ? TransactionItems.TransactionItem.Count : 0; 
            }
        }
        [JsonIgnore]
        public int AutomationIndex { get; set; }
        public IssueUDFs Udfs { get; set; }
        public References Refs { get; set; }
    }
    public class TransactionItems
    {
        [JsonConverter(typeof(SingleOrArrayConverter<TransactionItem>))]
        public List<TransactionItem> TransactionItem { get; set; }
    }
    public class TransactionItem
    {
        public string _ItemNumber { get; set; }
        public string _ItemShortDescription { get; set; }
        public string _ItemLongDescription { get; set; }
        /// <summary>
        /// Quantity is a double here, unlike the string quantities elsewhere, which lets the total
        /// be summed directly.
        /// </summary>
        public double _TransactionQuantity { get; set; }
        public string _EndingQuantityOnHand { get; set; }
        public string _LineNum { get; set; }
        public string _RequisitionLineNum { get; set; }
        public string _BinId { get; set; }
        public string _BinNumber { get; set; }
        public string _BinSequence { get; set; }
        public string _BinName { get; set; }
        public string _BinPath { get; set; }

        public bool _IsBundleTx { get; set; }
        public string _IssueUOM { get; set; }
        public string _ImageUrl { get; set; }
        public UDFs Udfs { get; set; }
        public Components Components { get; set; }
        /// <summary>
        /// AutomationIndex is never read from or written to JSON.
        /// </summary>
        [JsonIgnore]
        public int AutomationIndex { get; set; }
    }
}
