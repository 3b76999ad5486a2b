/*
 * List item for a failed transaction, with display strings, an integer id and an automation index.
 */
namespace QuasaLio.BusinessLayer.Entity
{
    public class FailedTransactionListItem
    {
        public int FailedTransactionId { get; set; }
        public string TransactionType { get; set; }
        public string DateText { get; set; }
        public string Message { get; set; }
        public string Location { get; set; }
        public int AutomationIndex { get; set; }
    }
}
