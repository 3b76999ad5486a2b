/*
 * Pairs an inventory item with two integer ranks; Max gives the larger, so RankId 3 and RankDesc 7
 * yield 7, and equal ranks yield that value.
 */
namespace QuasaLio.BusinessLayer.Entity.DeltaDBModels
{
    public class DeltaInventorySearchEntity
    {
        public ItemInventoryModel ComponentItem { get; set; }
        public int RankId { get; set; }
        public int RankDesc { get; set; }
        public int Max { get { return RankId < RankDesc ? RankDesc : RankId; } }
    }
}
