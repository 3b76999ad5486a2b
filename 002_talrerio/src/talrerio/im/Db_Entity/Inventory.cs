/*
 * Holds one item's stock at one location: quantity on hand, replenishment levels and method, and
 * pending restock, transfer-in, issue and transfer-out quantities. Each row is keyed by an
 * auto-increment Id.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    /// <summary>
    /// Represents the aggregated state of an item in a given location
    /// </summary>
    public partial class Inventory
    {

        [PrimaryKey, AutoIncrement, NotNull]
        public int Id { get; set; }

        public string LocMnemonic { get; set; }

        public bool AutoReplenish { get; set; }

        public bool blocked { get; set; }

        /// <summary>
        /// The unit conversion factor is stored as text, not as a number.
        /// </summary>
        public string UomConvFactor { get; set; }

        public string IssueUom { get; set; }

        public int InvQOH { get; set; }

        public string ReplMethod { get; set; }

        public int Crit { get; set; }

        public int Max { get; set; }

        public int Min { get; set; }

        public int ROQ { get; set; }

        public int P_Restock_Q { get; set; }
        public int PXfer_In_Q { get; set; }

        public int P_Issue_Q { get; set; }

        public int PXfer_Out_Q { get; set; }

        public bool IsActive { get; set; }

    }
}
