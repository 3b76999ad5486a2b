/*
 * Adds the items picked on the item search page to the shared batch or transfer held on
 * configuration, and looks up supplier and catalog data for one item id before opening its
 * replenishment details page. The submit handler validates a quantity, sets up default components
 * for new items, merges components for items already in the batch, then appends the selection and
 * shows a success alert. Both fetch methods treat a response as usable only when its status text
 * is "OK". The offline supplier lookup only reports whether suppliers exist, while the online path
 * chains an item-info call and a catalog call, copies bin locations across and pushes
 * ReplenishDetails.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Diagnostics;
using System.Net;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Helpers;
using talrerio.im.Entity;
using Xamarin.Essentials;
using System.Linq;
using Newtonsoft.Json;
using FFImageLoading.Forms;

namespace talrerio.im
{
	public partial class ItemSearchPage: BasePage
	{
/// <summary>
/// Selected items arrive in batchItemsArr. The handler only changes the batch in batch mode or when
/// creating a transfer, and it ends by clearing itemListSourceSelectedForBatch unless the
/// validation alert returned early.
/// </summary>
private async void btnSebmit_Clicked(object sender, EventArgs e)
        {
            string message;
            int result;
            // A failed parse maps to QtyRequiredDialogMsg, zero maps to QtyRequiredMsg and
            // negatives map to ErrorPositiveIntegersAllowed. With the fixed input "1" the parse
            // gives 1, so message stays empty.
            bool eo = Int32.TryParse("1",out result);
            message = "";
            if (!eo)
            {
                message = QuasaLio.AppResources.QtyRequiredDialogMsg;
            }
            else if (result == 0)
            {
                message = QuasaLio.AppResources.QtyRequiredMsg;
            }
            else if (result < 0)
            {
                message = QuasaLio.AppResources.ErrorPositiveIntegersAllowed;
            }
            if (Settings.BatchMode || configuration.TransactionType == TransactionType.CreateTransfer)
            {
                // A non-empty message stops the whole add before configuration.BatchItems is
                // touched, and it also skips clearing the selection at the end.
                if (!string.IsNullOrEmpty(message))
                {
                    await CustomAlertManager.Instance.DisplayAlert(QuasaLio.AppResources.DialogTitleError,
                                                                        message,
                                                                        QuasaLio.AppResources.OkButtonTitle);
                    return;
                }

                // This runs before the merge below, so the id check compares against the batch as
                // it stood before this submit. Only items whose id is not yet in the batch get
                // defaultComponents: a fresh list holding one new Component built from each of the
                // item's components. Items without components are left alone.
                if (configuration.BatchItems != null && configuration.BatchItems.GetBatchItems().Any())
                {
                    foreach (var batchItem in batchItemsArr.GetBatchItems())

                    {
                        if (configuration.BatchItems.GetBatchItems().Where(x => x.Item._Id == batchItem.Item._Id).FirstOrDefault() == null)
                        {
                            if (batchItem.Item.Components != null && batchItem.Item.Components.Component != null)
                            {
                                Entity.Components components = new Entity.Components();
                                List<Component> localComponentList = new List<Component>();
                                foreach (Component configurationComponent in batchItem.Item.Components.Component)
                                {
                                    localComponentList.Add(new Component(configurationComponent));
                                }
                                components.Component = localComponentList;
                                batchItem.defaultComponents = components;
                            }
                        }
                        
                    }
                }
                else
                {

                    // When the batch is null or empty, defaults come from
                    // setDefaultComponentValuesInBundle instead of the loop above.
                    setDefaultComponentValuesInBundle();

                }

                if (configuration.BatchItems != null && configuration.BatchItems.GetBatchItems().Any())
                {
                    foreach (var batchItem in batchItemsArr.GetBatchItems())

                    {
                        // Matching is by Item._Id. When the existing entry for that id has
                        // components, the existing entry and the new entry are passed together to
                        // updateItemComponentsByAddingNewValue.
                        var config = configuration.BatchItems.GetBatchItems().Where(x => x.Item._Id == batchItem.Item._Id).FirstOrDefault();
                        if (config != null && config.Item.Components != null)
                        {
                            configuration.BatchItems.updateItemComponentsByAddingNewValue(batchItem, config);
                        }

                    }

                }

                // A null batch simply adopts batchItemsArr. Otherwise every selected item,
                // including those matched by id above, is passed to AddItem, and the same batch
                // object is assigned back.
                if (configuration.BatchItems == null)
                {
                    configuration.BatchItems = batchItemsArr;
                }
                else
                {

                    var itemsToAdd = configuration.BatchItems;
                    foreach (var batchItem in batchItemsArr.GetBatchItems())
                    {
                        itemsToAdd.AddItem(batchItem);
                    }
                    configuration.BatchItems = itemsToAdd;

                }

                // Only the success text differs by transaction type, and the callback given to
                // ShowMessage does nothing.
                if (configuration.TransactionType == TransactionType.CreateTransfer)
                {
                    await ShowMessage(QuasaLio.AppResources.AddToTransferSuccessMessage,
                                                                   QuasaLio.AppResources.DialogTitleSuccess,
                                                                   QuasaLio.AppResources.OkButtonTitle,
                                                                   () =>
                                                                   {
                                                                   });
                }
                else
                {
                    await ShowMessage(QuasaLio.AppResources.AddToBatchSuccessMessage,
                                                                   QuasaLio.AppResources.DialogTitleSuccess,
                                                                   QuasaLio.AppResources.OkButtonTitle,
                                                                                       () =>
                                                                               {
                                                                               });
                }
            }
            if (itemListSourceSelectedForBatch != null)
            {
                itemListSourceSelectedForBatch.Clear();
            }
        }

        /// <summary>
        /// Checks the offline supplier data for one item, without bin info. It returns whether
        /// suppliers were found together with the raw response, which is returned even when the
        /// flag is false and may be null.
        /// </summary>
        private async Task<Tuple<bool, ResponseDetails>> FetchSuppliersInfo(string itemId)
        {
            var item = new CatlogRequestItem { Id = itemId, GetBinInfo = false };
            var response = await DataManager.Instance.GetSuppliersOffline(new List<CatlogRequestItem> { item });

            if (response != null && response.ResponseMessage.Status != null)
            {
                // HttpStatusCode.OK.ToString() is "OK", and string.Equals compares ordinally, so
                // the status text must match exactly, case included.
                if (response.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                {
                    App.LoggingService.Debug("Catalog info recived successfully");
                    // For free-issue replenishment the first item that has a Suppliers object is
                    // tested. For example, items [no Suppliers, Suppliers with one Supplier] give
                    // true. Other transaction types look only at the first item, so the same list
                    // gives false.
                    if (configuration.TransactionType == TransactionType.FreeIssueReplenishment)
                    {
                        var filteredList = response?.ResponseMessage?.Body?.Items?.Item?.Where(x => x.Suppliers != null).ToList();
                        if (filteredList != null && filteredList.Count > 0 && filteredList?[0].Suppliers?.Supplier?.Any() == true)
                        {
                            return Tuple.Create(true, response);
                        }
                        else
                        {
                            return Tuple.Create(false, response);
                        }
                    }
                    else
                    {
                        if (response?.ResponseMessage?.Body?.Items?.Item?.FirstOrDefault()?.Suppliers?.Supplier?.Any() == true)
                        {
                            return Tuple.Create(true, response);
                        }
                        else
                        {
                            return Tuple.Create(false, response);
                        }
                    }
                }
            }

            return Tuple.Create(false, response);
        }



        /// <summary>
        /// Loads item info with bin data, then catalog data, for one item id and opens
        /// ReplenishDetails on success. It returns true only after navigation. An item-info or
        /// catalog failure hides the loader, re-enables the page, shows an alert and returns false.
        /// A catalog result without suppliers returns false with no alert and leaves IsEnabled as
        /// it was.
        /// </summary>
        private async Task<bool> FetchCatalogInfoAndNavigate(string itemId)
        {
            // The label is only set when this method turns the loader on, so a loader that is
            // already showing keeps its text. Both paths still end with the loader hidden.
            if (!AppLoaderViewModel.Instance.LoaderVisibility)
            {
                AppLoaderViewModel.Instance.LoaderVisibility = true;
                AppLoaderViewModel.Instance.LoadingLabelText = "Getting item details...";
            }
            var item = new ItemInfoRequestItem { Id = itemId, GetBinInfo = true };
            var response = await DataManager.Instance.GetItemInfoDetails(configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, new List<ItemInfoRequestItem> { item }, configuration.DefaultLocation, false, false);
            if (response == null || response.ResponseMessage.Status == null || !response.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
            {
                AppLoaderViewModel.Instance.LoaderVisibility = false;
                App.LoggingService.Debug($"Could not retrieve item information for {itemId}");
                IsEnabled = true;
                await CustomAlertManager.Instance.DisplayAlert(QuasaLio.AppResources.OperationErrorTitle,
                                                               QuasaLio.AppResources.NoInfoAlert + itemId,
                                                               QuasaLio.AppResources.OkButtonTitle);
                return false;
            }
            App.LoggingService.Debug("Item info recived successfully");
            // The catalog request asks for no bin info, and locations are filled in from other
            // data below.
            var catalogItem = new CatlogRequestItem { Id = itemId, GetBinInfo = false };

            var response1 = await DataManager.Instance.GetCatalogDetails(configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, new List<CatlogRequestItem> { catalogItem }, false);
            AppLoaderViewModel.Instance.LoaderVisibility = false;
            if (response1 != null && response1.ResponseMessage.Status != null && response1.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
            {
                App.LoggingService.Debug("Catalog info recived successfully");

                if (configuration.TransactionType == TransactionType.FreeIssueReplenishment)
                {
                    var filteredList = response1?.ResponseMessage?.Body?.Items?.Item?.Where(x => x.Suppliers != null).ToList();

                    if (filteredList != null && filteredList.Count > 0 && filteredList?[0].Suppliers?.Supplier?.Any() == true)

                    {
                        // Item[0] of the catalog response gets the Locs of the first entry that
                        // has suppliers, and that entry is the one handed to ReplenishDetails.
                        response1.ResponseMessage.Body.Items.Item[0].Locs = filteredList[0].Locs;
                        // _itemSearchPage gives the details page a reference back to this page.
                        var replenishDetails = new ReplenishDetails(filteredList[0], titleText)
                        { _itemSearchPage = this };

                        await Navigation.PushAsync(replenishDetails, true);

                        IsEnabled = true;
                    }
                    else
                        return false;
                }
                else
                {
                    if (response1?.ResponseMessage?.Body?.Items?.Item?[0]?.Suppliers?.Supplier?.Any() == true)

                    {
                        // Here the bin locations from the item-info call, which requested
                        // GetBinInfo, are copied onto the catalog item before it is shown.
                        response1.ResponseMessage.Body.Items.Item[0].Locs = response.ResponseMessage.Body.Items.Item[0].Locs;
                        var replenishDetails = new ReplenishDetails(response1.ResponseMessage.Body.Items.Item[0], titleText)
                        { _itemSearchPage = this };

                        await Navigation.PushAsync(replenishDetails, true);

                        IsEnabled = true;
                    }
                    else
                        return false;
                }
                return true;
            }
            IsEnabled = true;
            App.LoggingService.Debug($"Could not retrieve catalog information for {itemId}");
            // A catalog failure also plays the error sound, which the item-info failure path does
            // not.
            AudioManager.Instance.PlayError();
            await CustomAlertManager.Instance.DisplayAlert(QuasaLio.AppResources.OperationErrorTitle,
                                                           QuasaLio.AppResources.NoInfoAlert + itemId,
                                                           QuasaLio.AppResources.OkButtonTitle);
            return false;
        }
	}
}
