/*
 * Handles the quick-replenish flow from the quick scan overlay, builds the load-more footer,
 * fetches item details to open a detail page, and keeps a short list of recent search texts.
 * QuickReplenish looks up the item's preferred supplier locally. In batch mode it queues a
 * one-unit batch item in configuration.BatchItems; otherwise it builds a single-line replenishment
 * and passes it to PostFreeIssueData, which posts it and reports the result on quickScanView.
 * Recent searches live in the shared static Constants.recentSearchedItems, oldest first and capped
 * at three. The list view shows them newest first and sizes its container from their count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using talrerio.im.Utility;
using talrerio.im.Entity;
using talrerio.im.DM;
using talrerio.im.Controls;
using FFImageLoading;
using FFImageLoading.Forms;
using talrerio.im.Helpers;
using Plugin.Connectivity;
using QuasaLio;

namespace talrerio.im
{
    public partial class ItemSearchPage : BasePage
    {
        /// <summary>
        /// Performs a quick replenish for a specified item.
        /// </summary>
        async Task QuickReplenish(Item item)
        {
            Supplier preferredSupplier = null;
            // A null result means the item has no preferred supplier, so the flow stops with an
            // error alert and nothing is queued or posted.
            preferredSupplier = await GetPreferredSupplierFromLocalDb(item);
            if (preferredSupplier == null)
            {
                quickScanView.IsVisible = false;
                //Show the error alert.
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoPreferSupplier, AppResources.OkButtonTitle);
                return;
            }

            // In batch mode no transaction is sent; the item is queued with a quantity of 1 and
            // the page returns to scanning.
            if (Settings.BatchMode)
            {
                App.LoggingService.Debug("Adding to batch", 1748, "QuickReplenish");
                BatchItem batchItem = new BatchItem()
                {
                    Item = item,
                    Qty = 1,
                    PreferredSupplier = preferredSupplier
                };
                BatchItems batchItems;

                // The batch collection is created on the first queued item and stored back on the
                // configuration; later items are appended to that same collection.
                if (configuration.BatchItems == null)
                {
                    batchItems = new BatchItems();
                    batchItems.AddItem(batchItem);
                    configuration.BatchItems = batchItems;
                }
                else
                {
                    batchItems = configuration.BatchItems;
                    batchItems.AddItem(batchItem);
                }

                // The success state stays on screen for two seconds before the overlay is hidden.
                quickScanView.ProcessBatchAdditionSuccess(item._Id, 1);
                await Task.Delay(2000);
                quickScanView.IsVisible = false;

                // Re-runs the page's appearing logic, then reopens the quick scan for the next
                // item.
                OnAppearing();
                ShowQuickScan();
                return;
            }

            // The replenishment always has exactly one line, whose number "10" and quantity "1"
            // are set as strings.
            ReplenishLines replenishLines = new ReplenishLines()
            {
                Line = new List<ReplenishLine>
                {
                    new ReplenishLine()
                }
            };
            replenishLines.Line[0]._Currency = preferredSupplier._Currency;
            replenishLines.Line[0]._LineNum = "10";
            replenishLines.Line[0]._UnitPrice = preferredSupplier._Price;
            replenishLines.Line[0]._SupplierItemId = preferredSupplier._Id;
            replenishLines.Line[0]._BuyerItemId = item._Id;
            replenishLines.Line[0]._Qty = "1";
            replenishLines.Line[0].Udfs = null;

            // The location comes from configuration.DefaultLocation, and the note marks this as a
            // quick free issue.
            ReplenishInventory replenishInventory = new ReplenishInventory()
            {
                _LocMnemonic = configuration.DefaultLocation,
                Lines = replenishLines,
                _Note = AppResources.QuickFreeIssueNote
            };
            await PostFreeIssueData(replenishInventory, item._Id);
        }

        /// <summary>
        /// Shows the overlay in its issuing state, then sends the single replenishment as a
        /// FreeIssueReplenishment transaction with both flags false. A null response or a status
        /// text other than "OK" shows an error with the back-button callback; "OK" shows success.
        /// </summary>
        async Task PostFreeIssueData(ReplenishInventory inv, String itemId)
        {
            quickScanView.IsVisible = true;

            List<ReplenishInventory> datalist = new List<ReplenishInventory>() { inv };
            quickScanView.ItemIssuing(itemId, "1");

            // A single replenishment: not a bundle and not a batch.
            var response = await DataManager.Instance.Transaction<ReplenishInventory>(TransactionType.FreeIssueReplenishment, configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, datalist, false, false);
            // A null response gets the general free-issue error message, since there is no server
            // detail to show.
            if (response == null)
            {
                quickScanView.ProcessTransactionResult(itemId, false, AppResources.OperationErrorTitle, AppResources.FreeIssueGeneralError, OnBackButtonPressedQuickScanView, 0, null, true);
            }
            else if (response.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
            {
                // After a success the overlay is hidden after two seconds. When online there is a
                // further two-second wait before the quick scan reopens, so about four seconds in
                // total, or two when offline.
                quickScanView.ProcessTransactionResult(itemId, true);
                await Task.Delay(2000);
                quickScanView.IsVisible = false;
                if (utility.IsConnectedToInternet())
                {
                    await Task.Delay(2000);
                }
                ShowQuickScan();
            }
            else
            {
                // Only the first error detail from the response is shown to the user.
                var error = response.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0);
                quickScanView.ProcessTransactionResult(itemId, false, AppResources.OperationErrorTitle, error._ErrorMsg, OnBackButtonPressedQuickScanView, 0, null, true);
            }
        }

        /// <summary>
        /// Each call creates a new button and image and overwrites the loadButton and loadImage
        /// fields, so later code refers to the latest footer. The click handler is attached to the
        /// new button.
        /// </summary>
        StackLayout GetFooterButton()
        {

            loadButton = new Button()
            {
                Text = AppResources.LoadMoreButtonText,
                BackgroundColor = Color.Transparent,
                TextColor = Color.FromHex("#575757"),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center
            };
            loadButton.Clicked += loadButton_Clicked;
            loadImage = new Image()
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 25,
                WidthRequest = 25,
                Source = ImageSource.FromFile("loader.png"),
                StyleId = "loadImage"
            };
            var footerStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 15),
                Children =
                {
                    loadImage,
                    loadButton,
                }
            };
            return footerStack;

        }

        /// <summary>
        /// Being async void, callers cannot await it. It shows the loader if it is not already
        /// visible, requests item info with bin info for this one id at the default location, and
        /// hides the loader once the response arrives. The first returned item opens the page that
        /// matches configuration.TransactionType.
        /// </summary>
        private async void FetchItemInfoAndNavigate(string itemId)
        {
            if (AppLoaderViewModel.Instance.LoaderVisibility == false)
            {
                AppLoaderViewModel.Instance.LoaderVisibility = true;
                AppLoaderViewModel.Instance.LoadingLabelText = AppResources.GettingItemDetailsText;
            }

            ItemInfoRequestItem request = new ItemInfoRequestItem()
            {
                Id = itemId,
                GetBinInfo = true
            };

            //send api request to fetch the item info
            var responseDetails = await DataManager.Instance.GetItemInfoDetails(configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, new List<ItemInfoRequestItem>() { request }, configuration.DefaultLocation);
            AppLoaderViewModel.Instance.LoaderVisibility = false;

            if (responseDetails != null)
            {
                // A null response, an error object, a missing status, a non-OK status or a null
                // item list all fall through to the shared "no info" alert below.
                if (responseDetails.ResponseMessage.Error == null && responseDetails.ResponseMessage.Status != null)
                {
                    if (responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()) && responseDetails.ResponseMessage.Body.Items != null)
                    {
                        App.LoggingService.Debug("Item info recived successfully", 1906, "FetchItemInfoAndNavigate");
                        // Each known transaction type pushes its page with the first returned item
                        // and re-enables this page. Every page except CheckStockPage also gets a
                        // reference back to this search page.
                        if (configuration.TransactionType == TransactionType.CycleCount)
                        {
                            CycleCountDetailsPage cycleCountDetailsPage = new CycleCountDetailsPage(responseDetails.ResponseMessage.Body.Items.Item[0], titleText) { _itemSearchPage = this };
                            await Navigation.PushAsync(cycleCountDetailsPage);
                            IsEnabled = true;
                            return;
                        }
                        else if (configuration.TransactionType == TransactionType.CheckStock)
                        {
                            CheckStockPage checkStockPage = new CheckStockPage(responseDetails.ResponseMessage.Body.Items.Item[0]);
                            await Navigation.PushAsync(checkStockPage);
                            IsEnabled = true;
                            return;
                        }
                        else if (configuration.TransactionType == TransactionType.Destock)
                        {
                            DestockDetailsPage destockDetailsPage = new DestockDetailsPage(responseDetails.ResponseMessage.Body.Items.Item[0], titleText) { _itemSearchPage = this };
                            await Navigation.PushAsync(destockDetailsPage);
                            IsEnabled = true;
                            return;
                        }
                        else if (configuration.TransactionType == TransactionType.SupplementalRestock)
                        {
                            RestockDetails restockDetailsPage = new RestockDetails(responseDetails.ResponseMessage.Body.Items.Item[0], titleText) { _itemSearchPage = this };
                            await Navigation.PushAsync(restockDetailsPage);
                            IsEnabled = true;
                            return;
                        }
                        else
                        {
                            // An unrecognised transaction type is only logged. The method returns
                            // here, so no page opens and no alert is shown.
                            App.LoggingService.Debug("Invalid transaction type: " + configuration.TransactionType.ToString(), 1942, "FetchItemInfoAndNavigate");
                            return;
                        }
                    }
                }
            }
            AppLoaderViewModel.Instance.LoaderVisibility = false;
            App.LoggingService.Debug("Could not retrieve information for " + itemId, 1948, "FetchItemInfoAndNavigate");
            // The page is re-enabled before the alert, which appends the item id to the message.
            IsEnabled = true;
            //Show alert for no item info
            await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoInfoAlert + itemId, AppResources.OkButtonTitle);
        }

        /// <summary>
        /// Moves a repeated text to the newest position instead of duplicating it. For example,
        /// searching "b" with [a, b, c] removes b, leaving [a, c] with a count of 2, so nothing is
        /// evicted and the result is [a, c, b]. Searching "d" with [a, b, c] finds no match and
        /// evicts a, giving [b, c, d].
        /// </summary>
        void addItemToRecentSearch(String searchedText)
        {
            SearchedTextModel itemFound = null;
            foreach (SearchedTextModel item in Constants.recentSearchedItems)
            {
                if (item.text == searchedText)
                {
                    itemFound = item;
                    break;
                }
            }
            if (itemFound != null)
            {
                Constants.recentSearchedItems.Remove(itemFound);
            }
            // Keeps the list at most three long by dropping the oldest entry at index 0.
            if (Constants.recentSearchedItems.Count == 3)
            {
                Constants.recentSearchedItems.RemoveAt(0);
            }
            // AutomationIndex is read before the add, so it equals the new entry's position: 0, 1
            // or 2.
            Constants.recentSearchedItems.Add(new SearchedTextModel()
            {
                text = searchedText.Trim(),
                AutomationIndex = Constants.recentSearchedItems.Count()
            });
            setSearchListViewheight();

        }

        /// <summary>
        /// The container height is the row height times the entry count, capped at three rows. For
        /// example, with RowHeight 40 and two entries it is 80; with any count above three it is
        /// 120.
        /// </summary>
        internal void setSearchListViewheight()
        {
            if (Constants.recentSearchedItems.Count > 3)
            {
                searchListParent.HeightRequest = recentSearchesListView.RowHeight * 3;

            }
            else
            {
                searchListParent.HeightRequest = recentSearchesListView.RowHeight * (Constants.recentSearchedItems.Count);
            }
        }

        void showRecentSearches()
        {
            // With no entries nothing changes, and the list stays hidden if it already was.
            if (Constants.recentSearchedItems.Count > 0)
            {
                // Enumerable.Reverse gives a newest-first sequence for display without reordering
                // the stored list.
                recentSearchesListView.ItemsSource = Constants.recentSearchedItems.Reverse();
                searchListParent.IsVisible = true;
                // The transparent layer is shown with the list, and hideRecentSearches hides them
                // both together.
                transparentLayer.IsVisible = true;
            }
        }

        void hideRecentSearches()
        {
            searchListParent.IsVisible = false;
            transparentLayer.IsVisible = false;
        }
    }
}
