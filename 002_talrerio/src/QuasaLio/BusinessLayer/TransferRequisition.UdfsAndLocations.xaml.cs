/*
 * Handles the transfer requisition page's location pickers, its batch item list, the user-defined
 * field (UDF) inputs it builds at run time, and data reused from a previously failed transaction
 * post. Batch lines live in three places at once: _batchItemList, _configuration.BatchItems and
 * the children of stackItemListContainer, so each clearing path empties all three.
 * GetTransferRecieveUDfs builds one labelled view per UDF and records it in _udfViewList, which
 * OnUDFScanFinished later walks to put a scanned value into the matching input. Failed requests
 * (_postTransReq or _postRestockReq) supply prefilled UDF values, quantities and notes, and
 * DeleteFailedTransaction removes the stored failure record. Several tap and focus handlers only
 * close the source location tooltip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using QuasaLio.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;

namespace QuasaLio.BusinessLayer
{
    public partial class TransferRequisition : BasePage
    {
        /// <summary>
        /// Asks for confirmation before changing the source location while batch lines exist;
        /// sourcePreviousLocation holds the last accepted choice, so a refusal can put it back.
        /// </summary>
        private async void SourceLocationPickerSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            var TempSourceLocation = (Loc)e.SelectedItem;

            // A null selection leaves TempLocation at its last value.
            if (TempSourceLocation != null)
                TempLocation = TempSourceLocation;

            // The comparison is by reference, so only picking a different Loc object counts as a
            // change; with an empty batch list the new choice is accepted without asking.
            if(_batchItemList.Count > 0 && TempSourceLocation != sourcePreviousLocation)
            {
                var isAccepted = await CustomAlertManager.Instance.DisplayAlert(
                     AppResources.WarningProceedOperation,
                     AppResources.ChangeLocationWarningMsg,
                     AppResources.Yes, AppResources.No);

                if (isAccepted)
                {
                    // Accepting drops every batch line from the list, the configuration and the
                    // visual stack, then hides the container: BatchItems now has no items or is
                    // null, and either way the comparison below yields false.
                    _batchItemList.Clear();
                    _configuration.BatchItems?.Clear();
                    stackItemListContainer.Children.Clear();
                    stackItemsContainer.IsVisible = _configuration.BatchItems?.Count > 0;
                    sourcePreviousLocation = (Loc)sourceLocPicker.SelectedItem;
                }
                else
                {
                    // Declining restores the earlier selection and keeps the batch lines.
                    sourceLocPicker.SelectedItem = sourcePreviousLocation;
                }
            }
            else
                sourcePreviousLocation = (Loc)sourceLocPicker.SelectedItem;

            // The ID query is deferred and only runs when FirstOrDefault is evaluated below.
            var syncLocIds = _configuration.SyncedLocationList?.Select(x => x.ID);
            // The Where predicate never looks at each picker item, so it passes every item or
            // none: every item when the accepted location's ID is in the synced list, none when it
            // is not, when no location is accepted or when there is no synced list. The tooltip
            // icon therefore shows for an unsynced or missing source location, and also when the
            // picker list is empty or absent.
            var syncCustPicker = (sourceLocPicker.ItemsSource as List<Loc>)?.Where(x => syncLocIds != null && sourcePreviousLocation != null && syncLocIds.Contains(sourcePreviousLocation.ID));
            SourceLocationToolTipIcon.IsVisible = syncCustPicker?.FirstOrDefault() == null;
        }

        private void HeaderLocationPickerTappedEvent(object sender, EventArgs e)
        {
            DismissToolTip();
        }

        /// <summary>
        /// Any header location change discards all batch lines before the destination is pointed
        /// back at the configured default location.
        /// </summary>
        private void HeaderLocationPickerSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            _batchItemList.Clear();
            _configuration.BatchItems?.Clear();
            stackItemListContainer.Children.Clear();
            stackItemsContainer.IsVisible = _configuration.BatchItems?.Count > 0;

            if ((destinationLocPicker.ItemsSource as List<Loc>)?.Count() > 0)
            {
                var locations = (destinationLocPicker.ItemsSource as List<Loc>);
                // Matching is by mnemonic against _configuration.DefaultLocation; a -1 result
                // leaves the destination picker untouched.
                var selectedItemIndex = locations.FindIndex(x => x._Mnemonic == _configuration.DefaultLocation);

                if (selectedItemIndex >= 0)
                {
                    TempLocation = locations[selectedItemIndex];
                    destinationLocPicker.SelectedIndex = selectedItemIndex;
                    // BindLocationDetails is async void and is not awaited, so the pickers are
                    // rebuilt after this handler returns.
                    BindLocationDetails();
                }
            }
        }

        /// <summary>
        /// The sender is the BatchListItem row that raised the event, and that same object is used
        /// to remove the row from the view, the configuration (by item ID) and _batchItemList.
        /// </summary>
        private async void OnRemoveButtonClicked(object sender, EventArgs e)
        {
            DismissToolTip();
            var tmpBatchItem = (BatchListItem)sender;
            // The dialog body is the item ID followed by a question mark, for example "ABC123?".
            var message = new StringBuilder($"{tmpBatchItem.batchItem.Item._Id}?\n");
            var isAccepted = await CustomAlertManager.Instance.DisplayAlert(
                            AppResources.RemoveItemDialogMsg,
                            message.ToString(),
                            AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText);

            if (isAccepted)
            {
                stackItemListContainer.Children.Remove(tmpBatchItem);
                _configuration.BatchItems.RemoveBatchItem(tmpBatchItem.batchItem.Item._Id);

                _batchItemList.Remove(tmpBatchItem);

                // Reset Row Background Color
                for (var i = 0; i < _batchItemList.Count; i++)
                {
                    // Rows are re-striped from the top because removal shifts later rows up: after
                    // the second of three rows is removed, the old third row moves to index 1 and
                    // gets the odd-row (false) colour.
                    var index = _batchItemList[i];
                    if (i % 2 == 0)
                        index.updateBackgroundColorOfItem(true);
                    else
                        index.updateBackgroundColorOfItem(false);
                }

                // Once the last row is gone, the configuration's batch items are cleared as a
                // whole and the item container is hidden.
                if (_batchItemList.Count() == 0 && _configuration.BatchItems != null)
                {
                    _configuration.BatchItems.Clear();
                    stackItemListContainer.Children.Clear();
                    stackItemsContainer.IsVisible = _configuration.BatchItems?.Count > 0;
                }
            }
        }

        /// <summary>
        /// Get the transfer receieve UDFs from configuration
        /// </summary>
        public void GetTransferRecieveUDfs()
        {
            // The udfs field ends up holding the configuration's transfer receive UDF set, which
            // OnUDFScanFinished reads later.
            udfs = new UDFs();
            udfs = _configuration.TransferRecieveUdfDetails;
            if (udfs != null && udfs.UDF.Count() > 0)
            {
                udfLbl.IsVisible = true;
                // _udfViewList is replaced on each call, while the built layouts are appended to
                // stackTopContainer.
                _udfViewList = new List<StackLayout>();
                for (int i = 0; i < udfs.UDF.Count(); i++)
                {
                    UDF firstudf = udfs.UDF.ElementAt(i);
                    List<UDF> tmpUdf_List = new List<UDF>();
                    tmpUdf_List.Add(firstudf);
                    string selectOptionStr = !string.IsNullOrWhiteSpace(firstudf._Name) ? firstudf._Name : string.Empty;
                    var _lblUdfVal = !string.IsNullOrWhiteSpace(firstudf._Desc) ? firstudf._Desc : firstudf._Name;
                    // A value for the same UDF name in the failed transfer request takes priority
                    // over the configured value for text entries.
                    var failedTransDetail = GetFailedTransactionDetailsForUDF(firstudf._Name);

                    // bool.TryParse ignores case, so "True" and "true" both mark the field
                    // required and prefix its label with "* "; any other value, including
                    // unparseable text, leaves it optional.
                    if (bool.TryParse(firstudf._IsReq, out var IsReqVal) && IsReqVal)
                        selectOptionStr = "* " + selectOptionStr;

                    StackLayout tempStackLayout = null;

                    // The type name is compared in lower case; any type other than these four
                    // leaves tempStackLayout null, and that UDF gets no view.
                    switch (firstudf._DataType.ToLower())
                    {
                        case "string":
                        case "number":
                        case "integer":
                            var enText = firstudf._DataType.ToLower();
                            // ClassId carries the label text, including any "* " prefix, and
                            // OnUDFScanFinished compares that value against mUDFNameScan to find
                            // the entry to fill.
                            var enEntry = new CustomEntry
                            {
                                Style = (Style)Resources["Entry"],
                                ClassId = selectOptionStr,
                                HeightRequest = 50,
                                BarcodeOutSideActive = true,
                                BarCodeUDFType = enText,
                                BarCodeTag = selectOptionStr,
                                BackgroundColor = Color.Transparent,
                                Keyboard = (enText == "number" || enText == "integer") ? Keyboard.Numeric : Keyboard.Text,
                                Text = failedTransDetail != null ? failedTransDetail._Value : firstudf._DataValues,
                                AutomationId = string.Format("UDFEntry_StringNumberInteger_{0}", i)
                            };

                            // Removing the handler before adding it keeps the scanner event
                            // subscribed only once.
                            enEntry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                            enEntry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                            tempStackLayout = new StackLayout
                            {
                                Children =
                                    {
                                        new Label
                                        {
                                            AutomationId = string.Format("UDFName_{0}", i),
                                            Text = string.Format("{0}:", selectOptionStr),
                                            Margin = new Thickness(10, 0, 0, 0),
                                            FontSize = 15,
                                            Style = (Style)Resources["labelForUDF"]
                                        },
                                        enEntry,
                                        new BoxView
                                        {
                                            HeightRequest = 1,
                                            BackgroundColor = Color.FromHex("#CDCDCD"),
                                            Margin=5
                                        }
                                    }
                            };

                            break;
                        case "multiselect":
                            var cbo_customerPickerItemsdata = new List<PopUpContentModel>();
                            // Choice values are pipe-separated and empty segments are skipped, so
                            // "Red||Blue|" yields the two options Red and Blue.
                            var cbo_customerPickerItems = firstudf._DataValues.Split('|');
                            foreach (var item in cbo_customerPickerItems)
                            {
                                if (item != "")
                                {
                                    cbo_customerPickerItemsdata.Add(new PopUpContentModel { DisplayVal = item });
                                }
                            }

                            var _UDFEntry_multiselect = new UDFEntry(cbo_customerPickerItemsdata, PopupListContentView, false,
                                selectOptionStr, firstudf._DataType.ToLower(), true)
                            {
                                AutomationId = string.Format("UDFEntry_Multiselect_{0}", i)
                            };

                            _UDFEntry_multiselect.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                            _UDFEntry_multiselect.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                            tempStackLayout = new StackLayout
                            {
                                Children =
                                    {
                                        new Label
                                        {
                                            AutomationId = string.Format("UDFName_{0}", i),
                                            Text = string.Format("{0}:", selectOptionStr),
                                            Margin = new Thickness(10, 0, 0, 0),
                                            FontSize = 15,
                                            Style = (Style)Resources["labelForUDF"]
                                        },
                                        _UDFEntry_multiselect,
                                        new BoxView
                                        {
                                            HeightRequest = 1,
                                            BackgroundColor = Color.FromHex("#CDCDCD"),
                                            Margin=5
                                        }
                                    }
                            };
                            break;
                    }

                    // Unsupported types are neither tracked in _udfViewList nor shown.
                    if (tempStackLayout == null)
                        continue;

                    _udfViewList.Add(tempStackLayout);
                    stackTopContainer.Children.Add(tempStackLayout);
                }
            }

            else
                udfLbl.IsVisible = false;
        }

        /// <summary>
        /// Opens the device scanner only after DataManager's permission check succeeds, passing
        /// OnUDFScanFinished as the callback.
        /// </summary>
        private async void ShowQuickScan()
        {
            if (await DataManager.Instance.checkPermissions(Navigation))
                DependencyService.Get<IBarcodeScanner>().openNativeScanner(OnUDFScanFinished, null);
        }

        /// <Summary>
        /// handler that is triggered one the scan is complete (scan for UDF)
        /// </Summary>
        public void OnUDFScanFinished(object sender, string itemId)
        {
            // The notification plays before any matching, so a completed scan is signalled even
            // when no field takes the value.
            AudioManager.Instance.Notify();

            // This path reads the UDFs that the views were built from; if there are none, the scan
            // is ignored.
            var udfs = new UDFs();
            udfs = this.udfs;

            // Views must also have been built; a scan that arrives before GetTransferRecieveUDfs
            // produced any layout is dropped.
            if (udfs != null && udfs.UDF.Count() > 0 && _udfViewList.Any())
            {
                for (int i = 0; i < _udfViewList.Count(); i++)
                {
                    var udfStackLayout = _udfViewList[i];

                    if (udfStackLayout.Children.Any())
                    {
                        foreach (View child in udfStackLayout.Children)
                        {
                            // The target comes from mUDFDataType and mUDFNameScan, which this
                            // method reads but does not set; only the "string", "number" and
                            // "multiselect" types are matched here, and every view whose name
                            // matches receives the value.
                            if (mUDFDataType == "string" || mUDFDataType == "number")
                            {
                                if (child.GetType() == typeof(CustomEntry))
                                {
                                    var entry = (CustomEntry)child;

                                    // Text entries are matched by ClassId, multiselect entries by
                                    // UDFName.
                                    if (mUDFNameScan == entry.ClassId)
                                        entry.Text = itemId;
                                }
                            }
                            else if (mUDFDataType == "multiselect")
                            {
                                if (child.GetType() == typeof(UDFEntry))
                                {
                                    var udfEntry = ((UDFEntry)child);

                                    if (mUDFNameScan == udfEntry.UDFName)
                                        udfEntry.AfterQRCodeScan(itemId);
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Looks up the named UDF in the failed restock request; the result is null when there is
        /// no request, no UDF list or no name match, and the match is case-sensitive.
        /// </summary>
        private TransferUDF GetFailedRestockTransactionDetailsForUDF(string udfName)
        {
            return _postRestockReq?.Udfs?.Udf.Find(x => x._Name.Equals(udfName));
        }

        /// <summary>
        /// Same lookup against the failed transfer request; GetTransferRecieveUDfs uses it to
        /// prefill entries.
        /// </summary>
        private TransferUDF GetFailedTransactionDetailsForUDF(string udfName)
        {
            return _postTransReq?.Udfs?.Udf.Find(x => x._Name.Equals(udfName));
        }

        private void TapGesture_Tapped(object sender, EventArgs e)
        {
            DismissToolTip();
        }

        /// <summary>
        /// Reloads the company's locations, locks the destination to the configured default
        /// location, and offers every other location as a source.
        /// </summary>
        private async void BindLocationDetails()
        {
            var lstLocations = await DataManager.Instance.GetLocations(_configuration.CurrentCompany);

            if(lstLocations != null && lstLocations.Count() > 0)
            {
                var selectedItemIndex = lstLocations.FindIndex(x => x._Mnemonic == _configuration.DefaultLocation);

                if (selectedItemIndex >= 0)
                {
                    // The source list leaves out the default location, so its indices do not line
                    // up with the full list used by the destination and header pickers.
                    var locations = lstLocations.Where(x => x._Mnemonic != _configuration.DefaultLocation).ToList();

                    TempLocation = lstLocations[selectedItemIndex];
                    destinationLocPicker.ItemsSource = lstLocations;
                    destinationLocPicker.SelectedIndex = selectedItemIndex;
                    destinationLocPicker.IsEnabled = false;
                    destinationLocPicker.Opacity = 0.5;

                    sourceLocPicker.ItemsSource = locations;
                    // The source selection is cleared, so no source is chosen after the list
                    // changes.
                    sourceLocPicker.SelectedItem = null;

                    // The header picker takes its index from the full location list, the same
                    // index as the destination picker.
                    pageHeader.GetLocationPicker().setSelectedIndex(selectedItemIndex);
                    SourceLocationToolTipIcon.IsVisible = false;
                    DismissToolTip();
                }
                else
                {
                    //Display Error when default location in config is not found in location list
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.MPDeviceLocationOnly, AppResources.OkButtonTitle);
                }

            }
        }

        /// <summary>
        /// Returns the quantity of the first posted line whose line number equals line_num,
        /// searching the failed restock request when req_type is the restock constant and the
        /// failed transfer request otherwise; an empty string means no request, no lines or no
        /// match.
        /// </summary>
        private string GetQtyForLineNum(string line_num, string req_type)
        {
            if (req_type.Equals(Constants.RESTOCK_REQ))
            {
                if (_postRestockReq?.Lines?.Line != null)
                {
                    foreach (PostLine line in _postRestockReq.Lines.Line)
                    {
                        if (line._LineNum.Equals(line_num))
                            return line._Qty;
                    }
                }
            }
            else
            {
                if (_postTransReq?.Lines?.Line != null)
                {
                    foreach (PostLine line in _postTransReq.Lines.Line)
                    {
                        if (line._LineNum.Equals(line_num))
                            return line._Qty;
                    }
                }
            }
            return String.Empty;

        }

        /// <summary>
        /// Copies the failed request's note into the notes field, trimmed. The restock request is
        /// used only when the item details say restock; otherwise, including when _itemDetails is
        /// null, the transfer request is used. An empty note leaves the field unchanged.
        /// </summary>
        private void BindGlobaLFailedTransactionDetails()
        {
            if (_itemDetails != null && _itemDetails._RequisitionType?.Equals(Constants.RESTOCK_REQ) == true)
            {
                if (_postRestockReq != null)
                {
                    if (!string.IsNullOrEmpty(_postRestockReq._Note) && _notes != null)
                    {
                        _notes.Text = _postRestockReq._Note.Trim();
                    }
                }
            }
            else
            {
                if (_postTransReq != null)
                {
                    if (!string.IsNullOrEmpty(_postTransReq._Note) && _notes != null)
                    {
                        _notes.Text = _postTransReq._Note.Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the stored failure record only when one is current and a failed request was
        /// loaded, then clears the reference so a later call does nothing.
        /// </summary>
        private async Task DeleteFailedTransaction()
        {
            if (_configuration.currentFailedTransactionWithDetail != null)
            {
                if (_postTransReq != null || _postRestockReq != null)
                {
                    var failedInfo = _configuration.currentFailedTransactionWithDetail;
                    await DataManager.Instance.RemoveFailedTransactionWithDetails(failedInfo);
                    _configuration.currentFailedTransactionWithDetail = null;
                }
            }
        }

        /// <summary>
        /// Joins the error detail messages with newlines; a null message becomes an empty entry, so
        /// messages "A", null, "B" give "A\n\nB".
        /// </summary>
        private static string GetAllErrors(ResponseDetails responseDetails)
        {
            const string delimeter = "\n";
            return string.Join(delimeter,
                responseDetails?.ResponseMessage
                ?.Error?.ErrorDetails?.ErrorDetail
                ?.Select(e => e?._ErrorMsg));
        }

        /// <summary>
        /// Shows the tooltip panel; the other tap and focus handlers close it through
        /// DismissToolTip.
        /// </summary>
        private void SourceLocationToolTipIcon_Clicked(object sender, EventArgs e)
        {
            ToolTipParent.IsVisible = true;
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            DismissToolTip();
        }

        private void datePicker_Focused(object sender, FocusEventArgs e)
        {
            DismissToolTip();
        }
    }
}
