/*
 * Kinds of transaction and screen, numbered by position from None 0, so inserting a member shifts
 * every later value.
 */
namespace talrerio.im.Entity
{
    public enum TransactionType
    {
        None, Issue, Return, CheckStock,Receive, OutboundTransfer, Destock, SupplementalRestock, CycleCount, FreeIssueReplenishment,
        FailedTransactions, Transfer, CreateTransfer, ViewTransactions, RecentTransactions
    }
}
