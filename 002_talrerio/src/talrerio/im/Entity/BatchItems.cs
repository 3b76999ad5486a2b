/*
 * Collects batch items in a dictionary keyed by each item's _Id, so adding the same item twice
 * merges into one entry. AddItem sums quantities, UpdateQuantity replaces them, and
 * updateItemComponentsByAddingNewValue merges component quantities on the stored entry. Lookups,
 * updates and removal all use that same id.
 */
using System.Collections.Generic;
using talrerio.im.Db_Entity;
using System.Linq;
using talrerio.im.Utility;

namespace talrerio.im.Entity
{
    public class BatchItems
    {
        /// <summary>
        /// Maps Item._Id to the one BatchItem kept for it; it is created in the constructor and
        /// never reassigned.
        /// </summary>
        private Dictionary<string, BatchItem> _batchItemsDict { get; set; }
        /// <summary>
        /// Counts distinct items, not total quantity: two items of quantity 5 give 2.
        /// </summary>
        public int Count { get { return _batchItemsDict.Count; } }

        Common utility = new Common();
        public BatchItems()
        {
            _batchItemsDict = new Dictionary<string, BatchItem>();
        }

        /// <summary>
        /// Null input is ignored. A new id stores the passed instance itself; a known id only adds
        /// its Qty, so stored 2 plus incoming 3 becomes 5, and the incoming object is dropped.
        /// </summary>
        public void AddItem(BatchItem batchItem)
        {
            if (batchItem == null || batchItem.Item == null)
            {
                App.LoggingService.Debug("invalid item null");
                return;
            }
            BatchItem value;
            if (_batchItemsDict.TryGetValue(batchItem.Item._Id, out value))
            {
                value.Qty += batchItem.Qty;
            }
            else
            {
                _batchItemsDict.Add(batchItem.Item._Id, batchItem);
            }
        }

        /// <summary>
        /// Returns the stored entry with the same Item._Id, or null when there is none or the input
        /// is null.
        /// </summary>
        public BatchItem GetExistingBatchItem(BatchItem batchItem)
        {
            if (batchItem == null || batchItem.Item == null)
            {
                App.LoggingService.Debug("invalid item null");
                return null;
            }
            BatchItem existingBatchItem;

            if (_batchItemsDict.TryGetValue(batchItem.Item._Id, out existingBatchItem))
            {
                return existingBatchItem;
            }
            return null;
        }
        /// <summary>
        /// On the stored entry for batchItem, a component found in both previousBatchItem and
        /// batchItem gets its _Qty set to their sum, replacing its own value: previous "2" and new
        /// "3" give "5". previousBatchItem must have a non-null Item. The batch item's Qty is
        /// untouched, and an unknown id does nothing.
        /// </summary>
        public void updateItemComponentsByAddingNewValue(BatchItem batchItem, BatchItem previousBatchItem)
        {
            if (batchItem == null || batchItem.Item == null)
            {
                App.LoggingService.Debug("invalid item null");
                return;
            }
            BatchItem existingBatchItem;

            if (_batchItemsDict.TryGetValue(batchItem.Item._Id, out existingBatchItem))
            {
                if(existingBatchItem !=null && existingBatchItem.Item.Components != null)
                { 
                    foreach (Component component in existingBatchItem.Item.Components.Component)
                    {
                        Component previousComponent = previousBatchItem.Item.Components?.Component.Where(x => x._Id == component._Id).FirstOrDefault();
                        Component newComponent = batchItem.Item.Components?.Component.Where(x => x._Id == component._Id).FirstOrDefault();

                        if (previousComponent != null && newComponent != null)
                        {
                            component._Qty = (utility.ConvertInt(newComponent._Qty) + utility.ConvertInt(previousComponent._Qty)).ToString();
                        }
                    }

                    //if existing item does not have the component
                    //add new componentsto existing item
                    if(batchItem.Item.Components != null && batchItem.Item.Components.Component != null)
                    { 
                        // Components of batchItem that the stored entry lacks are appended as new
                        // Component instances built from them.
                        foreach (Component component in batchItem.Item.Components.Component)
                        {
                            Component existingComponent = existingBatchItem.Item.Components.Component.Where(x => x._Id == component._Id).FirstOrDefault();
                            if(existingComponent == null && existingBatchItem.Item.Components != null && existingBatchItem.Item.Components != null)
                            {
                                Component newComponent = new Component(component);
                                existingBatchItem.Item.Components.Component.Add(newComponent);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns a new list, so adding to or removing from it leaves the dictionary unchanged,
        /// but its items are the stored instances.
        /// </summary>
        public List<BatchItem> GetBatchItems()
        {
            return new List<BatchItem>(_batchItemsDict.Values);
        }

        /// <summary>
        /// Sets the quantity rather than adding to it; returns false and logs when the id is
        /// unknown.
        /// </summary>
        public bool UpdateQuantity(string itemId, int qty)
        {
            BatchItem batchItem;
            if (_batchItemsDict.TryGetValue(itemId, out batchItem))
            {
                batchItem.Qty = qty;
                return true;
            }
            else { App.LoggingService.Debug("ItemId not in batch items"); }

            return false;
        }

        public bool RemoveBatchItem(string itemId)
        {
            return _batchItemsDict.Remove(itemId);
        }

        public void Clear()
        {
            _batchItemsDict?.Clear();
        }
    }
}
