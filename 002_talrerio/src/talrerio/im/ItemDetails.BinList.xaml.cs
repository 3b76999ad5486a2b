/*
 * Finds the item's stock record at the configured default location, then lists that record's bins
 * as coloured text in binsContent.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using QuasaLio.BusinessLayer.Entity;
using talrerio.im.Controls;
using talrerio.im.DM;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Entity = talrerio.im.Entity;

namespace talrerio.im
{
    public partial class ItemDetails : BasePage
    {
        private async Task ShowItemDetails(Guid ItemID)
        {
            FormattedString item_bin = null;
            var inventory = await DataManager.Instance.InventoryRepository
                                    .Get(x => x.ItemID == ItemID
                                        && x.InventoryLocationID == configuration.DefaultLocationID);
            if (inventory == null)
                return;

            // An item with no stock record at the default location returns above and keeps
            // the previous text. Soft-deleted bins (DeleteDate set) are excluded.
            var inventory_bins = await DataManager.Instance.InventoryBinRepository
                                    .GetAllWithChildren(x => x.InventoryID == inventory.ID
                                    && x.DeleteDate == null);
            // A null bin result leaves item_bin null, so the label keeps its old text. An empty
            // list still creates an empty FormattedString, which blanks the label.
            if (inventory_bins != null)
            {
                item_bin = new FormattedString();
                foreach (var bin in inventory_bins)
                {
                    // Each bin adds two spans: a grey "Bin:" heading line, then its description in
                    // blue at size 13. Two bins give four spans in query order.
                    item_bin.Spans.Add(new Span { Text = "Bin:\n", TextColor = Color.FromHex("#333333") });
                    item_bin.Spans.Add(new Span { Text = $"{bin.Description}\n", TextColor = Color.FromHex("#1165D4"), FontSize = 13 });
                }
            }
            
            if (item_bin != null)
            {
                // The label text is replaced only after every span has been built.
                binsContent.FormattedText = item_bin;
            }
        }
    }
}
