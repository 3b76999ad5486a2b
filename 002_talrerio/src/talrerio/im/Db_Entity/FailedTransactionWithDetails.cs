/*
 * Pairs a failed-sync record with the offline transaction it refers to.
 */
namespace talrerio.im.Db_Entity
{
    public class FailedTransactionWithDetails
    {
        public FailedTransaction FailedTransaction { get; set; }
        public OfflineTransaction OfflineTransaction { get; set; }
    }
}
