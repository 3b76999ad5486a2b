namespace talrerio.im.Entity
{
    /// <summary>
    /// Class to Map the Item information coming from server
    /// </summary>
    public class MoreDetails
    {
        /// <summary>
        /// Unique Item Id for Each Item
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// It have short description for Item.
        /// </summary>
        public string ItemShortDesc { get; set; }

        /// <summary>
        /// It is having detail information for the Item.
        /// </summary>
        public string ItemLongDesc { get; set; }

        /// <summary>
        /// Status for each item, which states either the Item is in ordered or normal state.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Data is used to show critical value for each Item
        /// </summary>
        public int Critical { get; set; }

        /// <summary>
        /// Min value for Item is having in each Item
        /// </summary>
        public int Min { get; set; }

        /// <summary>
        /// Max value for Item is having in each Item
        /// </summary>
        public int Max { get; set; }

        /// <summary>
        /// Uom is having units for each Item
        /// </summary>
        public int Uom { get; set; }

        public int Roq { get; set; }
        public int Prq { get; set; }
        public int Ptiq { get; set; }
        public int Piq { get; set; }
        public int Ptoq { get; set; }

        /// <summary>
        /// It is having Item quantity
        /// </summary>
        public int Qoh { get; set; }

        /// <summary>
        /// Issue UOM is having units for each Item
        /// </summary>
        public string IssueUom { get; set; }

        /// <summary>
        /// It have ReplMethod for each Item
        /// </summary>
        public string ReplMethod { get; set; }

        /// <summary>
        /// Blocked is used to know, if the item is in blocked status.
        /// </summary>
        public string Blocked { get; set; }

        /// <summary>
        /// EnableAutoRepl is used to know Item can be enabled to Auto repeat.
        /// </summary>
        public string EnableAutoRepl { get; set; }

        /// <summary>
        /// It is having attachments for the Item
        /// </summary>
        public Attachments Attachments { get; set; }
    }
}
