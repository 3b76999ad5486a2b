/*
 * Builds and drives the editable parts of the batch review page: user-defined field (UDF) inputs,
 * per-user reference pickers, barcode filling of UDF inputs, item removal, choosing the issue-to
 * user and submitting the batch. ShowUDFs records each UDF layout in _udfViewList. A scan button
 * stores its field name and type in mUDFNameScan and mUDFDataTypeScan, and the scan callback later
 * uses them to find the matching entry in that list. Picking a user may clear the batch and
 * rebuilds the reference fields, which carry the ClassId "RefField" so the next rebuild can find
 * and remove them. Submission branches on the transaction type, and the free-issue replenishment
 * path builds, validates and posts its request here, reporting progress and results through
 * quickScanView.
 */
using QuasaLio;
using QuasaLio.Helpers;
using Plugin.RestClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Utility;
using talrerio.im.Helpers;


namespace talrerio.im
{
    public partial class ViewBatchPage : BasePage
    {
        /// <summary>
        /// Issue and RecentTransactions read IssueUdfDetails, and every other transaction type
        /// reads ReturnUdfDetails. Each definition whose data type is string, number, integer or
        /// multiselect (any letter case) becomes a label, an input and a divider. That layout is
        /// added both to stackContainer for display and to _udfViewList for scan lookups. Other
        /// data types produce no view.
        /// </summary>
        private void ShowUDFs()
        {
            // The fresh instance is overwritten in every branch below, so only the configuration
            // value counts, and that value may be null.
            UDFs _udfs = new UDFs();
            if (_configuration.TransactionType == TransactionType.Issue)
            {
                _udfs = _configuration.IssueUdfDetails;
            }
            else if (_configuration.TransactionType == TransactionType.RecentTransactions)
            {
                _udfs = _configuration.IssueUdfDetails;
            }
            else
            {
                _udfs = _configuration.ReturnUdfDetails;
            }
            if (_udfs != null)
            {
                // _udfViewList is replaced only when there is at least one definition. With none,
                // it keeps whatever it held before.
                if (_udfs.UDF.Count() > 0)
                {
                    _udfViewList = new List<StackLayout>();
                    for (int i = 0; i < _udfs.UDF.Count(); i++)
                    {
                        var _udf = _udfs.UDF.ElementAt(i);
                        List<talrerio.im.Entity.UDF> rawUdfItems = new List<talrerio.im.Entity.UDF>();
                        rawUdfItems.Add(_udf);
                        // name is the visible label and also the ClassId and BarCodeTag that scan
                        // results are matched against. The mandatory prefix added below therefore
                        // becomes part of that key: _Name "Dept" with _IsReq "true" gives "*
                        // Dept", shown as "* Dept:".
                        var name = string.IsNullOrWhiteSpace(_udf._Name) ? string.Empty : _udf._Name;
                        var title = string.IsNullOrWhiteSpace(_udf._Desc) ? _udf._Name : _udf._Desc;

                        bool isMandatory;
                        // A value saved in a failed issue or return inventory for this UDF name is
                        // preferred over the definition's default text. This lets a retried
                        // transaction show what was entered before.
                        IssueUDF transactionDetailsForUDF = GetFailedTransactionDetailsForUDF(_udf._Name);
                        // bool.TryParse accepts "true" in any letter case. Any unparsable _IsReq
                        // leaves the field optional and unprefixed.
                        if (bool.TryParse(_udf._IsReq, out isMandatory) && isMandatory)
                        {
                            name = "* " + name;
                        }

                        StackLayout udfStackLayout = null;
                        switch (_udf._DataType.ToLower())
                        {
                            case "string":
                            case "number":
                            case "integer":
                                {
                                    // The lower-cased type is handed to the entry so a scan can be
                                    // routed back by type. Number and integer fields get the
                                    // numeric keyboard, and strings get the text keyboard.
                                    var barCodeUDFType = _udf._DataType.ToLower();
                                    var entry = new CustomEntry
                                    {
                                        Style = (Style)Resources["Entry"],
                                        ClassId = name,
                                        BackgroundColor = Color.Transparent,
                                        BarcodeOutSideActive = true,
                                        BarCodeUDFType = barCodeUDFType,
                                        BarCodeTag = name,
                                        HeightRequest = 50,
                                        Keyboard = (barCodeUDFType == "number" || barCodeUDFType == "integer") ? Keyboard.Numeric : Keyboard.Text,
                                        Text = transactionDetailsForUDF != null ? transactionDetailsForUDF._Value : _udf._DataValues,
                                        AutomationId = string.Format("UDFEntry_StringNumberInteger_{0}", i)
                                    };
                                    var entry1 = entry;
                                    // Unsubscribing before subscribing keeps at most one copy of
                                    // the scan handler on the entry.
                                    entry1.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                                    entry1.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                                    udfStackLayout = new StackLayout
                                    {
                                        Children =
                                            {
                                                new Label
                                                {
                                                    // Text-like fields get a trailing colon on their
                                                    // label, while the multiselect label below shows the
                                                    // bare name.
                                                    Text = string.Format("{0}:", name),
                                                    Style = (Style) Resources["label"],
                                                    AutomationId = string.Format("UDFName_{0}", i)

                                                },
                                                entry,                                            
                                                                                              
                                                new BoxView
                                                {
                                                    HeightRequest = 1,
                                                    BackgroundColor = Color.FromHex("#CDCDCD"),
                                                    Margin = 5
                                                }
                                            }
                                    };
                                    break;
                                }
                            case "multiselect":
                                {
                                    var list = new List<PopUpContentModel>();
                                    // Options are separated by '|' and empty segments are dropped.
                                    // For example, "Red||Blue|" yields the two options Red and
                                    // Blue.
                                    var valList = _udf._DataValues.Split('|');
                                    for (var j = 0; j < valList.Length; j++)
                                    {
                                        var x = valList[j];
                                        if (x != "")
                                        {
                                            list.Add(new PopUpContentModel
                                            {
                                                DisplayVal = x
                                            });
                                        }
                                    }
                                    // The scan callback finds multiselect entries by UDFName, so
                                    // the name passed here, including any "* " prefix, is the
                                    // match key.
                                    var entry = new UDFEntry(list, PopupListContentView, false, name, _udf._DataType.ToLower(), true, true);

                                    entry.AutomationId = string.Format("UDFEntry_Multiselect_{0}", i);
                                    entry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                                    entry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                                    udfStackLayout = new StackLayout
                                    {
                                        Children =
                                            {
                                                new Label
                                                {
                                                    Text = name,
                                                    Style = (Style) Resources["label"],
                                                    AutomationId = string.Format("UDFName_{0}", i)
                                                },
                                                entry,
                                                
                                                new BoxView
                                                {
                                                    HeightRequest = 1,
                                                    BackgroundColor = Color.FromHex("#CDCDCD"),
                                                    Margin = 5
                                                }
                                            }
                                    };
                                    break;
                                }
                        }

                        // The layout stays null for unsupported data types, so those fields are
                        // neither shown nor tracked.
                        if (udfStackLayout != null)
                        {
                            _udfViewList.Add(udfStackLayout);
                            stackContainer.Children.Add(udfStackLayout);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Existing reference fields are removed first by walking the children backwards. Removing
        /// an item therefore never shifts an index that has not been visited yet. Then the user's
        /// references are loaded and one picker is built per _referenceDict entry.
        /// </summary>
        private async Task ShowReference(Guid UserID)
        {
            //Remove old control
            for (int i = stackContainer.Children.Count - 1; i >= 0; i--)
            {
                if (stackContainer.Children[i].ClassId == "RefField")
                {
                    stackContainer.Children.Remove(stackContainer.Children[i]);
                }
            }
            var references = new References();
            // When no references come back, the old fields are already gone, and _RefEntries and
            // _referenceDict keep their previous contents.
            var RefInfo = await DataManager.Instance.GetReferenceByUser(UserID);
            if (RefInfo != null)
            {
                references = RefInfo;
                _RefEntries = new List<ReferenceEntry>();
                _referenceDict = new Dictionary<string, List<Ref>>();
                if (references != null)
                {
                    if (references.Ref.Count() > 0)
                    {
                        for (var i = 0; i < references.Ref.Count(); i++)
                        {
                            var _ref = references.Ref.ElementAt(i);
                            var rawRefItems = new List<Ref>();
                            // Each top-level Ref goes to AddChildRefCodes with a fresh list, and
                            // that call fills _referenceDict, which the loop below turns into
                            // pickers.
                            AddChildRefCodes(_referenceDict, _ref, rawRefItems);
                        }
                        var refCount = 0;
                        foreach (var kv in _referenceDict)
                        {
                            var name = kv.Key;
                            // The label comes from the first Ref in each group, not from the
                            // dictionary key, because both branches below overwrite name. A null
                            // first element skips the group without advancing refCount, which
                            // keeps the AutomationIds consecutive.
                            var refVal = kv.Value[0];
                            if (refVal != null)
                            {
                                bool mendatory;
                                if (bool.TryParse(refVal._Mandatory, out mendatory) && mendatory)
                                {
                                    name = "* " + refVal._Name;
                                }
                                else
                                {
                                    name = refVal._Name;
                                }
                                var entry = new ReferenceEntry(kv.Value, PopupListContentView)
                                {
                                    AutomationId = string.Format("ReferenceEntry_{0}", refCount)
                                };
                                // _RefEntries keeps the pickers in display order, separate from
                                // the layouts that wrap them.
                                _RefEntries.Add(entry);
                                // The "RefField" ClassId is what the removal loop at the top of
                                // this method looks for on the next rebuild.
                                stackContainer.Children.Add(new StackLayout
                                {
                                    ClassId = "RefField",
                                    Children =
                                            {
                                               new Label
                                               {
                                                        AutomationId = string.Format("ReferenceEntry_RefName_{0}", refCount),
                                                        Text = string.Format("{0}:", name),
                                                        Style = (Style) Resources["label"]
                                                },
                                                entry,
                                                new BoxView
                                                {
                                                    HeightRequest = 1,
                                                    BackgroundColor = Color.FromHex("#CDCDCD"),
                                                    Margin = 5
                                                }
                                            }
                                });
                                refCount++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the base layout pass, every item view in the list that matches the current
        /// transaction type is told to adjust. Recent transactions use transactionItems, free-issue
        /// replenishment uses _replenishBatchItemList, and every other type uses _batchItemList.
        /// Null or empty lists are skipped.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (_configuration.TransactionType == TransactionType.RecentTransactions)
            {
                if (transactionItems?.Count > 0)
                {
                    foreach (var item in transactionItems)
                    {
                        item.GetOrientationChanged();
                    }
                }
            }
            else
            {
                if (_configuration.TransactionType == TransactionType.FreeIssueReplenishment)
                {
                    if (_replenishBatchItemList?.Count > 0)
                    {
                        foreach (var item in _replenishBatchItemList)
                        {
                            item.GetOrientationChanged();
                        }
                    }
                }
                else
                {
                    if (_batchItemList?.Count > 0)
                    {
                        foreach (var item in _batchItemList)
                        {
                            item.GetOrientationChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The pressed button's tag and UDF type are stored before any await, so OnUDFScanFinished
        /// knows which field to fill. If camera permission is neither granted nor given after
        /// asking, the app settings are opened instead of the scanner.
        /// </summary>
        async void UDFScannerClickedEvent(object sender, EventArgs e)
        {
            var btnQR = (BarCodeCustomButton)sender;
            mUDFNameScan = btnQR.BarCodeTag;
            mUDFDataTypeScan = btnQR.BarCodeUDFType;

            // A camera permission that is already granted skips the request prompt.
            var cameraPermissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            if (cameraPermissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                ShowQuickScan();
            }
            else
            {
                var notAllowed = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new Plugin.Permissions.Abstractions.Permission[] { Plugin.Permissions.Abstractions.Permission.Camera });
                // Only the camera entry of the returned status map decides whether scanning
                // starts.
                if (notAllowed[Plugin.Permissions.Abstractions.Permission.Camera] == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    ShowQuickScan();
                }
                else
                {
                    DataManager.Instance.OpenSettings(this.Navigation);
                }
            }
        }

        /// <summary>
        /// DataManager performs its own permission check before the native scanner opens.
        /// OnUDFScanFinished is passed to the scanner as the result callback.
        /// </summary>
        async void ShowQuickScan()
        {
            if (await DataManager.Instance.checkPermissions(this.Navigation))
            {
                // ------ START QR CODE SCAN -------
                DependencyService.Get<IBarcodeScanner>().openNativeScanner(OnUDFScanFinished);
            }
        }

        /// <summary>
        /// A notification sound plays first. Only Issue reads IssueUdfDetails here, and every other
        /// type, including RecentTransactions, reads ReturnUdfDetails. That list serves only as a
        /// non-empty guard before the children of each tracked layout are searched.
        /// </summary>
        public void OnUDFScanFinished(object sender, String itemId)
        {
            AudioManager.Instance.Notify();
            var _udfs = new UDFs();
            if (_configuration.TransactionType == TransactionType.Issue)
            {
                _udfs = _configuration.IssueUdfDetails;
            }
            else
            {
                _udfs = _configuration.ReturnUdfDetails;
            }
            if (_udfs != null && _udfs.UDF.Count() > 0 && _udfViewList.Any())
            {
                for (var i = 0; i < _udfViewList.Count(); i++)
                {
                    var _udfView = _udfViewList[i];
                    if (_udfView.Children.Any())
                    {
                        foreach (var views in _udfView.Children)
                        {
                            // String, number and integer scans go to a CustomEntry whose ClassId
                            // equals the stored name. The exact GetType comparison means
                            // subclasses of CustomEntry are not matched.
                            if (mUDFDataTypeScan == "string" || mUDFDataTypeScan == "number" || mUDFDataTypeScan == "integer")
                            {
                                if (views.GetType() == typeof(CustomEntry))
                                {
                                    var udfView = (CustomEntry)views;
                                    if (mUDFNameScan == udfView.ClassId)
                                    {
                                        // Every matching entry is overwritten, and the loop keeps
                                        // searching after the first match.
                                        udfView.Text = itemId;
                                    }
                                }
                            }
                            // Multiselect scans go to the UDFEntry with the same UDFName. That
                            // entry handles the value itself through AfterQRCodeScan.
                            if (mUDFDataTypeScan == "multiselect")
                            {
                                if (views.GetType() == typeof(UDFEntry))
                                {
                                    var udfView = (UDFEntry)views;
                                    if (mUDFNameScan == udfView.UDFName)
                                    {
                                        udfView.AfterQRCodeScan(itemId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Issue reads _issueInv and every other type reads _returnInv. List.Find returns the first
        /// UDF whose name matches exactly, with case counting, or null when there is none. Null is
        /// also returned when the inventory or its Udfs is missing.
        /// </summary>
        private IssueUDF GetFailedTransactionDetailsForUDF(string udfName)
        {
            if (_configuration.TransactionType.Equals(TransactionType.Issue))
            {
                if (_issueInv != null && _issueInv.Udfs != null)
                {
                    return _issueInv.Udfs.Udf.Find(x => x._Name.Equals(udfName));
                }
            }
            else
            {
                if (_returnInv != null && _returnInv.Udfs != null)
                {
                    return _returnInv.Udfs.Udf.Find(x => x._Name.Equals(udfName));
                }
            }
            return null;
        }

        /// <summary>
        /// The issue-to user status is refreshed on reconnect, except on the recent transactions
        /// view or when that view was never created.
        /// </summary>
        public override void OnInternetConnected()
        {
            base.OnInternetConnected();
            if (_configuration.TransactionType != TransactionType.RecentTransactions && issueToUserView != null)
            {
                issueToUserView.setUserStatus();
            }
        }

        /// <summary>
        /// Same refresh as on reconnect, so the user status reflects the new offline state.
        /// </summary>
        public override void OnInternetDisconnected()
        {
            base.OnInternetDisconnected();
            if (_configuration.TransactionType != TransactionType.RecentTransactions && issueToUserView != null)
            {
                issueToUserView.setUserStatus();
            }
        }

        /// <summary>
        /// The prompt names the item id and adds the empty-batch warning when this is the last
        /// batch item. Once confirmed, the view, the stored batch item and the list entry are
        /// removed. The remaining rows are then re-striped so even indexes get the alternate
        /// background.
        /// </summary>
        private async void OnRemoveButtonClicked(object sender, EventArgs e)
        {
            var batchListItem = (BatchListItem)sender;
            var dialogMessage = new StringBuilder(AppResources.Remove + batchListItem.batchItem.Item._Id + "?\n");
            // The count is read before removal, so 1 means this click empties the batch.
            if (_configuration.BatchItems.Count == 1)
            {
                dialogMessage.AppendLine(AppResources.EmptyBatchDialogMsg);
            }
            var confirm = await CustomAlertManager.Instance.DisplayAlert(AppResources.ConfirmRemove, dialogMessage.ToString(), AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText);
            if (confirm)
            {
                stackItemContainer.Children.Remove(batchListItem);
                _configuration.BatchItems.RemoveBatchItem(batchListItem.batchItem.Item._Id);
                _batchItemList.Remove(batchListItem);
                for (var index = 0; index < _batchItemList.Count; index++)
                {
                    var item = _batchItemList[index];
                    item.updateBackgroundColorOfItem(index % 2 == 0);
                }
                // Once the last row is gone, the stored batch is cleared when a failed issue,
                // replenish or return inventory is loaded. The page is then popped whenever the
                // navigation stack has entries.
                if (_batchItemList.Count() == 0)
                {
                    if (_issueInv != null || _replenishInventory != null || _returnInv != null)
                    {
                        if (_configuration.BatchItems != null)
                        {
                            _configuration.BatchItems.Clear();
                        }
                    }
                    if (Navigation.NavigationStack.Any())
                        await Navigation.PopAsync();
                }
            }
        }

        /// <summary>
        /// Same confirm-and-remove flow for replenishment rows. Here the page closes when the
        /// stored BatchItems count, rather than the view list, reaches zero.
        /// </summary>
        private async void OnReplenishRemoveBtnClicked(object sender, EventArgs e)
        {
            var item = (ReplenishBatchItemView)sender;
            var dialogMessage = new StringBuilder(AppResources.Remove + item.BatchItem.Item._Id + "?\n");
            if (_configuration.BatchItems.Count == 1)
            {
                dialogMessage.AppendLine(AppResources.EmptyBatchDialogMsg);
            }
            var confirm = await CustomAlertManager.Instance.DisplayAlert(AppResources.ConfirmRemove, dialogMessage.ToString(), AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText);
            if (confirm)
            {
                stackItemContainer.Children.Remove(item);
                _configuration.BatchItems.RemoveBatchItem(item.BatchItem.Item._Id);
                _replenishBatchItemList.Remove(item);
                for (var index = 0; index < _replenishBatchItemList.Count; index++)
                {
                    var item1 = _replenishBatchItemList[index];
                    // Re-applying the stripe by new index keeps alternating rows correct after a
                    // row in the middle is removed.
                    item1.UpdateUi(index % 2 == 0);
                }
                if (_configuration.BatchItems.Count == 0 && Navigation.NavigationStack.Any())
                {
                    await Navigation.PopAsync();
                }
            }
        }

        /// <summary>
        /// IndicatorToggle shows the busy indicator and yields for 20 ms so it can render before
        /// the user list page is pushed. The indicator is hidden once the push completes, not after
        /// a user is chosen.
        /// </summary>
        private async void IssueToButtonClicked(object sender, EventArgs e)
        {
            await IndicatorToggle();
            var _userDetails = new UserDetails(_configuration.UserDetails)
            {
            };
            _userDetails.UserListSelected += OnUserListTapped;
            await Navigation.PushAsync(_userDetails);
            IsVisibleIndicator = false;
        }

        /// <summary>
        /// The chosen user's name is shown and the user is stored. When a failed issue, replenish
        /// or return inventory is loaded, the batch is emptied. The user list is then popped, and
        /// the reference fields are rebuilt for the new user id.
        /// </summary>
        private async void OnUserListTapped(object sender, User e)
        {
            issueToUserView.SetIssueToUser(e.FirstLastName);
            userObj = e;
            if (_issueInv != null || _replenishInventory != null || _returnInv != null)
            {
                _configuration.BatchItems.Clear();
            }
            if (Navigation.NavigationStack.Any())
                await Navigation.PopAsync();
            await ShowReference(userObj._UserId);
        }

        /// <summary>
        /// The short delay gives the UI a chance to draw the indicator before the caller continues.
        /// </summary>
        private async Task IndicatorToggle()
        {
            IsVisibleIndicator = true;
            await System.Threading.Tasks.Task.Delay(20);
        }

        /// <summary>
        /// Only FreeIssueReplenishment, Issue and Return submit anything, and any other transaction
        /// type ignores the button.
        /// </summary>
        private void OnSubmitBatchButtonClicked(object sender, EventArgs args)
        {
            switch (_configuration.TransactionType)
            {
                case TransactionType.FreeIssueReplenishment:
                    {
                        HandleFreeIssueSubmit();
                        break;
                    }
                case TransactionType.Issue:
                    PrepareDataIssueItem();
                    break;
                case TransactionType.Return:
                    PrepareDataReturnItem();
                    break;
            }
        }

        /// <summary>
        /// Typed quantities are copied into the stored batch by item id. Text that is not an
        /// integer leaves that item's stored quantity as it was.
        /// </summary>
        private void UpdateQuantities()
        {
            foreach (var item in _replenishBatchItemList)
            {
                int qty;
                if (int.TryParse(item.GetQuantity(), out qty))
                {
                    _configuration.BatchItems.UpdateQuantity(item.BatchItem.Item._Id, qty);
                }
            }
        }

        private void UpdateFreeIssueUI()
        {
            if (_configuration.TransactionType == TransactionType.FreeIssueReplenishment)
            {
                SubmitButton.Text = AppResources.CreateRestocks;
            }
        }

        /// <summary>
        /// Quantities are synced from the views first, because the lines are built from the stored
        /// batch. Line numbers step by 10, so three items get "10", "20" and "30". Supplier
        /// currency, id and price are filled only when a preferred supplier exists.
        /// </summary>
        private async void HandleFreeIssueSubmit()
        {
            UpdateQuantities();
            var count = 10;
            var totalqty = 0;
            var replenishInventory = new ReplenishInventory
            {
                _Note = notes.Text,
                _LocMnemonic = _configuration.DefaultLocation,
                Lines = new ReplenishLines
                {
                    Line = new List<ReplenishLine>()
                }
            };

            foreach (var item in _configuration.BatchItems.GetBatchItems())
            {
                var line = new ReplenishLine
                {
                    _BuyerItemId = item.Item._Id
                };
                if (item.PreferredSupplier != null)
                {
                    line._Currency = item.PreferredSupplier._Currency;
                    line._SupplierItemId = item.PreferredSupplier._Id;
                    line._UnitPrice = item.PreferredSupplier._Price;
                }
                line._LineNum = count.ToString();
                line._Qty = item.Qty.ToString();
                line.Udfs = null;
                count = count + 10;
                totalqty = totalqty + item.Qty;
                replenishInventory.Lines.Line.Add(line);
            }
            // A batch whose quantities sum to zero shows an alert and is not posted.
            if (totalqty == 0)
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleErrors, AppResources.AllQtyZeroAlertMsg, AppResources.OkButtonTitle);
                return;
            }
            await PostFreeIssueBatchData(replenishInventory);
        }

        /// <summary>
        /// The single inventory is wrapped in a list and sent as a FreeIssueReplenishment
        /// transaction while quickScanView shows the issuing progress. A null result shows the
        /// general free-issue error.
        /// </summary>
        private async System.Threading.Tasks.Task PostFreeIssueBatchData(ReplenishInventory replenishInventory)
        {
            var replenishInventories = new List<ReplenishInventory>();
            replenishInventories.Add(replenishInventory);
            quickScanView.IsVisible = true;
            quickScanView.ItemIssuing("", _configuration.BatchItems.Count.ToString());
            var restClient = new RestClient<ResponseDetails>();
            var result = await DataManager.Instance.Transaction(TransactionType.FreeIssueReplenishment, _configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, replenishInventories);
            if (result == null)
            {
                quickScanView.ProcessTransactionResult("", false, AppResources.OperationErrorTitle, AppResources.FreeIssueGeneralError, OnBackButtonPressedQuickScanView);
                return;
            }
            // HttpStatusCode.OK.ToString() is "OK", so success means the status text equals "OK".
            // The success count is read before the batch is cleared, and then the saved failed
            // transaction is deleted. The view stays up for 2 seconds before it hides and the page
            // pops.
            if (result.ResponseMessage.Status != null && result.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
            {
                quickScanView.ProcessTransactionResult("", true, null, null, null, _configuration.BatchItems.Count);
                await DeleteFailedTransaction();
                _configuration.BatchItems.Clear();
                await System.Threading.Tasks.Task.Delay(2000);
                quickScanView.IsVisible = false;
                if (Navigation.NavigationStack.Any())
                    await Navigation.PopAsync();
                return;
            }
            // When the response carries error details, only the first message is shown, and the
            // page stays open for the back handler.
            if (result.ResponseMessage.Error.ErrorDetails != null && result.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0)
            {
                quickScanView.ProcessTransactionResult("", false, AppResources.OperationErrorTitle, result.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView);
                return;
            }
            // Any other outcome, neither OK nor carrying error details, returns straight to
            // HomePage.
            await _utility.PopToPage(Navigation, typeof(HomePage));
        }
    }
}
