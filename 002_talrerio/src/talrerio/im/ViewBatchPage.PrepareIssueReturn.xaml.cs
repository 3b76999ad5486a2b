/*
 * Turns the rows of the batch list into issue or return transaction records, checks them and sends
 * them to the server in one batch call. PrepareDataIssueItem and PrepareDataReturnItem read each
 * row's quantity, the page's UDF rows, reference pickers and notes, and the item's components, and
 * build one record per row. They call PostIssueItemData or PostReturnItemData only when the total
 * quantity is above zero and no required field is left empty. The post methods show quickScanView
 * as a progress and result overlay, clear _configuration.BatchItems on success and leave the page.
 * The back handlers and DeleteFailedTransaction share one rule: when _issueInv, _returnInv or
 * _replenishInventory is set, the stored failed transaction and batch state are cleaned up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using QuasaLio;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;    
using talrerio.im.Utility;
using Plugin.RestClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    public partial class ViewBatchPage : BasePage
    {
        /// <summary>
        /// Builds one IssueInv per row of _batchItemList, gathering validation messages as it goes.
        /// It ends in one of three ways: an alert when every quantity is zero, an alert listing
        /// missing required fields, or a call to PostIssueItemData.
        /// </summary>
        async void PrepareDataIssueItem()
        {
            var issueInvs = new List<IssueInv>();
            // Sum of the parsed row quantities across the batch. It is used only to reject a batch
            // where every row is zero.
            var TotalItemQTY = 0;
            // Collects " <name> <IsRequired text>" fragments. It is reset at the top of each row,
            // so the check after the loop reads only what the final row added.
            var Err = "";
            // Set once any row's item has components. It then applies to the whole submission, not
            // to single records.
            bool isBundle = false;
            
            foreach (BatchListItem item in _batchItemList)
            {
                Err = "";
                var _batchItem = item.batchItem;
                var inv = new IssueInv();
                var batchQty = item.getItemQuantity();
                // A quantity that doesn't parse counts as 0. For example, rows "2", "abc" and "0"
                // give a total of 2, and the batch still goes ahead.
                var qty = Int32.TryParse(batchQty, out int batchItemQty) ? batchItemQty : 0;
                TotalItemQTY += qty;

                // Falls back to a fresh Guid when the batch item or its Item has no ItemID, so
                // every record carries an identifier.
                inv.ItemID = _batchItem?.Item?.ItemID ?? Guid.NewGuid();
                
                inv._IssueTo = userObj._UserName;
                inv._LocMnemonic = _configuration.DefaultLocation;
                inv._ItemID = _batchItem.Item._Id;
                inv._Itemshortdesc = _batchItem.Item._sDesc;
                inv._Itemlongdesc = _batchItem.Item._lDesc;
                
                // Prefers the issue unit of the item's first location entry. The item's base unit
                // is used only when there is no location list.
                inv._Issue_Uom = _batchItem.Item?.Locs?.Loc != null ? _batchItem.Item?.Locs?.Loc[0]._IssueUOM : _batchItem.Item._BaseUOM;
                // The raw quantity text is sent as entered. The parsed value above is used only
                // for the zero-total check.
                inv._Qty = item.getItemQuantity();
                inv._Note = notes.Text;                                
                inv.LocID = Settings.CurrentLocationID;
                inv.Bins = null;
                // Starts with an empty reference list. The reference loop below fills it, and it
                // stays empty when no picker has a selection.
                inv.Refs = new IssueRefs()
                {
                    Ref = new List<IssueRef>()
                };

                IssueUDFs udfs = new IssueUDFs();
                List<IssueUDF> _issueUDFs = new List<IssueUDF>();

                // To add UDF fields
                if (_configuration.IssueUdfDetails != null)
                {
                    // Keeps only the four UDF types the page renders as input rows. Position i in
                    // this filtered list is matched with _udfViewList[i], so both lists must hold
                    // the same fields in the same order.
                    var _udfDictionary = _configuration.IssueUdfDetails.UDF.Where(x => x._DataType.ToLower() == "string" ||
                                                                            x._DataType.ToLower() == "number" ||
                                                                            x._DataType.ToLower() == "integer" ||
                                                                            x._DataType.ToLower() == "multiselect")
                                                                            .ToList();

                    for (int i = 0; i < _udfDictionary.Count(); i++)
                    {
                        var item1 = _udfDictionary.ElementAt(i);
                        var s = item1._DataType.ToLower();
                        
                        // This always holds after the filter above, so every filtered UDF produces
                        // an IssueUDF.
                        if (new[] { "string", "number", "integer", "multiselect" }.Contains(s))
                        {
                            var _udf = new IssueUDF();
                            _udf._Name = item1._Name;

                            // _IsReq must parse as a boolean ("true"/"false" in any case). Any
                            // other text, such as "yes" or null, marks the field as not required.
                            if (bool.TryParse(item1._IsReq, out bool isRequired))
                            {
                                _udf._Required = isRequired;
                            }
                            else
                            {
                                _udf._Required = false;
                            }

                            _udf._Type = s;

                            switch (item1._DataType.ToLower())
                            {
                                case "string":
                                case "number":
                                case "integer":
                                    // Child 1 of each UDF row is the input control. For these
                                    // types it is a CustomEntry, and its text is sent unconverted,
                                    // even for number and integer fields.
                                    _udf._Value = ((CustomEntry)_udfViewList[i].Children[1]).Text;
                                    break;
                                case "multiselect":
                                    // For multiselect rows the control is a UDFEntry, and its
                                    // selectedUdfValues string becomes the value.
                                    if (((UDFEntry)_udfViewList[i].Children[1]).selectedUdfValues != null)
                                    {
                                        _udf._Value = ((UDFEntry)_udfViewList[i].Children[1]).selectedUdfValues;
                                    }
                                    else
                                    {
                                        _udf._Value = null;
                                    }
                                    break;
                                default:
                                    _udf._Value = null;
                                    break;
                            }

                            _issueUDFs.Add(_udf);

                            // Requiredness for the error message comes from a "*" in the row's
                            // label (child 0), not from _Required. An empty or null value in a
                            // starred row adds one error fragment.
                            if (((Label)_udfViewList[i].Children[0]).Text.Contains("*") &&
                                string.IsNullOrEmpty(_udf._Value))
                            {
                                Err = Err + " " + _udf._Name + " " + AppResources.IsRequired;
                            }
                        }

                        // Reassigned on every pass but always to the same list, so the record ends
                        // up with all collected UDFs. When the filtered list is empty, inv.Udfs is
                        // never assigned here.
                        udfs.Udf = _issueUDFs;
                        inv.Udfs = udfs;
                    }
                }
                else
                {
                    inv.Udfs = null;
                }

                // The same reference entries are applied to every row, so each record gets the
                // same reference selections and reports the same missing mandatory references.
                if (_RefEntries != null && _RefEntries.Count > 0)
                {
                    foreach (ReferenceEntry refEntry in _RefEntries)
                    {
                        Ref refItem = null;
                        if (refEntry != null)
                        {
                            // The first item source of an entry supplies the reference name and
                            // the mandatory flag. An entry with no sources adds nothing and no
                            // error.
                            refItem = refEntry._ItemSources.FirstOrDefault();
                        }
                        var refe = refEntry.SelectedRef;
                        if (refItem != null)
                        {
                            // A mandatory reference with no selection adds an error. An optional
                            // one with no selection is skipped. Any selection is copied as a
                            // name/value pair.
                            if (bool.TryParse(refItem._Mandatory, out bool isMandatory) && isMandatory)
                            {
                                if (refe != null)
                                {
                                    inv.Refs.Ref.Add(new IssueRef { _Name = refe._Name, _Value = refe._Value });
                                }
                                else
                                {
                                    Err = Err + " " + refItem._Name + " " + AppResources.IsRequired;
                                }
                            }
                            else
                            {
                                if (refe != null)
                                {
                                    inv.Refs.Ref.Add(new IssueRef { _Name = refe._Name, _Value = refe._Value });
                                }
                            }
                        }
                    }
                }

                // To Add Components
                if (_batchItem.Item != null && _batchItem.Item.Components != null &&
                    _batchItem.Item.Components.Component != null)
                {
                    var _componentsInv = new ComponentsInv();
                    List<ComponentInv> componentInvs = new List<ComponentInv>();

                    // Copies each component of a bundle item into a ComponentInv, taking the unit
                    // from the component's base unit.
                    foreach (Component component in _batchItem.Item.Components.Component)
                    {
                        var compInv = new ComponentInv();
                        compInv._Id = component._Id;
                        // As with the parent item, a missing component Id is replaced by a new
                        // Guid.
                        compInv.ItemID = component.Id ?? Guid.NewGuid();
                        compInv._Qty = component._Qty;
                        compInv._sdesc = component._sDesc;
                        compInv._ldesc = component._IDesc;
                        compInv._issue_uom = component._BaseUOM;
                        componentInvs.Add(compInv);
                    }
                    inv.Components = new ComponentsInv()
                    {
                        Component = componentInvs
                    };
                    isBundle = true;
                }
                issueInvs.Add(inv);
            }

            // The quantity check comes before the field check, so an all-zero batch shows only the
            // zero-quantity alert.
            if (TotalItemQTY == 0)
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleErrors,
                    AppResources.AllQtyZeroAlertMsg, AppResources.OkButtonTitle);
                return;
            }

            // Posting happens only when Err is empty. The alert shows the whole concatenated list
            // of missing fields in one message.
            if (!string.IsNullOrEmpty(Err))
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, Err,
                    AppResources.OkButtonTitle);
            }
            else
            {
                PostIssueItemData(issueInvs, isBundle);
            }
        }

        /// <summary>
        /// Same flow as PrepareDataIssueItem, but it builds ReturnInv records with _ReturnedBy,
        /// reads the UDF list from ReturnUdfDetails and ends in PostReturnItemData.
        /// </summary>
        async void PrepareDataReturnItem()
        {
            var _returnInvs = new List<ReturnInv>();
            var TotalItemQTY = 0;
            var isBundle = false;
            string Err = "";

            foreach (BatchListItem item in _batchItemList)
            {
                Err = "";
                var _batchItem = item.batchItem;

                var inv = new ReturnInv();
                var batchQty = item.getItemQuantity();
                var qty = Int32.TryParse(batchQty, out int batchItemQty) ? batchItemQty : 0;
                TotalItemQTY += qty;
                
                inv.ItemID = _batchItem?.Item?.ItemID ?? Guid.NewGuid();

                inv._ReturnedBy = userObj._UserName;
                inv._LocMnemonic = _configuration.DefaultLocation;
                inv._ItemID = _batchItem.Item._Id;
                inv._Itemshortdesc = _batchItem.Item._sDesc;
                inv._Itemlongdesc = _batchItem.Item._lDesc;
                inv._Issue_Uom = _batchItem.Item?.Locs?.Loc != null ? _batchItem.Item?.Locs?.Loc[0]._IssueUOM : _batchItem.Item._BaseUOM;
                inv._Qty = item.getItemQuantity();
                inv._Note = notes.Text;              
                inv.LocID = Settings.CurrentLocationID;
                inv.Bins = null;
                inv.Refs = new IssueRefs()
                {
                    Ref = new List<IssueRef>()
                };

                IssueUDFs udfs = new IssueUDFs();
                List<IssueUDF> _issueUDFs = new List<IssueUDF>();

                // To add UDF fields
                if (_configuration.ReturnUdfDetails != null)
                {
                    // As in the issue path, index i of this filtered list must line up with
                    // _udfViewList[i], since the values are read by position.
                    var _udfDictionary = _configuration.ReturnUdfDetails.UDF.Where(x => x._DataType.ToLower() == "string" ||
                                                                         x._DataType.ToLower() == "number" ||
                                                                         x._DataType.ToLower() == "integer" ||
                                                                         x._DataType.ToLower() == "multiselect")
                                                                         .ToList();

                    for (int i = 0; i < _udfDictionary.Count(); i++)
                    {
                        var item1 = _udfDictionary.ElementAt(i);
                        var s = item1._DataType.ToLower();
                        
                        if (new[] { "string", "number", "integer", "multiselect" }.Contains(s))
                        {
                            var _udf = new IssueUDF();
                            _udf._Name = item1._Name;

                            if (bool.TryParse(item1._IsReq, out bool isRequired))
                            {
                                _udf._Required = isRequired;
                            }
                            else
                            {
                                _udf._Required = false;
                            }

                            _udf._Type = s;

                            switch (item1._DataType.ToLower())
                            {
                                case "string":
                                case "number":
                                case "integer":
                                    _udf._Value = ((CustomEntry)_udfViewList[i].Children[1]).Text;
                                    break;
                                case "multiselect":
                                    if (((UDFEntry)_udfViewList[i].Children[1]).selectedUdfValues != null)
                                    {
                                        _udf._Value = ((UDFEntry)_udfViewList[i].Children[1]).selectedUdfValues;
                                    }
                                    else
                                    {
                                        _udf._Value = null;
                                    }
                                    break;
                                default:
                                    _udf._Value = null;
                                    break;
                            }

                            // Here the required check runs before the UDF is added to the list.
                            // The record's contents and error text are the same as in the issue
                            // path.
                            if (((Label)_udfViewList[i].Children[0]).Text.Contains("*") &&
                                string.IsNullOrEmpty(_udf._Value))
                            {
                                Err = Err + " " + _udf._Name + " " + AppResources.IsRequired;
                            }

                            _issueUDFs.Add(_udf);
                        }

                        udfs.Udf = _issueUDFs;
                        inv.Udfs = udfs;
                    }
                }
                else
                {
                    inv.Udfs = null;
                }

                if (_RefEntries != null && _RefEntries.Count > 0)
                {
                    foreach (ReferenceEntry refEntry in _RefEntries)
                    {
                        Ref refItem = null;
                        if (refEntry != null)
                        {
                            refItem = refEntry._ItemSources.FirstOrDefault();
                        }
                        var refe = refEntry.SelectedRef;
                        if (refItem != null)
                        {
                            if (bool.TryParse(refItem._Mandatory, out bool isMandatory) && isMandatory)
                            {
                                if (refe != null)
                                {
                                    inv.Refs.Ref.Add(new IssueRef { _Name = refe._Name, _Value = refe._Value });
                                }
                                else
                                {
                                    Err = Err + " " + refItem._Name + " " + AppResources.IsRequired;
                                }
                            }
                            else
                            {
                                if (refe != null)
                                {
                                    inv.Refs.Ref.Add(new IssueRef { _Name = refe._Name, _Value = refe._Value });
                                }
                            }
                        }
                    }
                }

                // To Add Components
                if (_batchItem.Item != null && _batchItem.Item.Components != null &&
                    _batchItem.Item.Components != null)
                {
                    var _componentsInv = new ComponentsInv();
                    List<ComponentInv> componentInvs = new List<ComponentInv>();

                    // Same mapping as the issue path: each component becomes a ComponentInv, and
                    // isBundle is set for the whole submission.
                    foreach (Component component in _batchItem.Item.Components.Component)
                    {
                        var compInv = new ComponentInv();
                        compInv._Id = component._Id;
                        compInv.ItemID = component.Id ?? Guid.NewGuid();
                        compInv._Qty = component._Qty;
                        compInv._sdesc = component._sDesc;
                        compInv._ldesc = component._IDesc;
                        compInv._issue_uom = component._BaseUOM;
                        componentInvs.Add(compInv);
                    }
                    inv.Components = new ComponentsInv()
                    {
                        Component = componentInvs
                    };
                    isBundle = true;
                }
                _returnInvs.Add(inv);
            }

            if (TotalItemQTY == 0)
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleErrors,
                    AppResources.AllQtyZeroAlertMsg, AppResources.OkButtonTitle);
                return;
            }
            if (!string.IsNullOrEmpty(Err))
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, Err,
                            AppResources.OkButtonTitle);
            }
            else
            {
                PostReturnItemData(_returnInvs, isBundle);
            }
        }

        /// <summary>
        /// Sends the issue records to DataManager in one batch call and updates quickScanView with
        /// the outcome. It is called without await, so the calling method returns before the post
        /// finishes.
        /// </summary>
        async void PostIssueItemData(List<IssueInv> inv, bool isBundle)
        {
            quickScanView.IsVisible = true;
            // The progress count shown is the number of entries in _configuration.BatchItems, not
            // the length of inv.
            quickScanView.ItemIssuing(AppResources.ItemsToBeIssued, _configuration.BatchItems.Count.ToString());
            var restClient = new RestClient<ResponseDetails>();
            // isBatch is true, so a transaction queued offline is stored as a batch. Success is
            // detected by comparing the status text with "OK".
            ResponseDetails responseDetails = await DataManager.Instance.Transaction<IssueInv>(TransactionType.Issue,
                _configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, inv, isBundle, isBatch: true);

            // Success means the response status text equals "OK", the name of HttpStatusCode.OK.
            // Any other text, or a null Status, takes the failure branch.
            if (responseDetails.ResponseMessage.Status?._Text == HttpStatusCode.OK.ToString())
            {
                quickScanView.ProcessTransactionResult(null, true, null, null, null, _configuration.BatchItems.Count);
                // After a successful send, any stored failed transaction is removed. It runs
                // before the batch is cleared, while the page state it checks still holds.
                await DeleteFailedTransaction();
                _configuration.BatchItems.Clear();
                // Leaves the success result on screen for two seconds before the overlay is hidden
                // and the page is popped.
                await Task.Delay(2000);
                quickScanView.IsVisible = false;
                if (Navigation.NavigationStack.Any())
                    await Navigation.PopAsync();
            }
            else
            {
                // On failure, the first server error message is shown on the overlay, and its back
                // button is wired to OnBackButtonPressedQuickScanView. With no error details the
                // user is sent straight to HomePage, and the batch is kept.
                if (responseDetails.ResponseMessage.Error.ErrorDetails != null &&
                    responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0)
                {
                    quickScanView.ProcessTransactionResult("", false, AppResources.DialogTitleError,
                        responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView);
                }
                else
                {
                    await _utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
        }

        /// <summary>
        /// Return counterpart of PostIssueItemData. It uses TransactionType.Return and the return
        /// progress text, and it follows the same rules for success, cleanup and errors.
        /// </summary>
        async void PostReturnItemData(List<ReturnInv> inv, bool isBundle)
        {
            quickScanView.IsVisible = true;
            quickScanView.ItemIssuing(AppResources.ItemsToBeRetruned, _configuration.BatchItems.Count.ToString());
            var restClient = new RestClient<ResponseDetails>();
            // isBatch is true, so a transaction queued offline is stored as a batch. Success is
            // detected by comparing the status text with "OK".
            ResponseDetails responseDetails = await DataManager.Instance.Transaction<ReturnInv>(TransactionType.Return,
                _configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, inv, isBundle, isBatch: true);

            if (responseDetails.ResponseMessage.Status?._Text == HttpStatusCode.OK.ToString())
            {
                quickScanView.ProcessTransactionResult(null, true, null, null, null, _configuration.BatchItems.Count);
                await DeleteFailedTransaction();
                _configuration.BatchItems.Clear();
                await Task.Delay(2000);
                quickScanView.IsVisible = false;
                if (Navigation.NavigationStack.Any())
                    await Navigation.PopAsync();
            }
            else
            {
                if (responseDetails.ResponseMessage.Error.ErrorDetails != null &&
                    responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0)
                {
                    quickScanView.ProcessTransactionResult("", false, AppResources.DialogTitleError,
                        responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView);
                }
                else
                {
                    await _utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
        }

        /// <summary>
        /// Back handler for the error overlay. It hides the overlay, drops the batch when any of
        /// _issueInv, _replenishInventory or _returnInv is set, and pops the page. The pop is
        /// started but not awaited.
        /// </summary>
        void OnBackButtonPressedQuickScanView(object sender, EventArgs args)
        {
            this.quickScanView.IsVisible = false;
            if (this._issueInv != null || _replenishInventory != null || _returnInv != null)
            {
                if (_configuration.BatchItems != null)
                {
                    _configuration.BatchItems.Clear();
                }
            }
            // Checks that the stack is not empty before popping, so PopAsync isn't called with
            // nothing to pop.
            if (this.Navigation.NavigationStack.Any())
                this.Navigation.PopAsync();
        }

        /// <summary>
        /// Chooses the back target. When one of the three transaction fields is set and a batch
        /// list exists, the batch is cleared and navigation returns to FailedTransactionPage.
        /// Otherwise it returns to OptionSearchPage.
        /// </summary>
        async Task HandleBackNavigation()
        {
            if ((this._issueInv != null || _replenishInventory != null || _returnInv != null) && _configuration.BatchItems != null)
            {
                _configuration.BatchItems.Clear();
                await _utility.PopToPage(Navigation, typeof(FailedTransactionPage));
            }
            else
            {
                await _utility.PopToPage(Navigation, typeof(OptionSearchPage));
            }
        }

        /// <summary>
        /// Removes the stored failed transaction only when one is recorded and the page holds an
        /// issue, return or replenish transaction. In every other case it does nothing.
        /// </summary>
        async Task DeleteFailedTransaction()
        {
            if (_configuration.currentFailedTransactionWithDetail != null)
            {
                if (_issueInv != null || _returnInv != null || _replenishInventory != null)
                {
                    await DataManager.Instance.RemoveFailedTransactionWithDetails(_configuration.currentFailedTransactionWithDetail);
                    // Cleared after removal, so a later successful post doesn't try to remove the
                    // same record again.
                    _configuration.currentFailedTransactionWithDetail = null;
                }
            }
        }
    }
}
