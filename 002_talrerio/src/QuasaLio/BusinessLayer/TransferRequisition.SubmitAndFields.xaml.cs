/*
 * Sends a batch of transfer requests to the server, shows the outcome on quickScanView, builds
 * input rows for user-defined fields, and rebuilds the batch item list from
 * _configuration.BatchItems. The submit and list-binding methods share _configuration.BatchItems,
 * _batchItemList and stackItemListContainer. A successful submit clears all three, and
 * BindBatchItemList repopulates them. GetExtraFields awaits GetUdfDetails before it reads
 * _configuration.CreateTransferUdfDetails, so the rows are built only after that call has
 * finished.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.Helpers;
using talrerio.im;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QuasaLio.BusinessLayer
{
    public partial class TransferRequisition : BasePage
    {
        public async Task SubmitTransferRequest(List<CreateTransferReq> restockReqs)
        {
            quickScanView.IsVisible = true;
            // Shows the progress overlay with the number of requests; a null list passes a null
            // count string.
            quickScanView.ItemIssuing(string.Empty, restockReqs?.Count.ToString());

            var restockResponse =
            await DataManager.Instance.Transaction(TransactionType.CreateTransfer, _configuration.CurrentCompany, _configuration.Token,
                _configuration.AppEndPoint, restockReqs, false, false);

            if (restockResponse != null)
            {
                // Success requires the status text to equal "OK", which is the name of
                // HttpStatusCode.OK. Any other status text, even a 2xx code name, takes the error
                // branch.
                if (restockResponse.ResponseMessage.Status != null
                    && restockResponse.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
                {
                    quickScanView.ProcessTransactionResult(restockResponse.ResponseMessage.Status._AdditionalInfo, true, null, null, null, 0, _receiveItemList);

                    // Runs while the success result is still on screen, before the pause and the
                    // cleanup.
                    await DeleteFailedTransaction();

                    // The two-second pause keeps the success result visible before the overlay is
                    // hidden and the page is left.
                    await Task.Delay(2000);

                    quickScanView.IsVisible = false;
                    // Clears the batch state and restores the Transfer transaction type, so the
                    // next transfer starts from an empty list.
                    _configuration.BatchItems?.Clear();
                    _batchItemList?.Clear();
                    stackItemListContainer.Children?.Clear();
                    _configuration.TransactionType = TransactionType.Transfer;
                    await _utility.PopToPage(Navigation, typeof(OptionSearchPage));
                    // Inventory and bin data are refreshed only after navigation, so the user is
                    // not held on this page while they load.
                    await SyncService.Instance.GetInventory();
                    await SyncService.Instance.GetInventoryBin();
                }
                else if (restockResponse.ResponseMessage.Status != null
                    || restockResponse.ResponseMessage.Error?.ErrorDetails != null)
                {
                    isAndroidBack = true;
                    // All error text from the response is gathered into one message for the error
                    // view, which uses OnBackButtonPressedQuickScanView as its back action.
                    string AllErrors = GetAllErrors(restockResponse);
                    quickScanView.ProcessTransactionResult(string.Empty, false, AppResources.OperationErrorTitle, AllErrors, OnBackButtonPressedQuickScanView);
                }
                else
                {
                    // Without a status or error details there is nothing to show, so the overlay
                    // closes and navigation returns to TransferRequisition.
                    quickScanView.IsVisible = false;
                    await _utility.PopToPage(Navigation, typeof(TransferRequisition));
                }
            }
            else
            {
                isAndroidBack = true;
                // A null response shows the generic failure message, labelled with the current
                // request number when _itemDetails exists.
                quickScanView.ProcessTransactionResult(_itemDetails?._ReqNum, false, AppResources.OperationErrorTitle, AppResources.TransactionFailed, OnBackButtonPressedQuickScanView);
            }
        }

        private async Task GetExtraFields()
        {
            // The loader covers only the fetch; rows are built after it is hidden.
            MPLoader.ShowLoader(AppResources.GettingUDFSText);
            await DataManager.Instance.GetUdfDetails(_configuration.CurrentCompany, _configuration.Token,
    _configuration.AppEndPoint, Constants.ALL_UDF_TYPES);
            MPLoader.HideLoader();
            udfs = new UDFs();
            udfs = _configuration.CreateTransferUdfDetails;
            if (udfs != null && udfs.UDF?.Count() > 0)
            {
                udfLbl.IsVisible = true;
                _udfViewList = new List<StackLayout>();
                for (int i = 0; i < udfs.UDF.Count(); i++)
                {
                    var itemudf = udfs.UDF.ElementAt(i);
                    // A null or blank name becomes an empty header rather than null.
                    string barcodeHeader = string.IsNullOrWhiteSpace(itemudf._Name) ? string.Empty : itemudf._Name;
                    // The lookup uses the bare name, before any required marker is added. A value
                    // saved from a failed transaction later replaces the default _DataValues in
                    // string and number entries.
                    var failedTransactionDetailsForUDF = GetFailedTransactionDetailsForUDF(itemudf._Name);
                    bool isMadantoryVal;
                    // Only a value that bool.TryParse reads as true, such as "true" or "True",
                    // marks the field required. For example, "Lot" becomes "* Lot", and the prefix
                    // then appears in the label, ClassId and BarCodeTag.
                    if (bool.TryParse(itemudf._IsReq, out isMadantoryVal) && isMadantoryVal)
                    {
                        barcodeHeader = "* " + barcodeHeader;
                    }
                    StackLayout stackLayout = null;
                    // The match is case-insensitive through ToLower. Only string, number and
                    // multiselect build a row; any other type leaves stackLayout null, and the
                    // field is skipped below.
                    switch (itemudf._DataType.ToLower())
                    {
                        case "string":
                        case "number":
                            var udfType = itemudf._DataType.ToLower();
                            var udfEntry = new CustomEntry
                            {
                                Keyboard = (udfType == "number") ? Keyboard.Numeric : Keyboard.Text,
                                Style = (Style)Resources["Entry"],
                                ClassId = barcodeHeader,
                                HeightRequest = 50,
                                BarcodeOutSideActive = true,
                                BarCodeUDFType = udfType,
                                BarCodeTag = barcodeHeader,
                                Text = failedTransactionDetailsForUDF != null ? failedTransactionDetailsForUDF._Value : itemudf._DataValues,
                                BackgroundColor = Color.Transparent,
                                AutomationId = string.Format("UDFEntry_StringNumber_{0}", i)
                            };
                            // Removing the handler before adding it keeps UDFScannerClickedEvent
                            // attached only once to this entry.
                            udfEntry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                            udfEntry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                            stackLayout = new StackLayout()
                            {
                                Children =
                                {
                           new Label()
                            {
                                AutomationId = string.Format("UDFName_{0}",i),
                                Text=$"{barcodeHeader}:",
                                Margin=new Thickness(10, 0, 0, 0),
                                FontSize=15,
                                Style = (Style)Resources["labelForUDF"]
                            },
                            udfEntry,
                           new BoxView
                           {
                                HeightRequest = 1,
                                BackgroundColor=Color.FromHex("#CDCDCD"),
                                Margin = 5
                           }
                               }
                            };
                            break;
                        case "multiselect":
                            var multiSelectPickerContent = new List<PopUpContentModel>();
                            // Options come from splitting on '|' and dropping empty pieces, so
                            // "A||B|" gives the two options A and B.
                            var contents = itemudf._DataValues.Split('|');
                            foreach (var multiSelectContent in contents)
                            {
                                if (multiSelectContent != "")
                                {
                                    multiSelectPickerContent.Add(new PopUpContentModel
                                    {
                                        DisplayVal = multiSelectContent
                                    });
                                }
                            }
                            // Unlike string and number entries, the multiselect entry is not
                            // prefilled from a failed transaction.
                            var udfMuliSelectEntry = new UDFEntry(multiSelectPickerContent, PopupListContentView, false, barcodeHeader, itemudf._DataType.ToLower(), true, true, null, false)
                            {
                                AutomationId = string.Format("UDFEntry_Multiselect_{0}", i)
                            };
                            udfMuliSelectEntry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                            udfMuliSelectEntry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                            stackLayout = new StackLayout()
                            {
                                Children =
                            {
                           new Label()
                            {
                                AutomationId=string.Format("UDFName_{0}",i),
                                Text=$"{barcodeHeader}:",
                                Margin=new Thickness(10, 0, 0, 0),
                                FontSize=15,
                                Style = (Style)Resources["labelForUDF"]
                            },
                           udfMuliSelectEntry,
                           new BoxView
                           {
                                HeightRequest = 1,
                                BackgroundColor=Color.FromHex("#CDCDCD"),
                                Margin = 5
                           }
                               }
                            };
                            break;
                    }
                    if (stackLayout != null)
                    {
                        // _udfViewList keeps the same order as the rows added to
                        // stackTopContainer.
                        _udfViewList.Add(stackLayout);
                        stackTopContainer.Children.Add(stackLayout);
                    }
                }
            }
            else
            {
                udfLbl.IsVisible = false;
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch: a header row, then one row per batch item, then the
        /// button and container states.
        /// </summary>
        private async void BindBatchItemList()
        {
            var testHeader = new BatchHeaderItem(_configuration.TransactionType)
            {
                HeightRequest = 35
            };
            _batchItemList?.Clear();
            stackItemListContainer.Children?.Clear();
            stackItemListContainer.Children.Add(testHeader);

            // GetBatchItems is called again on every pass. When BatchItems is null, the lifted
            // comparison is false and no rows are added.
            for (int i = 0; i < _configuration.BatchItems?.GetBatchItems().Count; i++)
            {
                var batchItem = _configuration.BatchItems?.GetBatchItems().ElementAt(i);
                if (batchItem == null)
                {
                    // A null item ends the method early, so the receive button and container
                    // visibility below are not updated.
                    return;
                }

                // Rows alternate on the count of rows already added: the first gets true, the
                // second false, and so on. If _batchItemList is null, the comparison is false for
                // every row.
                var item = _batchItemList?.Count() % 2 == 0 ?
                    new BatchListItem(batchItem, true, OnRemoveButtonClicked, this)
                    : new BatchListItem(batchItem, false, OnRemoveButtonClicked, this);

                var tapGestureRecognizer = new TapGestureRecognizer();
                // Every row gets its own tap recognizer, all wired to TapGesture_Tapped.
                tapGestureRecognizer.Tapped += TapGesture_Tapped;
                item.GestureRecognizers.Add(tapGestureRecognizer);
                _batchItemList?.Add(item);
                stackItemListContainer.Children.Add(item);
            }

            // The button is enabled only when at least one row was added; a null list leaves it
            // disabled.
            RecieveButton.IsEnabled = _batchItemList?.Count > 0;
            // Visibility follows the count of BatchItems, not the number of rows actually built.
            stackItemsContainer.IsVisible = _configuration.BatchItems?.Count > 0;

        }
    }
}
