/*
 * Builds the replenish batch screen by adding a header and then one row view for each batch item.
 * For each item it looks up the preferred supplier through the DataManager repositories, along
 * with the supplier's currency, component item and purchase unit, and stores them in
 * batch.PreferredSupplier before redrawing that row. The lookups are awaited one item at a time,
 * so each row is added before its supplier data arrives. A notes editor follows the rows when
 * items exist, and then failed transaction details are bound and the loader is hidden, in that
 * order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using talrerio.im.Entity;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using QuasaLio.Helpers;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im.Controls;
using talrerio.im.DM;
using System.Linq.Expressions;

namespace talrerio.im
{
    //View batch submit class
    public partial class ViewBatchPage : BasePage
    {
        /// <summary>
        /// Appends to stackItemContainer and _replenishBatchItemList without clearing them, and
        /// rows appear in GetBatchItems order.
        /// </summary>
        public async Task BindData()
        {
            BatchHeaderItem batchHeaderView = new BatchHeaderItem(_configuration.TransactionType)
            {
                HeightRequest = 45
            };
            stackItemContainer.Children.Add(batchHeaderView);

            // When BatchItems is null or empty, only the header is added: no rows and no notes
            // editor, though failed transaction details are still bound and the loader hidden.
            if (_configuration.BatchItems != null && _configuration.BatchItems.Count > 0)
            {
                int automationindexno = 0;
                for (var k = 0; k < _configuration.BatchItems.GetBatchItems().Count; k++)
                {
                    //automation
                    QuasaLio.BusinessLayer.Entity.DeltaEntities.Supplier supplierDetails = null;
                    var batch = _configuration.BatchItems.GetBatchItems().ElementAt(k);
                    // Gives rows indexes 0, 1, 2 in list order, whatever the supplier lookups
                    // return.
                    batch.AutomationIndex = automationindexno++;
                    ReplenishBatchItemView replenishBatchItemView;
                    // The count of rows added so far picks the alternating flag: the first row
                    // sees 0 and gets true, the second sees 1 and gets false.
                    if (_replenishBatchItemList.Count() % 2 == 0)
                    {
                        replenishBatchItemView = new ReplenishBatchItemView(batch, true, OnReplenishRemoveBtnClicked);
                    }
                    else
                    {
                        replenishBatchItemView = new ReplenishBatchItemView(batch, false, OnReplenishRemoveBtnClicked);
                    }
                    _replenishBatchItemList.Add(replenishBatchItemView);
                    stackItemContainer.Children.Add(replenishBatchItemView);

                    // With a supplier found, each item makes four awaited repository calls. A null
                    // supplier skips the other three lookups and leaves PreferredSupplier
                    // unchanged.
                    supplierDetails = await DataManager.Instance.SupplierRepository.GetPrefferedSupplierAsync(batch.Item.ItemID);
                   
                    if (supplierDetails != null)
                    {

                        var currency = await DataManager.Instance.CodeTypeSystemRepository.Get(c =>
                                        c.ID == supplierDetails.CurrencyID);

                        batch.Item._PrefSupplier = supplierDetails?.SupplierCompanyName;
                        var componentItem = await DataManager.Instance.ComponentItemRepository.Get(com =>
                                            com.ID == supplierDetails.SupplierItemID);

                        //get purchaseUOM

                        var purchaseUOM = await DataManager.Instance.CodeTypeSystemRepository
                            .Get(s => s.ID == supplierDetails.PurchaseUOMID.Value);
                        
                    // Price and purchase figures are stored as strings. Minimum and multiple are
                    // scaled by PurchaseConversionFactor: a minimum of 2 with factor 12 gives
                    // "24". Null-conditional reads leave a field null when its currency, component
                    // item or unit is not found.
                    batch.PreferredSupplier = new Entity.Supplier
                    {
                        _Currency = currency?.Code, //Currency Code
                        _Price = Convert.ToString(supplierDetails?.PurchasePrice), //Price
                        _Id = componentItem?.ItemNumber, //ComponentItem Number
                        _Name = supplierDetails?.SupplierCompanyName, //Name
                        _PurchMin = Convert.ToString(supplierDetails?.PurchaseMinimum * supplierDetails?.PurchaseConversionFactor), //Supplier Purchase Minimum (converted)
                        _PurchMult = Convert.ToString(supplierDetails?.PurchaseMultiple * supplierDetails?.PurchaseConversionFactor), //Supplier Purchase Multiple (converted)
                        _PurchUOM = purchaseUOM?.Name //get Name by PurchaseUOM from CodeTypeSystem
                            };
                        
                        currency = null;
                        componentItem = null;
                    }
                    
                    if (_replenishBatchItemList.Count() % 2 == 0)
                    {
                        // Reassigns the batch, which now carries PreferredSupplier, and redraws
                        // the row so the supplier data fetched after construction is shown.
                        replenishBatchItemView.BatchItem = batch;
                        replenishBatchItemView.UpdateUi(true);
                    }
                    else
                    {
                        replenishBatchItemView.BatchItem = batch;
                        replenishBatchItemView.UpdateUi(false);
                    }
                    supplierDetails = null;
                    batch = null;
                }
                //Notes
                notes = new Editor
                {
                    Style = (Style)Resources["Editor"],
                    HeightRequest = 80,
                    BackgroundColor = Color.White,
                    TextColor =Color.FromHex("#000000")
                };

                // The notes panel sits below every row, and the notes field keeps the editor so
                // its text can be read later.
                var notesStackView = new StackLayout
                {
                    Children = {
                        new Label
                        {
                            Text = "Notes",
                            Font = Font.SystemFontOfSize(NamedSize.Medium).WithAttributes(FontAttributes.Bold),
                            Style =(Style)Resources["label"]
                        },
                        notes
                    }
                };

                stackItemContainer.Children.Add(notesStackView);
            }

            // Runs only after every awaited lookup completes, so the loader stays visible until
            // all rows hold their supplier data.
            BindFailedTransactionDetails();
            MPLoader.HideLoader();
        }
    }
}
