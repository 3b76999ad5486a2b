/*
 * Maps each TransactionType value to a string key made of "VS_TRANS_" plus an upper-case suffix,
 * and maps those keys back to the enum or to a short display name. Get and GetEnum are inverses
 * for the fourteen named values. Any other value becomes the key "VS_TRANS_None", which GetEnum
 * turns into TransactionType.None and GetTransName turns into "None". Keys must match exactly, so
 * a difference in case or spacing falls through to the default. Two category enums and two small
 * property holders sit alongside.
 */
namespace talrerio.im.Entity
{
    /// <summary>
    /// Members take the default numbering 0 through 5, so INCOMING is 5.
    /// </summary>
    public enum CategoryOwner
    {
        Parent,
        Child,
        Current,
        Receipt,
        Consumption,
        INCOMING
    }

    /// <summary>Category levels as Category.Level numbers them (2 is a root category).</summary>
    public enum ItemCategoryLevel
    {
        Level2 = 2,
        /// <summary>
        /// Level3 and Level4 continue implicitly from Level2, as 3 and 4.
        /// </summary>
        Level3,
        Level4
    }

    public static class TransactionTypeKey
    {
        //enume value to string key
        public static string Get(TransactionType type)
        {
            // Every branch overwrites this value, so the empty start is never returned; a value
            // with no case, such as TransactionType.None, gets the suffix "None".
            string strKey = "";

            switch (type)
            {
                case TransactionType.Issue: strKey = "ISSUE"; break;
                case TransactionType.Return: strKey = "RETURN"; break;
                case TransactionType.CheckStock: strKey = "CHECK_STOCK"; break;
                case TransactionType.Receive: strKey = "RECEIVE"; break;
                case TransactionType.OutboundTransfer: strKey = "OUTBOUND_TRANSFER"; break;
                case TransactionType.Destock: strKey = "DESTOCK"; break;
                case TransactionType.SupplementalRestock: strKey = "SUPPLEMENTAL_RESTOCK"; break;
                case TransactionType.CycleCount: strKey = "CYCLE_COUNT"; break;
                case TransactionType.FreeIssueReplenishment: strKey = "FREE_ISSUE_REPLENISHMENT"; break;
                case TransactionType.FailedTransactions: strKey = "FAILED_TRANSACTIONS"; break;
                case TransactionType.Transfer: strKey = "TRANSFER"; break;
                case TransactionType.CreateTransfer: strKey = "CREATE_TRANSFER"; break;
                case TransactionType.ViewTransactions: strKey = "VIEW_TRANSACTIONS"; break;
                case TransactionType.RecentTransactions: strKey = "RECENT_TRANSACTIONS"; break;
                default: strKey = "None"; break;

            }

            // The prefix is always added: TransactionType.CycleCount gives "VS_TRANS_CYCLE_COUNT",
            // and an unmapped value gives "VS_TRANS_None".
            return "VS_TRANS_" + strKey;
        }
        /// <summary>
        /// Turns a key produced by Get into a short label, and some labels drop words, e.g.
        /// "VS_TRANS_FAILED_TRANSACTIONS" gives "Failed"; unknown keys, null and "VS_TRANS_None"
        /// all give "None".
        /// </summary>
        public static string GetTransName(string transKey)
        {
            string transName = "";
            switch (transKey)
            {
                case "VS_TRANS_ISSUE"  : transName = "Issue"; break;
                case "VS_TRANS_RETURN" : transName = "Return"; break;
                case "VS_TRANS_CHECK_STOCK" : transName = "Check Stock"; break;
                case "VS_TRANS_RECEIVE": transName = "Receive"; break;
                case "VS_TRANS_OUTBOUND_TRANSFER" : transName = "Outbound Transafer"; break;
                case "VS_TRANS_DESTOCK" : transName = "Destock"; break;
                case "VS_TRANS_SUPPLEMENTAL_RESTOCK" : transName = "Supplemental Restock"; break;
                case "VS_TRANS_CYCLE_COUNT": transName = "Cycle Count"; break;
                case "VS_TRANS_FREE_ISSUE_REPLENISHMENT" : transName = "Free Issue Replenishment"; break;
                case "VS_TRANS_FAILED_TRANSACTIONS" : transName = "Failed"; break;
                case "VS_TRANS_TRANSFER" : transName = "Transfer"; break;
                case "VS_TRANS_CREATE_TRANSFER" : transName = "Create Transfer"; break;
                case "VS_TRANS_VIEW_TRANSACTIONS" : transName = "View"; break;
                case "VS_TRANS_RECENT_TRANSACTIONS" : transName = "Recent"; break;
                default: transName = "None"; break;
            }

                return transName;
        }
        /// <summary>
        /// Inverse of Get: GetEnum(Get(t)) returns t for each of the fourteen cased values. The
        /// comparison is case-sensitive, so "vs_trans_issue" or a key with trailing spaces returns
        /// TransactionType.None.
        /// </summary>
        public static TransactionType GetEnum(string transKey)
        {
            TransactionType transType  = TransactionType.None;
            
            switch (transKey)
            {
                case "VS_TRANS_ISSUE": transType = TransactionType.Issue; break;
                 case "VS_TRANS_RETURN": transType = TransactionType.Return; break;
                 case "VS_TRANS_CHECK_STOCK": transType = TransactionType.CheckStock; break;
                 case "VS_TRANS_RECEIVE": transType = TransactionType.Receive; break;
                 case "VS_TRANS_OUTBOUND_TRANSFER": transType = TransactionType.OutboundTransfer; break;
                 case "VS_TRANS_DESTOCK": transType = TransactionType.Destock; break;
                 case "VS_TRANS_SUPPLEMENTAL_RESTOCK": transType = TransactionType.SupplementalRestock; break;
                 case "VS_TRANS_CYCLE_COUNT": transType = TransactionType.CycleCount; break;
                 case "VS_TRANS_FREE_ISSUE_REPLENISHMENT": transType = TransactionType.FreeIssueReplenishment; break;
                 case "VS_TRANS_FAILED_TRANSACTIONS": transType = TransactionType.FailedTransactions; break;
                 case "VS_TRANS_TRANSFER": transType = TransactionType.Transfer; break;
                 case "VS_TRANS_CREATE_TRANSFER": transType = TransactionType.CreateTransfer; break;
                 case "VS_TRANS_VIEW_TRANSACTIONS": transType = TransactionType.ViewTransactions; break;
                 case "VS_TRANS_RECENT_TRANSACTIONS": transType = TransactionType.RecentTransactions; break;
                default: transType = TransactionType.None; break;
            }

            return transType;
        }



      
    }

    /// <summary>
    /// Contact details kept as two plain strings, both null until set.
    /// </summary>
    public class BrandingInfo
    {
        public string _Email { get; set; }
        public string _Phone { get; set; }
    }

    /// <summary>
    /// Groups three request objects; each property stays null until assigned.
    /// </summary>
    public class ViewStateReceivePage
    {
        public Requisition Requisition { get; set; }
        public PostRestockReq PostRestockReq { get; set; }
        public PostTransferReq PostTransferReq { get; set; }
    }

}
