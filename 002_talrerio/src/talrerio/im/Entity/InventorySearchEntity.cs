/*
 * Pairs an item with two rank scores and exposes the larger of them as Max.
 */
using talrerio.im.Db_Entity;
namespace talrerio.im.Entity
{
    public class InventorySearchEntity
    {
        public ComponentItemWithInventory ComponentItem { get; set; }
        public int RankId { get; set; }
        public int RankDesc { get; set; }
        /// <summary>
        /// RankId 3 and RankDesc 7 give 7; equal values return RankId.
        /// </summary>
        public int Max
        {
            get
            {
                if(RankId<RankDesc)
                {
                    return RankDesc;
                }
                else
                {
                    return RankId;
                }
            }
        }
    }
}
