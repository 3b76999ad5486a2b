/*
 * Sets up a batch item's default components against the configuration's batch list. When the
 * configuration holds no batch item for the same item ID, the item's current components are copied
 * into defaultComponents. When one does exist, the new and existing batch items are handed to the
 * configuration's batch list to combine their components.
 */
using System.Collections.Generic;
using System.Linq;
using talrerio.im.Entity;

namespace QuasaLio.Helpers
{
    public static class BatchHelper
    {
        public static void UpdateBundleDefaultValues(BatchItem batchItem, Configuration configuration)
        {
            // Both this branch and the else branch take defaults when there is no existing batch
            // item with this item ID. This branch covers a list with entries but no match. The
            // else branch covers a null or empty list.
            if (configuration.BatchItems != null && configuration.BatchItems.GetBatchItems().Any())
            {
                if (configuration.BatchItems.GetBatchItems().FirstOrDefault(x => x.Item._Id == batchItem.Item._Id) == null)
                {
                    if (batchItem.Item.Components != null)
                    {
                        if (batchItem.Item.Components != null)
                        {
                            var components = new Components();
                            var items = new List<Component>();
                            // Each component goes through the Component(Component) constructor
                            // into a new list, and that list becomes the defaults.
                            foreach (Component c in batchItem.Item.Components.Component)
                            {
                                items.Add(new Component(c));
                            }

                            components.Component = items;
                            batchItem.defaultComponents = components;
                        }
                    }
                }
            }
            else
            {
                // With no configured batch items there is nothing to match against, so the
                // defaults are taken directly.
                if (batchItem.Item.Components != null)
                {
                    if (batchItem.Item.Components != null)
                    {
                        var components = new Components();
                        var items = new List<Component>();
                        foreach (Component c in batchItem.Item.Components.Component)
                        {
                            items.Add(new Component(c));
                        }

                        components.Component = items;
                        batchItem.defaultComponents = components;
                    }
                }
            }
            // This check runs after the defaults step and looks up the same item ID again. It only
            // acts when a matching configured batch item exists and that item has components.
            if (configuration.BatchItems != null && configuration.BatchItems.GetBatchItems().Any())
            {
                var item = configuration.BatchItems.GetBatchItems().FirstOrDefault(x => x.Item._Id == batchItem.Item._Id);
                if (item != null)
                {
                    if (item.Item.Components != null)
                    {
                        if (item.Item.Components != null)
                        {
                            configuration.BatchItems.updateItemComponentsByAddingNewValue(batchItem, item);
                        }
                    }
                }
            }

        }
    }
}
