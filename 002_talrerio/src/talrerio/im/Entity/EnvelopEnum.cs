/*
 * Envelope kinds numbered explicitly from Company 1 to ItemInfo 15, so a stored or sent number
 * maps to the same member whatever the declaration order.
 */
namespace talrerio.im.Entity
{
    public enum EnvelopEnum
    {
        Company=1,
        Location=2, 
        Reference=3, 
        Udf=4,
        Inventory=5,
        ItemAlias=6,
        Catalog=7,
        ItemDetail=8,
        IssuedItemDetails=9,
        ReturnItemDetails=10,
        UserDetails=11,
        SafetyLocation = 12,
        SentryLocation = 13,
        Issue = 14,
        ItemInfo = 15
    }
}
