/*
 * Builds the user-defined field (UDF) inputs for the receive and transfer page, routes barcode
 * scans into those inputs or into the search bar, lists the requisition's lines as rows, and
 * handles page lifecycle, back and home navigation and the receive action. GetTransferUDfs builds
 * one StackLayout per configured field and records it in _udfViewList. A field's scan button
 * stores that field's tag and data type in mUDFNameScan and mUDFDataType, and OnUDFScanFinished
 * later uses those two fields to find the input in _udfViewList. BindRequisitionDetails fills
 * _receiveItemList and adds the notes editor, and other handlers then walk those rows. A failed
 * earlier post held in _postTransReq or _postRestockReq prefills field values and changes where
 * back navigation returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using QuasaLio;
using QuasaLio.Helpers;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im {
    public partial class ReceivePage : BasePage {
        #region UDF 
        /// <summary>
        /// Reads the transfer UDF set from configuration and hides the UDF heading when it is null
        /// or empty. For each field it builds a label, an input and a divider, then adds that
        /// layout both to _udfViewList, so scans can find it, and to stackTopContainer, so it is
        /// shown. A data type other than string, number, integer or multiselect matches no case, so
        /// layoutObject stays null and the field gets no layout.
        /// </summary>
        public void GetTransferUDfs() {
            udfs = new UDFs();
            udfs = _configuration.TransferUdfDetails;
            if (udfs != null && udfs.UDF.Count() > 0) {
                udfLbl.IsVisible = true;
                _udfViewList = new List<StackLayout>();
                for (int i = 0; i < udfs.UDF.Count(); i++) {
                    var udefDetails = udfs.UDF.ElementAt(i);
                    List<UDF> mUDf = new List<UDF>();
                    mUDf.Add(udefDetails);

                    // The label falls back to an empty string when the field has no name.
                    string udfLable = string.IsNullOrWhiteSpace(udefDetails._Name) ? string.Empty : udefDetails._Name;
                    if (!string.IsNullOrWhiteSpace(udefDetails._Desc)) {
                        var udfPlaceHolder = udefDetails._Desc;
                    } else {
                        var udfPlaceHolder = udefDetails._Name;
                    }

                    // If a failed transfer request holds a value under this exact field name, that
                    // value is later used instead of the configured default.
                    var failedUDFDetails = GetFailedTransactionDetailsForUDF(udefDetails._Name);
                    bool isRequired;
                    // bool.TryParse accepts only "true" or "false" in any letter case, so only a
                    // true value marks the field as required. Example: name "Lot" with _IsReq
                    // "True" gives "* Lot". This prefixed text also becomes ClassId and
                    // BarCodeTag, so scan matching compares against "* Lot".
                    if (bool.TryParse(udefDetails._IsReq, out isRequired) && isRequired) {
                        udfLable = "* " + udfLable;
                    }

                    StackLayout layoutObject = null;

                    // The data type is lower-cased, so "String" and "STRING" both reach the first
                    // case.
                    switch (udefDetails._DataType.ToLower()) {
                        case "string":
                        case "number":
                        case "integer": {
                                var type = udefDetails._DataType.ToLower();
                                // ClassId and BarCodeTag both carry the label so a scan can find
                                // its way back. UDFScannerClickedEvent reads BarCodeTag, and
                                // OnUDFScanFinished compares ClassId. Number and integer fields
                                // get the numeric keyboard. All other types here get the text
                                // keyboard.
                                var customEntry = new CustomEntry() {
                                    Style = (Style)Resources["Entry"],
                                    ClassId = udfLable,
                                    HeightRequest = 50,
                                    Keyboard = type == "number" || type == "integer" ? Keyboard.Numeric : Keyboard.Text,
                                    Text = failedUDFDetails != null ? failedUDFDetails._Value : udefDetails._DataValues,
                                    BarCodeUDFType = type,
                                    BarCodeTag = udfLable,
                                    BackgroundColor = Color.Transparent,
                                    AutomationId = $"UDFEntry_StringNumberInteger__{i}",
                                    BarcodeOutSideActive = true,
                                };
                                layoutObject = new StackLayout {
                                    Children = {
                                        new Label {
                                        AutomationId=$"UDFName_{i}",
                                        Text = $"{udfLable}:",
                                        Margin = new Thickness(10,0,0,0),
                                        FontSize = 15,
                                       Style = (Style)Resources["labelForUDF"],
                                        },
                                            { customEntry },
                                            new BoxView {
                                                HeightRequest =1,
                                                BackgroundColor = Color.FromHex("#CDCDCD"),
                                                Margin = 5,
                                            },
                                       }
                                };
                                // Removing the handler before adding it keeps it attached at most
                                // once.
                                customEntry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                                customEntry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                            }
                            break;
                        case "multiselect": {
                                List<PopUpContentModel> _popUpContent = new List<PopUpContentModel>();
                                // Values are pipe-delimited, and empty pieces are skipped.
                                // Example: "A||B|" yields the two options A and B.
                                string[] values = udefDetails._DataValues.Split('|');
                                for (int j = 0; j < values.Length; j++) {
                                    string popItem = values[j];
                                    if (popItem != "") {
                                        _popUpContent.Add(new PopUpContentModel() { DisplayVal = popItem });
                                    }
                                }
                                // The entry gets the label and the lower-cased type.
                                // OnUDFScanFinished matches it through UDFName, which is compared
                                // with the stored scan tag.
                                UDFEntry udfEntry = new UDFEntry(_popUpContent, PopupListContentView, false, udfLable, udefDetails._DataType.ToLower(), true) {
                                };
                                udfEntry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                                udfEntry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                                layoutObject = new StackLayout {
                                    Children = {
                                        new Label {
                                        Text = $"{udfLable}:",
                                        Margin = new Thickness(10,0,0,0),
                                        FontSize = 15,
                                       Style = (Style)Resources["labelForUDF"],
                                        },
                                        { udfEntry },
                                            new BoxView {
                                                HeightRequest =1,
                                                BackgroundColor = Color.FromHex("#CDCDCD"),
                                                Margin = 5,
                                            },
                                       }
                                };
                            }
                            break;
                    }

                    // Unhandled data types leave layoutObject null, so they are neither tracked
                    // nor displayed.
                    if (layoutObject != null) {
                        _udfViewList.Add(layoutObject);
                        stackTopContainer.Children.Add(layoutObject);
                    }
                }
            } else {
                udfLbl.IsVisible = false;
            }
        }

        /// <summary>
        /// Runs on every size change, including rotation, and asks each listed row to re-check its
        /// layout for the new orientation.
        /// </summary>
        protected override void OnSizeAllocated(double width,
                                                 double height) {
            base.OnSizeAllocated(width, height);
            foreach (ReceiveListItem _rlvItem in _receiveItemList) {
                _rlvItem.GetOrientationChanged();
            }
        }
        /// <summary>
        /// Returns the first UDF in the failed restock request whose name equals udfName exactly,
        /// using a case-sensitive comparison. Returns null when there is no failed request or it
        /// has no UDFs.
        /// </summary>
        TransferUDF GetFailedRestockTransactionDetailsForUDF(string udfName) {
            if (_postRestockReq != null && _postRestockReq.Udfs != null) {
                return _postRestockReq.Udfs.Udf.Find(x => x._Name.Equals(udfName));
            }
            return null;
        }
        /// <summary>
        /// Same lookup as above, against the failed transfer request. GetTransferUDfs uses it to
        /// prefill text fields.
        /// </summary>
        TransferUDF GetFailedTransactionDetailsForUDF(string udfName) {
            if (_postTransReq != null && _postTransReq.Udfs != null) {
                return _postTransReq.Udfs.Udf.Find(x => x._Name.Equals(udfName));
            }
            return null;
        }
        /// <summary>
        /// The scanner callback receives only the scanned text, so the tapped button's tag and UDF
        /// type are stored first to tell OnUDFScanFinished which input to fill. Camera permission
        /// is checked, then requested if needed. If it is still refused, the app's settings are
        /// opened instead of the scanner.
        /// </summary>
        async void UDFScannerClickedEvent(object sender, EventArgs e) {
            BarCodeCustomButton barcodeButton = (BarCodeCustomButton)sender;
            mUDFNameScan = barcodeButton.BarCodeTag;
            mUDFDataType = barcodeButton.BarCodeUDFType;

            if (await CrossPermissions.Current.
                        CheckPermissionStatusAsync(Permission.Camera) == PermissionStatus.Granted) {
                ShowQuickScan();
            } else {
                if ((await CrossPermissions.Current.
                            RequestPermissionsAsync(Permission.Camera))[Permission.Camera] == PermissionStatus.Granted) {
                    ShowQuickScan();
                } else {
                    DataManager.Instance.OpenSettings(Navigation);
                }
            }
        }

        /// <summary>
        /// Runs DataManager's own permission check before opening the native scanner, with
        /// OnUDFScanFinished as the result callback.
        /// </summary>
        private async void ShowQuickScan() {
            if (await DataManager.Instance.checkPermissions(Navigation)) {

                var _barcodeScanner = DependencyService.Get<IBarcodeScanner>();

                _barcodeScanner.openNativeScanner(OnUDFScanFinished);
            }
        }
        /// <summary>
        /// Same flow as ShowQuickScan, but the scanned text goes to SearchItemScanFinished instead
        /// of a UDF input.
        /// </summary>
        private async void ShowQuickScanForSearchItems() {
            if (await DataManager.Instance.checkPermissions(Navigation)) {

                var _barcodeScanner = DependencyService.Get<IBarcodeScanner>();

                _barcodeScanner.openNativeScanner(SearchItemScanFinished);
            }
        }

        /// <summary>
        /// Chooses the UDF set that fits the transaction type, and for receives the requisition
        /// kind, only to confirm that fields exist. It then walks every child of every tracked
        /// layout. Example: after the "* Lot" button is tapped and "12345" is scanned, the
        /// CustomEntry whose ClassId is "* Lot" gets Text "12345".
        /// </summary>
        public void OnUDFScanFinished(object sender, string itemId) {
            AudioManager.Instance.Notify();
            UDFs _udfDetails = new UDFs();
            if (_configuration.TransactionType == TransactionType.Receive) {
                if (_itemDetails._RequisitionType == Constants.TRANSFER_REQ) {
                    _udfDetails = _configuration.TransferRecieveUdfDetails;
                } else {
                    _udfDetails = _configuration.RestockRecieveUdfDetails;
                }
            } else if (_configuration.TransactionType == TransactionType.OutboundTransfer) {
                _udfDetails = _configuration.TransferUdfDetails;
            }

            // Nothing happens when the selected set is null or empty or when no UDF layouts were
            // built.
            if (_udfDetails != null && _udfDetails.UDF.Count() > 0 && _udfViewList.Any()) {
                for (int i = 0; i < _udfViewList.Count(); i++) {
                    var view = _udfViewList[i];
                    if (view.Children.Any()) {
                        foreach (View item in view.Children) {
                            if (mUDFDataType == "string" || mUDFDataType == "number" || mUDFDataType == "integer") {
                                // An exact type comparison is used, so only views whose runtime
                                // type is exactly CustomEntry or UDFEntry are considered.
                                if (item.GetType() == typeof(CustomEntry)) {
                                    var entry = (CustomEntry)item;
                                    if (mUDFNameScan == entry.ClassId) {
                                        entry.Text = itemId;
                                    }
                                }
                            } else if (mUDFDataType == "multiselect") {
                                if (item.GetType() == typeof(UDFEntry)) {
                                    var entry = (UDFEntry)item;
                                    if (mUDFNameScan == entry.UDFName) {
                                        // Multiselect fields do not get their text set directly.
                                        // The scanned value is passed to the entry's own
                                        // AfterQRCodeScan.
                                        entry.AfterQRCodeScan(itemId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Puts the scanned value into the search bar and runs the search with it.
        /// </summary>
        public void SearchItemScanFinished(object sender, string itemId) {
            AudioManager.Instance.Notify();
            searchBar.Text = itemId;
            SearchItem(itemId);
        }
        #endregion

        /// <summary>
        /// Re-checks the line count of each row's short description. The user is then sent back to
        /// HomePage if the current transaction type is receive but receiving is no longer allowed,
        /// or it is outbound transfer but transferring is no longer allowed.
        /// </summary>
        protected override async void OnAppearing() {
            base.OnAppearing();
            if (_receiveItemList != null) {
                foreach (ReceiveListItem _rlvItem in _receiveItemList) {
                    _rlvItem.shortDesc.ShortDescLabel.checkLineCount();
                }
            }
            if (_configuration.TransactionType == TransactionType.Receive) {
                if (!_utility.CanReceive()) {
                    await _utility.PopToPage(Navigation, typeof(HomePage));
                }
            } else if (_configuration.TransactionType == TransactionType.OutboundTransfer) {
                if (!_utility.CanTransfer()) {
                    await _utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
        }
        protected override void OnDisappearing() {
            base.OnDisappearing();
        }
        /// <summary>
        /// Returning true consumes the hardware back press. If a search page exists and asks for a
        /// reload, it is reloaded and default back handling runs. Otherwise, if isAndroidBack is
        /// set, the flag is cleared and only the quick-scan view closes. In every other case,
        /// including no search page, the lose-edits prompt decides.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            if (receiveSearchPage != null) {
                if (receiveSearchPage.isBackReload) {
                    receiveSearchPage.reloadData();
                    quickScanView.IsVisible = false;
                    return base.OnBackButtonPressed();
                } else {
                    if (isAndroidBack) {
                        isAndroidBack = !isAndroidBack;
                        quickScanView.IsVisible = false;
                        return true;
                    }
                }
            }

            quickScanView.IsVisible = false;
            // This override must return synchronously, so the press is consumed at once and any
            // navigation happens later, once the user answers the prompt.
            HandleBackNavigation();
            return true;
        }

        async void OnBackButtonClicked(object sender, EventArgs args) {
            await HandleBackNavigation();
        }
        /// <summary>
        /// Asks whether to discard edits. When confirmed, a page opened for a failed transfer or
        /// restock post returns to FailedTransactionPage, and otherwise one page is popped.
        /// </summary>
        async Task HandleBackNavigation() {
            bool result = await CustomAlertManager.Instance.
                      DisplayAlert(AppResources.LoseEditsWarningTitle,
                                   AppResources.LoseEditsWarningMessage,
                                   AppResources.LoseEditsWarningAcceptText,
                                   AppResources.LoseEditsWarningCancelText);
            if (result) {
                if (_postRestockReq != null || _postTransReq != null) {
                    await _utility.PopToPage(this.Navigation, typeof(FailedTransactionPage));
                } else if (this.Navigation.NavigationStack.Count > 0) {
                    await this.Navigation.PopAsync();
                }
            }
        }
        /// <summary>
        /// After the lose-edits prompt, returns to HomePage only if the user accepts.
        /// </summary>
        async void OnHomeButtonClicked(object sender, EventArgs args) {
            bool result = await CustomAlertManager.Instance.
                      DisplayAlert(AppResources.LoseEditsWarningTitle,
                                   AppResources.LoseEditsHomeWarningMessage,
                                   AppResources.LoseEditsWarningAcceptText,
                                   AppResources.LoseEditsWarningCancelText);
            if (result) {
                await _utility.PopToPage(this.Navigation, typeof(HomePage));
            }
        }
        /// <summary>
        /// Selects the configured default location in the header picker by matching mnemonics. With
        /// no list or no match, the picker is left unchanged.
        /// </summary>
        void BindLocationDetails() {
            if (_configuration.LocationList != null) {
                int locIndex = _configuration.LocationList.FindIndex(x => x._Mnemonic == _configuration.DefaultLocation);
                if (locIndex >= 0) {
                    var selectedItem = _configuration.LocationList.ElementAt(locIndex);
                    pageHeader.GetLocationPicker().setSelectedIndex(locIndex);
                }
            }
        }
        void BindRequisitionDetails(Requisition restockReq) {
            // Only the literal "RestockReq" gets the restock label, and every other type is shown
            // as a transfer.
            Type = (restockReq._RequisitionType == "RestockReq") ? AppResources.RestockRequisitionLabel : AppResources.TransferRequisitionLabel;
            Requisition = restockReq._ReqNum;
            State = restockReq._CurrentState;
            DestinationLoc = restockReq._DestLocMnemonic;
            // A due date that parses under the invariant culture is shown as MM/dd/yyyy. Text that
            // cannot be parsed is shown unchanged.
            if (DateTime.TryParse(restockReq._DueDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dueDate)) {
                DueDate = dueDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            } else {
                DueDate = restockReq._DueDate;
            }
            if (restockReq.Lines.Line != null) {
                foreach (Entity.Line line in restockReq.Lines.Line) {
                    ReceiveListItem item;
                    if (_configuration.TransactionType == TransactionType.OutboundTransfer) {
                        // For outbound transfers, a line appears only when its open transfer
                        // quantity is present, not "0", and not starting with "0.00". So "0.00" is
                        // hidden, while "5" and "0.5" are shown.
                        if (line._OpenTransferQty != null && line._OpenTransferQty != "0" && !line._OpenTransferQty.StartsWith("0.00")) {
                            // Row shading alternates on the number of rows already added, not on
                            // the line index, so skipped lines do not break the pattern.
                            if (_receiveItemList.Count() % 2 == 0) {
                                item = new ReceiveListItem(line, true, restockReq._RequisitionType, restockReq._ReqNum, restockReq._ReqId);
                            } else {
                                item = new ReceiveListItem(line, false, restockReq._RequisitionType, restockReq._ReqNum, restockReq._ReqId);
                            }

                            // A quantity already recorded for this line number and requisition
                            // label is reapplied to the new row.
                            if (GetQtyForLineNum(line._LineNum, Type) != "") {
                                item.UpdateQty(GetQtyForLineNum(line._LineNum, Type));
                            }
                            _receiveItemList.Add(item);
                            stackListContainer.Children.Add(item);
                        }
                    } else {
                        if (restockReq._RequisitionType == Constants.RESTOCK_REQ) {
                            // Restock lines are kept unless the open quantity is null or exactly
                            // "0". A value such as "0.00" still produces a row.
                            if (line._OpenQty != null && line._OpenQty != "0") {
                                if (_receiveItemList.Count() % 2 == 0) {
                                    item = new ReceiveListItem(line, true, restockReq._RequisitionType, restockReq._ReqNum, restockReq._ReqId);
                                } else {
                                    item = new ReceiveListItem(line, false, restockReq._RequisitionType, restockReq._ReqNum, restockReq._ReqId);
                                }
                                if (GetQtyForLineNum(line._LineNum, Type) != "") {
                                    item.UpdateQty(GetQtyForLineNum(line._LineNum, Type));
                                }
                                _receiveItemList.Add(item);
                                stackListContainer.Children.Add(item);
                            }
                        } else {
                            // Transfer receipts parse both quantities as doubles and truncate them
                            // to int, with unparsable text counting as 0. The row appears when the
                            // difference is non-zero. Example: "5.0" minus "2" gives 3 and is
                            // shown, while "2.7" minus "2.2" gives 2 - 2 = 0 and is hidden.
                            var receiveQty = (Double.TryParse(line._OpenReceiveQty, out double d)) ? (int)d : 0;
                            var transferQty = (Double.TryParse(line._OpenTransferQty, out double tQty)) ? (int)tQty : 0;
                            if (receiveQty - transferQty != 0) {
                                if (_receiveItemList.Count() % 2 == 0) {
                                    item = new ReceiveListItem(line, true, restockReq._RequisitionType, restockReq._ReqNum, restockReq._ReqId);
                                }
                                else {
                                    item = new ReceiveListItem(line, false, restockReq._RequisitionType, restockReq._ReqNum, restockReq._ReqId);
                                }
                                if (GetQtyForLineNum(line._LineNum, Type) != "") {
                                    item.UpdateQty(GetQtyForLineNum(line._LineNum, Type));
                                }
                                _receiveItemList.Add(item);
                                stackListContainer.Children.Add(item);
                            }
                        }
                    }
                }
                // This assigns the same list object, not a copy, so the Open button acts on
                // exactly these rows.
                _receiveListForOpenQTy = _receiveItemList;
                int automationRowCount = 0;
                // Numbers the rows 0, 1, 2 and so on in list order for UI automation.
                _receiveItemList?.ForEach(item => { item._line.AutomationIndex = automationRowCount++; });

            } else {
                App.LoggingService.Debug("No Item to display");
            }

            // The notes editor is added only when at least one row is shown. With no rows, the
            // receive button is disabled.
            if (_receiveItemList.Count() > 0) {
                _notes = new CustomEditor {
                    Style = (Style)Resources["Editor"],
                    HeightRequest = 80,
                    isEdit = true,
                    AutomationId = "NotesEditor",
                    BackgroundColor = Color.White
                };

                stackContainer.Children.Add(new StackLayout {
                    Children = {
                                new Label {Text= AppResources.TransactionNote,
                                    Margin = new Thickness(10,10,0,-10),
                                    VerticalTextAlignment=TextAlignment.Center,
                                  Style = (Style)Resources["labelForUDF"],
                                },
                                _notes
                            }
                });
            } else {
                RecieveButton.IsEnabled = false;
            }
        }
        /// <summary>
        /// Focusing the transaction notes editor clears its isEdit flag.
        /// </summary>
        void _transactionNotes_OnFocused(object sender, EventArgs e) {
            transactionEditorNotes.isEdit = false;
        }
        /// <summary>
        /// Calls CopyItemQty on every row collected by BindRequisitionDetails.
        /// </summary>
        void OnOpenButtonClicked(object sender, EventArgs e) {
            foreach (ReceiveListItem _receiveItem in _receiveListForOpenQTy) {
                _receiveItem.CopyItemQty();
            }
        }

        /// <summary>
        /// Toggles isAndroidBack, the flag that the hardware back handler checks, and hides the
        /// quick-scan view. If the search page wants a reload, it is reloaded and this page is
        /// popped as well.
        /// </summary>
        async void OnBackButtonPressedQuickScanView(object sender, EventArgs args) {
            isAndroidBack = !isAndroidBack;
            if (receiveSearchPage != null && receiveSearchPage.isBackReload) {
                receiveSearchPage.reloadData();
                quickScanView.IsVisible = false;

                if (Navigation.NavigationStack.Any()) {
                    await Navigation.PopAsync();
                }
            } else {
                quickScanView.IsVisible = false;
            }

        }
        /// <summary>
        /// The quantity check runs only when there is no internet connection. The first row whose
        /// entered whole-number quantity exceeds its calculated open quantity shows an error, and
        /// nothing is processed. Example: open 4 with "6" entered stops here. A quantity that is
        /// not a whole number is not checked. After the check, processing is dispatched by
        /// requisition type.
        /// </summary>
        [SuppressMessage("Major Code Smell ", "S2583:Conditionally executed code should be reachable", Justification = "<Pending>")]
        async void OnReceiveButtonClicked(object sender, EventArgs args) {
            if (!_utility.IsConnectedToInternet()) {
                foreach (ReceiveListItem _rlv in _receiveItemList) {
                    var strCalOpenQty = _rlv.GetCalculatedOpenQty();
                    if (int.TryParse(_rlv.GetItemQty(), out int result) && (result > strCalOpenQty)) {
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.GreaterValueError, AppResources.OkButtonTitle);
                        return;
                    }
                }
            }

            // Only restock requisitions take the restock path, and every other type is processed
            // as a transfer.
            if (_itemDetails._RequisitionType == Constants.RESTOCK_REQ) {
                await ProcessReceiveForRestockRequisition();
            } else {
                await ProcessReceiveFoTransferRequisition();
            }
        }
    }
}
