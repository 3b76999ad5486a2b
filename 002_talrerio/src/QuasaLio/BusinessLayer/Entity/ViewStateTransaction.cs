using SQLite;

namespace QuasaLio.BusinessLayer.Entity
{
    /// <summary>
    /// ViewState Transaction
    /// </summary>
    public class ViewStateTransaction
    {
        /// <summary>
        /// Get or Set Id
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Get or Set TransKey
        /// </summary>
        public string TransKey { get; set; }

        /// <summary>
        /// Get or Set JsonContent
        /// </summary>
        public string JsonContent { get; set; }

        /// <summary>
        /// Get or Set SubJsonContent
        /// </summary>
        public string SubJsonContent { get; set; }
    }
}
