/*
 * Turns the rows of the receive list into a restock or transfer receive request, posts it through
 * DataManager, and shows the outcome on the quick-scan overlay; it also filters the visible rows
 * by typed search terms. A process method builds the request header and calls the matching
 * Create…UDFs helper, which reads user-defined field values from _udfViewList and collects text
 * for missing required fields. The process method then adds a line for each row with a positive
 * whole-number quantity and hands the request to the matching Post…Data method. On success the
 * post methods delete any stored failed transaction, flag and reload the search page, and pop this
 * page; on failure they show the joined server errors. The search handlers rebuild
 * stackListContainer from _receiveItemList and keep _receiveListForOpenQTy matched to the rows on
 * screen, while _postRestockReq and _postTransReq hold a request restored from a failed
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using QuasaLio;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Net;
using Plugin.RestClient;
using System.Net.Http.Headers;
using Plugin.Connectivity;

using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using talrerio.im.Entity;
using talrerio.im.Controls;
using talrerio.im.DM;
using FFImageLoading;
using FFImageLoading.Work;
using talrerio.im.Helpers;
using Plugin.Multilingual;
using QuasaLio.BusinessLayer.Entity;
using talrerio.im.Utility;
using System.Diagnostics;
using System.Globalization;
using QuasaLio.DataLayer;
using QuasaLio.Extensions;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using Company = QuasaLio.BusinessLayer.Entity.DeltaEntities.Company;

namespace talrerio.im
{
    public partial class ReceivePage : BasePage
    {
        /// <summary>
        /// Builds a single transfer request for the whole page and posts it only when every
        /// required user-defined field is filled and at least one line qualifies. Otherwise it
        /// shows one alert and posts nothing.
        /// </summary>
        private async Task ProcessReceiveFoTransferRequisition()
        {
            var TransferReqs = new List<PostTransferReq>();
            var message = string.Empty;
            PostTransferReq TransferReq = new PostTransferReq { _ReqNum = _itemDetails._ReqNum, _UserName = _configuration.UserDetails._UserName };

            // Builds a quoted, comma-separated list of item ids for the SQL IN-style lookup,
            // doubling any single quote. For example, ids A1 and O'B become 'A1','O''B'.
            var joinedStrings = "'" + string.Join("','", _receiveItemList.Select(i => (i.GetItemId()).Replace("'", "''"))) + "'";

            List<Inventory> inventories = new List<Inventory>();

            // An outbound transfer leaves from and posts against the configured default location,
            // so source and destination are set to the same value. Every other transfer type is
            // received at the requisition's destination.
            if (_configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                TransferReq._SourceLocMnemonic = _configuration.DefaultLocation;
                TransferReq._LocMnemonic = _configuration.DefaultLocation;
                message = CreateTransferUDFs(message, TransferReq, _configuration.TransferUdfDetails);
                // The query is formatted with the location first and the quoted id list second, so
                // it returns inventory rows for these items at the chosen location only.
                inventories = await DataManager.Instance.InventoryRepository.GetInventories(string.Format(
                SqlQueries.GetInvConversionFactorByItemNumber,
                TransferReq._LocMnemonic, joinedStrings));
            }
            else
            {
                // Here only the destination is set, and the receive-side field definitions are
                // used instead of the outbound ones.
                TransferReq._LocMnemonic = _itemDetails._DestLocMnemonic;
                message = CreateTransferUDFs(message, TransferReq, _configuration.TransferRecieveUdfDetails);
                inventories = await DataManager.Instance.InventoryRepository.GetInventories(string.Format(
                SqlQueries.GetInvConversionFactorByItemNumber,
                TransferReq._LocMnemonic, joinedStrings));
            }

            // A null note is sent as an empty string so the request always carries a note value.
            TransferReq._Note = string.IsNullOrEmpty(_notes.Text) ? string.Empty : _notes.Text;
            PostLines Lines = new PostLines();
            List<PostLine> Line = new List<PostLine>();

            foreach (var receiveListItem in _receiveItemList)
            {
                int res;
                // Rows whose quantity text is not an integer are logged and skipped, and rows with
                // zero or a negative quantity are skipped silently, so neither kind ever reaches
                // the request.
                if (int.TryParse(receiveListItem.GetItemQty(), out res))
                {
                    if (res > 0)
                    {
                        String itemNumber;
                        itemNumber = receiveListItem.GetItemId();
                        // A row is only posted if its item number exists in the local component
                        // item table; unknown items drop out without a message.
                        var dbItem = await DataManager.Instance.ComponentItemRepository.Get(i => i.ItemNumber == itemNumber);
                        if (dbItem != null)
                        {
                            var conversionFactor = inventories.FirstOrDefault(x => x.ItemID == dbItem.ID)?.IssueConversionFactor ?? 1.0;
                            PostLine itm = new PostLine
                            {
                                _Qty = receiveListItem.GetItemQty(),
                                _OpenQty = receiveListItem.GetOpenQuantity(),
                                _LineNum = receiveListItem.GetLineNumber(),
                                _Id = receiveListItem.GetItemId(),
                                _LineId = receiveListItem.GetLineId(),
                                Udfs = null,
                                Bins = null
                            };
                            Line.Add(itm);
                        }
                    }
                }
                else
                    App.LoggingService.Debug("Invalid qty encountered , ignoring");
            }
            
            // Validation messages from the user-defined fields take priority: if any required
            // field is empty, nothing is posted even when valid lines exist.
            if (message != "")
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, message, AppResources.OkButtonTitle);
            }
            else
            {
                // Lines are attached only when at least one row qualified; an all-zero or
                // all-invalid list produces the quantity error instead of an empty post.
                if (Line != null && Line.Count > 0)
                {
                    Lines.Line = Line;
                    TransferReq.Lines = Lines;
                    TransferReqs.Add(TransferReq);
                    await PostTransferRequisitionData(TransferReqs);
                }
                else
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.ReceiveQuantityError, AppResources.OkButtonTitle);
                }
            }
        }


        /// <summary>
        /// Same flow as the transfer version, but the location comes straight from the requisition,
        /// there is no item lookup, and the transaction is later posted as a Receive.
        /// </summary>
        private async Task ProcessReceiveForRestockRequisition()
        {
            var RestockReqs = new List<PostRestockReq>();
            var message = string.Empty;
            PostRestockReq RestockReq = new PostRestockReq { _ReqNum = _itemDetails._ReqNum, _LocMnemonic = _itemDetails._LocMnemonic, _UserName = _configuration.UserDetails._UserName };
            message = CreateRestockUDFs(message, RestockReq, _configuration.RestockRecieveUdfDetails);
            RestockReq._Note = string.IsNullOrEmpty(_notes.Text) ? string.Empty : _notes.Text;
            PostLines Lines = new PostLines();
            List<PostLine> Line = new List<PostLine>();

            foreach (var receiveListItem in _receiveItemList)
            {
                int res;
                if (int.TryParse(receiveListItem.GetItemQty(), out res))
                {
                    if (res > 0)
                    {
                        String itemNumber;
                        itemNumber = receiveListItem.GetItemId();
                        // The quantity is written back from the parsed integer, so text such as
                        // 007 is sent as 7.
                        PostLine itm = new PostLine
                        {
                            _Qty = System.Convert.ToString(res),
                            _OpenQty = receiveListItem.GetOpenQuantity(),
                            _LineNum = receiveListItem.GetLineNumber(),
                            _Id = itemNumber,
                            _LineId = receiveListItem.GetLineId(),
                            Udfs = null,
                            Bins = null
                        };
                        Line.Add(itm);
                    }
                }
                else
                    App.LoggingService.Debug("Invalid qty encountered , ignoring");
            }
            
            if (message != "")
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, message, AppResources.OkButtonTitle);
            }
            else
            {
                if (Line != null && Line.Count > 0)
                {
                    Lines.Line = Line;
                    RestockReq.Lines = Lines;
                    RestockReqs.Add(RestockReq);
                    await PostRestockRequisitionData(RestockReqs);
                }
                else
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.ReceiveQuantityError, AppResources.OkButtonTitle);
                }
            }
        }
        /// <summary>
        /// Fills RestockReq.Udfs from the on-screen field rows and returns the incoming message
        /// with one "name is required" fragment appended for each empty required field. If no
        /// definitions are given, Udfs is set to null and the message is returned unchanged.
        /// </summary>
        private string CreateRestockUDFs(string message, PostRestockReq RestockReq, UDFs ReqUdfs)
        {
            if (ReqUdfs != null)
            {

                RestockReq.Udfs = new TransferUDFs();
                RestockReq.Udfs.Udf = new List<TransferUDF>();
                // Only definitions whose lower-cased data type is in supportedUdfTpes are kept,
                // and the index into this filtered list is also used as the index into
                // _udfViewList. The view rows must therefore have been built in the same order
                // from the same filtered list.
                var updatedUdf = ReqUdfs.UDF.Where(x => supportedUdfTpes.Contains(x._DataType.ToLower())).ToList();
                for (int i = 0; i < updatedUdf.Count; i++)
                {
                    var udf = updatedUdf.ElementAt(i);
                    var s = udf._DataType.ToLower();
                    var udfRequest = new TransferUDF { _Name = udf._Name };
                    switch (s)
                    {
                        case "string":
                        case "number":
                        case "integer":
                            // Each row is laid out as a label at child 0 and an input at child 1;
                            // text-like types read a CustomEntry and multiselect reads the
                            // UDFEntry's selected values.
                            udfRequest._Value = ((CustomEntry)_udfViewList[i].Children[1]).Text;
                            break;
                        case "multiselect":
                            udfRequest._Value = ((UDFEntry)_udfViewList[i].Children[1]).selectedUdfValues;
                            break;

                        default:
                            udfRequest._Value = null;
                            break;
                    }

                    // Blank or whitespace-only values are left out of the request rather than sent
                    // empty.
                    if (!string.IsNullOrWhiteSpace(udfRequest._Value))
                        RestockReq.Udfs.Udf.Add(udfRequest);
                    // A field is treated as required when its label text contains an asterisk. For
                    // example, two empty required fields named Lot and Bin yield " Lot
                    // <IsRequired> Bin <IsRequired>".
                    if (((Label)_udfViewList[i].Children[0]).Text.Contains("*"))
                    {
                        if (string.IsNullOrEmpty(udfRequest._Value))
                        {
                            message = message + " " + udfRequest._Name + " " + AppResources.IsRequired;
                        }
                    }
                }
            }
            else
            {
                // Clearing Udfs here means the request carries no user-defined field block at all
                // when no definitions are configured.
                RestockReq.Udfs = null;
            }
            return message;
        }
        /// <summary>
        /// Mirrors CreateRestockUDFs but writes into a transfer request. It relies on the same
        /// ordering between the filtered definitions and _udfViewList, and on the same asterisk
        /// rule for required fields.
        /// </summary>
        private string CreateTransferUDFs(string message, PostTransferReq TransferReq, UDFs ReqUdfs)
        {
            if (ReqUdfs != null)
            {

                TransferReq.Udfs = new TransferUDFs();
                TransferReq.Udfs.Udf = new List<TransferUDF>();
                var updatedUdf = ReqUdfs.UDF.Where(x => supportedUdfTpes.Contains(x._DataType.ToLower())).ToList();
                for (int i = 0; i < updatedUdf.Count; i++)
                {
                    var udf = updatedUdf.ElementAt(i);
                    var s = udf._DataType.ToLower();
                    var udfRequest = new TransferUDF { _Name = udf._Name };
                    switch (s)
                    {
                        case "string":
                        case "number":
                        case "integer":
                            udfRequest._Value = ((CustomEntry)_udfViewList[i].Children[1]).Text;
                            break;
                        case "multiselect":
                            udfRequest._Value = ((UDFEntry)_udfViewList[i].Children[1]).selectedUdfValues;
                            break;

                        default:
                            udfRequest._Value = null;
                            break;
                    }

                    if (!string.IsNullOrWhiteSpace(udfRequest._Value))
                        TransferReq.Udfs.Udf.Add(udfRequest);
                    if (((Label)_udfViewList[i].Children[0]).Text.Contains("*"))
                    {
                        if (string.IsNullOrEmpty(udfRequest._Value))
                        {
                            message = message + " " + udfRequest._Name + " " + AppResources.IsRequired;
                        }
                    }
                }
            }
            else
            {
                TransferReq.Udfs = null;
            }
            return message;
        }

        /// <summary>
        /// Back handler for the quick-scan overlay after a post. If the search page was flagged for
        /// reload, the handler refreshes that page and leaves this one; otherwise it just hides the
        /// overlay and stays.
        /// </summary>
        private async void OnBackButtonPressedToSearch(object sender, EventArgs args)
        {
            if (this.receiveSearchPage != null && this.receiveSearchPage.isBackReload)
            {
                this.receiveSearchPage.reloadData();

                this.quickScanView.IsVisible = false;
                if (this.Navigation.NavigationStack.Count > 0)
                {
                    await this.Navigation.PopAsync();
                }
            }
            else
            {
                this.quickScanView.IsVisible = false;
            }
        }

        /// <summary>
        /// Posts the restock receive and drives the overlay through its progress, success or error
        /// states. The outcome is read first from a null result, then from the status text, and
        /// then from any error details.
        /// </summary>
        private async Task PostRestockRequisitionData(List<PostRestockReq> restockReqs)
        {
            quickScanView.IsVisible = true;
            // The overlay is shown in its "issuing" state before the network call so the user sees
            // progress while the post is awaited.
            quickScanView.ItemIssuing(_itemDetails._ReqNum, "0");

            // Restock receipts are always posted as TransactionType.Receive, regardless of the
            // configured transaction type.
            ResponseDetails result = await DataManager.Instance.Transaction<PostRestockReq>(TransactionType.Receive, _configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, restockReqs, false, false);

            if (result == null)
            {
                isAndroidBack = true;
                quickScanView.ProcessTransactionResult(_itemDetails._ReqNum, false, AppResources.OperationErrorTitle, AppResources.DestockGeneralError, new EventHandler(OnBackButtonPressedQuickScanView), 0, null, true);
            }
            else if (result.ResponseMessage.Status != null)
            {
                // Success is decided by comparing the status text to the enum name "OK"; any other
                // status text is treated as a failure and its error details are shown.
                if (result.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
                {
                    quickScanView.ProcessTransactionResult(_itemDetails._ReqNum, true, null, null, null, 0, _receiveItemList, true);
                    // The stored failed copy is removed only after a confirmed success, so a
                    // failed retry keeps it for the next attempt.
                    await DeleteFailedTransaction();
                    if (this.receiveSearchPage != null)
                    {
                        this.receiveSearchPage.isBackReload = true;
                    }
                    // Waits two seconds so the success state stays visible before the overlay is
                    // hidden and the page is popped.
                    await Task.Delay(2000);
                    quickScanView.IsVisible = false;
                    if (this.receiveSearchPage != null)
                    {
                        this.receiveSearchPage.reloadData();
                        if (this.Navigation.NavigationStack.Count > 0)
                        {
                            await this.Navigation.PopAsync();
                            // Returning here stops the second pop below, so only one page is
                            // removed when a search page exists.
                            return;
                        }
                    }
                    // Reached only when there is no search page to reload; this page is still
                    // popped if the stack is not empty.
                    if (this.Navigation.NavigationStack.Count > 0)
                    {
                        await this.Navigation.PopAsync();
                    }
                }
                else
                {
                    // isAndroidBack is set on each failure path before the error is shown, and the
                    // overlay's back button is wired to OnBackButtonPressedQuickScanView.
                    isAndroidBack = true;
                    var erroDeatils = GetAllErrors(result);
                    quickScanView.ProcessTransactionResult(_itemDetails._ReqNum, false, AppResources.OperationErrorTitle, erroDeatils, new EventHandler(OnBackButtonPressedQuickScanView), 0, null, true);
                }
            }
            else if (result.ResponseMessage.Error.ErrorDetails != null)
            {
                // A response without a status but with error details is shown the same way as a
                // non-OK status.
                isAndroidBack = true;
                var erroDeatils = GetAllErrors(result);
                quickScanView.ProcessTransactionResult(_itemDetails._ReqNum, false, AppResources.OperationErrorTitle, erroDeatils, new EventHandler(OnBackButtonPressedQuickScanView), 0, null, true);
            }
            else if (this.receiveSearchPage != null)
            {
                // When there is neither a status nor any error details, the search page is flagged
                // and reloaded and navigation returns to HomePage. If no search page is set,
                // nothing further is done.
                this.receiveSearchPage.isBackReload = true;
                this.receiveSearchPage.reloadData();
                this.quickScanView.IsVisible = false;
                await _utility.PopToPage(this.Navigation, typeof(HomePage));
            }
        }
        /// <summary>
        /// Same result handling as PostRestockRequisitionData, but for transfer requests.
        /// </summary>
        private async Task PostTransferRequisitionData(List<PostTransferReq> transferReqs)
        {
            quickScanView.IsVisible = true;
            quickScanView.ItemIssuing(_itemDetails._ReqNum, "0");
            var client = new RestClient<ResponseDetails>();
            // Unlike the restock post, the configured transaction type is passed through, so
            // inbound and outbound transfers post under their own types.
            var result = await DataManager.Instance.Transaction<PostTransferReq>(_configuration.TransactionType, _configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, transferReqs, false, false);

            if (result == null)
            {
                isAndroidBack = true;
                quickScanView.ProcessTransactionResult(_itemDetails._ReqNum, false, AppResources.OperationErrorTitle, AppResources.DestockGeneralError, new EventHandler(OnBackButtonPressedQuickScanView), 0, null, true);
            }
            else if (result.ResponseMessage.Status != null)
            {
                if (result.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
                {
                    quickScanView.ProcessTransactionResult(_itemDetails._ReqNum, true, null, null, null, 0, _receiveItemList, true);
                    await DeleteFailedTransaction();
                    if (this.receiveSearchPage != null)
                    {
                        this.receiveSearchPage.isBackReload = true;
                    }
                    await Task.Delay(2000);
                    quickScanView.IsVisible = false;
                    if (this.receiveSearchPage != null)
                    {
                        this.receiveSearchPage.reloadData();
                        if (this.Navigation.NavigationStack.Count > 0)
                        {
                            await this.Navigation.PopAsync();
                            return;
                        }
                    }
                    if (this.Navigation.NavigationStack.Count > 0)
                    {
                        await this.Navigation.PopAsync();
                    }
                }
                else
                {
                    isAndroidBack = true;
                    var erroDeatils = GetAllErrors(result);
                    quickScanView.ProcessTransactionResult(_itemDetails._ReqNum, false, AppResources.OperationErrorTitle, erroDeatils, new EventHandler(OnBackButtonPressedQuickScanView), 0, null, true);
                }
            }
            else if (result.ResponseMessage.Error.ErrorDetails != null)
            {
                isAndroidBack = true;
                var erroDeatils = GetAllErrors(result);
                quickScanView.ProcessTransactionResult(_itemDetails._ReqNum, false, AppResources.OperationErrorTitle, erroDeatils, new EventHandler(OnBackButtonPressedQuickScanView), 0, null, true);
            }
            else if (this.receiveSearchPage != null)
            {
                this.receiveSearchPage.isBackReload = true;
                this.receiveSearchPage.reloadData();
                this.quickScanView.IsVisible = false;
                await _utility.PopToPage(this.Navigation, typeof(HomePage));
            }
        }

        /// <summary>
        /// Joins every error message in the response with newlines. If any link in the chain is
        /// null, it returns an empty string. For example, errors X and Y give "X\nY", and a null
        /// message inside the list contributes an empty line.
        /// </summary>
        private static string GetAllErrors(ResponseDetails responseDetails)
        {
            string newline = "\n";
            var errorDetails = responseDetails?
                .ResponseMessage?
                .Error?
                .ErrorDetails?
                .ErrorDetail?
                .Select(e => e?._ErrorMsg);
            // Substituting an empty sequence keeps string.Join from receiving null when the chain
            // breaks.
            return string.Join(newline, errorDetails ?? Enumerable.Empty<string>());
        }


        /// <summary>
        /// Looks up the quantity previously posted for a line number in the restored request.
        /// RESTOCK_REQ searches the restock request, and any other type searches the transfer
        /// request.
        /// </summary>
        private string GetQtyForLineNum(String line_num, String req_type)
        {
            if (req_type.Equals(Constants.RESTOCK_REQ))
            {
                if (_postRestockReq != null && _postRestockReq.Lines != null && _postRestockReq.Lines.Line != null)
                {
                    foreach (PostLine line in _postRestockReq.Lines.Line)
                    {
                        if (line._LineNum.Equals(line_num))
                        {
                            return line._Qty;
                        }
                    }
                }
            }
            else if (_postTransReq != null && _postTransReq.Lines != null && _postTransReq.Lines.Line != null)
            {
                // The first line whose number matches by exact string equality wins.
                foreach (PostLine line in _postTransReq.Lines.Line)
                {
                    if (line._LineNum.Equals(line_num))
                    {
                        return line._Qty;
                    }
                }
            }
            // An empty string means the request, its lines or a matching line number was absent.
            return string.Empty;
        }

        /// <summary>
        /// Restores the note from the restored failed request into the notes field, trimmed. Empty
        /// notes and a missing notes control leave the field as it is.
        /// </summary>
        void BindGlobaLFailedTransactionDetails()
        {
            if (_itemDetails._RequisitionType.Equals(Constants.RESTOCK_REQ))
            {
                if (_postRestockReq != null && !string.IsNullOrEmpty(_postRestockReq._Note))
                {
                    if (_notes != null)
                        _notes.Text = _postRestockReq._Note.Trim();
                }
            }
            else
            {
                if (_postTransReq != null && !string.IsNullOrEmpty(_postTransReq._Note))
                {
                    if (_notes != null)
                        _notes.Text = _postTransReq._Note.Trim();
                }
            }
        }

        /// <summary>
        /// Deletes the stored failed transaction only if one is current and this page was opened
        /// with a restored restock or transfer request.
        /// </summary>
        async Task DeleteFailedTransaction()
        {
            if (_configuration.currentFailedTransactionWithDetail != null)
            {
                if (_postTransReq != null || _postRestockReq != null)
                {
                    await DataManager.Instance.RemoveFailedTransactionWithDetails(_configuration.currentFailedTransactionWithDetail);
                    // Clearing the reference keeps a later success on this page from trying to
                    // delete the same record again.
                    _configuration.currentFailedTransactionWithDetail = null;
                }
            }
        }

        /// <summary>
        /// Only clearing the search box is handled here, by restoring the full list. Typed text is
        /// filtered later, when the entry completes or loses focus.
        /// </summary>
        internal void OnSearchBarTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(((Entry)sender).Text))
            {
                stackListContainer.Children.Clear();
                foreach (var item in this._receiveItemList)
                {
                    stackListContainer.Children.Add(item);
                }
                // The open-quantity list is reset along with the display so both describe the same
                // rows.
                this._receiveListForOpenQTy = this._receiveItemList;
            }
        }

        /// <summary>
        /// Shows the rows matching any space-separated term, comparing case-insensitively under the
        /// current culture against the item id or description. For example, "bolt 12" keeps rows
        /// whose id or description contains "bolt" or "12".
        /// </summary>
        internal void SearchItem(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                stackListContainer.Children.Clear();
                foreach (var item in this._receiveItemList)
                {
                    stackListContainer.Children.Add(item);
                }
                this._receiveListForOpenQTy = this._receiveItemList;
                return;
            }
            // Special characters are replaced before splitting, and empty entries are dropped, so
            // repeated spaces do not produce empty terms.
            String[] searchString = new Common().ReplaceSpecialCharacters(searchText).Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            List<ReceiveListItem> filteredIssueItems = new List<ReceiveListItem>();
            if (_itemDetails._RequisitionType == Constants.RESTOCK_REQ)
            {
                foreach (var item in searchString)
                {
                    // Restock rows are matched on GetItemDesc().
                    var filteredTemp = _receiveItemList.Where(x => (CultureInfo.CurrentCulture.CompareInfo.IndexOf(x.GetItemId(), item.Trim(), CompareOptions.IgnoreCase) >= 0)  || (CultureInfo.CurrentCulture.CompareInfo.IndexOf(x.GetItemDesc(), item, CompareOptions.IgnoreCase) >= 0));
                    filteredIssueItems.AddRange(filteredTemp);
                }
            }
            else
            {
                foreach (var item in searchString)
                {
                    // Transfer rows are matched on the line's buyer description, with a null
                    // description treated as empty so the comparison does not receive null.
                    var filteredTemp = _receiveItemList.Where(x => (CultureInfo.CurrentCulture.CompareInfo.IndexOf(x.GetItemId(), item.Trim(), CompareOptions.IgnoreCase) >= 0)  || (CultureInfo.CurrentCulture.CompareInfo.IndexOf(x._line._BuyerItemDescr ?? string.Empty, item, CompareOptions.IgnoreCase) >= 0));
                    filteredIssueItems.AddRange(filteredTemp);
                }
            }

            // A row can match several terms, so duplicates are removed by item id, keeping the
            // first occurrence in term order. Rows that share an item id also collapse to one.
            filteredIssueItems = filteredIssueItems.DistinctBy(x => x.GetItemId()).ToList();
            stackListContainer.Children.Clear();
            foreach (var item in filteredIssueItems)
            {
                stackListContainer.Children.Add(item);
            }
            // The open-quantity list now holds only the filtered rows, matching what
            // stackListContainer shows.
            this._receiveListForOpenQTy = filteredIssueItems.ToList();
        }

        /// <summary>
        /// Shared target for both the completed and unfocused events; the sender must be an Entry.
        /// </summary>
        internal void OnSearchBarCompletedOrUnFocused(object sender, EventArgs e)
        {
            var input = (Entry)sender;
            SearchItem(input.Text);
        }

        internal void OnSearchBarTextCompleted(object sender, EventArgs e)
        {
            OnSearchBarCompletedOrUnFocused(sender, e);
        }

        internal void OnSearchBarEntryUnFocused(object sender, FocusEventArgs e)
        {
            OnSearchBarCompletedOrUnFocused(sender, e);
        }

        /// <summary>
        /// Opens the scanner only with camera permission. If the permission is missing it is
        /// requested once, and a refusal sends the user to the app settings instead.
        /// </summary>
        async void SearchItemEvent(object sender, EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });
                if (results[Permission.Camera] == PermissionStatus.Granted)
                {
                    ShowQuickScanForSearchItems();
                }
                else
                {
                    // Reached when the permission request does not come back as Granted.
                    DataManager.Instance.OpenSettings(this.Navigation);
                }
            }
            else
            {
                ShowQuickScanForSearchItems();
            }

        }

    }

}
