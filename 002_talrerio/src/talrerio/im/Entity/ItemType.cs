/*
 * Separates ordinary inventory items (0) from bundles (1).
 */
namespace talrerio.im.Entity
{
    public enum ItemType
    {
        Inventory, Bundle
    }
}
