/*
 * Handles the item page's submit button and the work that follows it. When batch mode is on or a
 * transfer is being created, the item and its bundle components go into the shared batch list in
 * configuration instead of being sent. Otherwise an issue or return record is built from the form,
 * its user-defined fields, its references and its bundle components. If every required field is
 * filled, that record is posted through DataManager. The result is shown in quickScanView, a
 * stored failed transaction is deleted on success, and the page is then closed. Helpers refill the
 * form from a failed transaction and enable the issue-to controls when connectivity changes.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using QuasaLio;
using talrerio.im;
using talrerio.im.Entity;
using talrerio.im.DM;
using System.Net;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using talrerio.im.Helpers;
using talrerio.im.Controls;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Helpers;
namespace talrerio.im
{
    public partial class ItemDetails : BasePage
    {
        /// <summary>
        /// Picks one of three paths: adding to the batch, issuing, or returning. The issue and
        /// return paths follow the same rules and differ only in the record type, the user field
        /// (_IssueTo or _ReturnedBy), the UDF source in configuration and the post method.
        /// </summary>
        async void OnIsuueItemButtonPressed(Object sender, EventArgs e)
        {
            // Nothing is built or sent when ValidateQuantity reports false.
            if (!await ValidateQuantity())
            {
                return;
            }

            // Collects one " Name IsRequired" segment for each missing required UDF or mandatory
            // reference. For example, with UDF A and reference B both empty it becomes " A
            // <IsRequired> B <IsRequired>". Any non-empty text blocks the post and is shown as one
            // alert.
            var validationErrorMessage = "";
            // Becomes true only when a bundle components view exists. It is passed on to the
            // transaction call so bundle records are sent as such.
            var isBundles = false;

            // The transfer case goes through the batch path even when batch mode is off. Outside
            // it, the transactionType string decides: a match with IssueLabel issues, and anything
            // else is treated as a return.
            if ((Settings.BatchMode || configuration.TransactionType == TransactionType.CreateTransfer))
            {
               
                // Non-numeric quantity text becomes 0. For example, "5" gives 5 and "abc" gives 0.
                var batchItem = new BatchItem
                {
                    Item = item,
                    Qty = int.TryParse(Qty.Text, out int qty) ? qty : 0,
                    PreferredSupplier = null
                };

                // Stays null unless the same item is already in the batch. When set, it carries
                // that earlier entry's components so they can be merged with the new entry below.
                BatchItem tempBatchItem = null;

                // Only items that have components (bundles) need the merge preparation.
                if (item.Components != null && item.Components != null)
                {
                    BatchItem alreadyAddedCompItem = null;

                    if (configuration.BatchItems != null && configuration.BatchItems.GetBatchItems().Any())
                    {
                        // Matches on _Id and takes the first entry that matches.
                        alreadyAddedCompItem = configuration.BatchItems.GetBatchItems().Where(x => x.Item._Id == batchItem.Item._Id).FirstOrDefault();
                        if (alreadyAddedCompItem != null)
                        {
                            // The earlier components are put into a new Item with a new list,
                            // built from new Component(cm) for each one. This keeps the earlier
                            // entry's list object out of the merge input.
                            var ifItemNotPresentInList = new Item();
                            ifItemNotPresentInList.Components = new Components();
                            var list = new List<Component>();
                            foreach (Component cm in alreadyAddedCompItem.Item.Components.Component)
                            {
                                list.Add(new Component(cm));
                            }
                            ifItemNotPresentInList.Components.Component = list;
                            // Takes its quantity from the same parsed qty as batchItem.
                            tempBatchItem = new BatchItem
                            {
                                Item = ifItemNotPresentInList,
                                Qty = int.TryParse(Qty.Text, out int qty2) ? qty : 0,
                                PreferredSupplier = null
                            };
                        }
                    }

                }
                BatchItems batchItems;
                // The container is created on first use and stored in configuration, so later
                // pages and later submissions add to the same list.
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

                // Entries from batchItemsArr are appended to the shared list, except the one for
                // the current item, which was just added above.
                if (batchItemsArr?.Count > 0)
                {
                    foreach (BatchItem b in batchItemsArr.GetBatchItems())
                    {
                        if (b.Item != item)
                        {
                            batchItems.AddItem(b);
                        }
                    }
                }

                // batchItem.Item is this same item object, so the entry just added to the batch
                // takes on the components edited in the bundle view.
                if (item != null && item.Components != null && item.Components != null)
                {
                    //Parsing the _bundleMoreDetailsView.Components to item.Components
                    item.Components.Component = new List<Component>(_bundleMoreDetailsView.Components);

                    // The merge runs only when adding fresh from this page, not when editing an
                    // entry opened from the batch, and only if an earlier entry for the item was
                    // found.
                    if (!this.NavigateFromBatch && tempBatchItem != null)
                    {
                        batchItems.updateItemComponentsByAddingNewValue(batchItem, tempBatchItem);
                    }
                }

                // For transfers the success alert is followed by a pop back to the
                // TransferRequisition page.
                if (configuration.TransactionType == TransactionType.CreateTransfer)
                {
                    await ShowMessage(AppResources.AddToTransferSuccessMessage, AppResources.DialogTitleSuccess, AppResources.OkButtonTitle, async () =>
                        await utility.PopToPage(Navigation, typeof(QuasaLio.BusinessLayer.TransferRequisition)));
                }
                else
                {
                    // The callback runs after the alert closes. Because ShowMessage takes an
                    // Action, this async lambda is not awaited by ShowMessage.
                    await ShowMessage(this.NavigateFromBatch ? AppResources.UpdateBundleSuccessMessage : AppResources.AddToBatchSuccessMessage, AppResources.DialogTitleSuccess, AppResources.OkButtonTitle, async () =>
                        {
                            if (this.NavigateFromBatch)
                            {
                                // Editing an existing entry writes the new quantity back by its
                                // ID. Convert.ToInt32 throws FormatException on non-numeric text
                                // instead of falling back to 0.
                                if (this.selectedBatchItemID != null && configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                                {
                                    configuration.BatchItems.UpdateQuantity(this.selectedBatchItemID, Convert.ToInt32(Qty.Text));
                                }
                                await utility.PopToPage(Navigation, (typeof(OptionSearchPage)));
                            }
                            else
                            {
                              
                                if (item.Components != null && item.Components != null)
                                {
                                    // FindIndex returns -1 when the item is absent, and the >= 0
                                    // check below skips that case. The default components are
                                    // stored only the first time, so a later add does not
                                    // overwrite them.
                                    int itemIndex = configuration.BatchItems.GetBatchItems().FindIndex(x => x.Item._Id == item._Id);
                                    if (itemIndex >= 0 && configuration.BatchItems.GetBatchItems()[itemIndex].defaultComponents == null)
                                    {
                                        configuration.BatchItems.GetBatchItems()[itemIndex].defaultComponents = this.defaultComponents;
                                    }

                                }

                                // Pops only when there is a page on the stack.
                                if (Navigation.NavigationStack.Count > 0) await Navigation.PopAsync();
                            }
                        }
                    );
                }

            }
            else if (transactionType == AppResources.IssueLabel)
            {
                // The transaction API takes a list, and this path always sends exactly one record.
                var inv = new List<IssueInv>();

                // The issue UOM comes from the first location when Locs.Loc is present, and falls
                // back to the item's base UOM otherwise.
                IssueInv invObj = new IssueInv
                {
                    ItemID = item.ItemID,
                    _IssueTo = this.userObj._UserName,
                    _LocMnemonic = this.configuration.DefaultLocation,
                    _ItemID = ItemId.Text,
                    _Itemshortdesc = ShortDesc.Text,
                    _Itemlongdesc = LongDesc.Text,
                    _Issue_Uom = item?.Locs?.Loc != null ? (item.Locs.Loc[0])._IssueUOM : item._BaseUOM,
                    _Qty = Qty.Text,
                    _Note = notes.Text,
                    LocID = Settings.CurrentLocationID,
                    Bins = null,
                    Refs=new IssueRefs(){ Ref =new List<IssueRef>() }
                   
                };

                var IssueUdfs = new IssueUDFs();
                var lstIssueUdf = new List<IssueUDF>();

                // Without UDF configuration the record is sent with Udfs set to null.
                if (this.configuration.IssueUdfDetails != null)
                {
                    // Only the four supported types are kept, compared case-insensitively. The
                    // index i into this filtered list is also used as the index into _udfViewList,
                    // so the views must have been built in the same filtered order. In each view,
                    // Children[0] is the label and Children[1] is the input control.
                    List<UDF> LocalUdfTypes = this.configuration.IssueUdfDetails.UDF.Where(x => x._DataType.ToLower() == "string" || x._DataType.ToLower() == "number" || x._DataType.ToLower() == "integer" || x._DataType.ToLower() == "multiselect").ToList();
                    for (int i = 0; i < LocalUdfTypes.Count(); i++)
                    {
                        UDF IssueUdf = LocalUdfTypes.ElementAt(i);
                        string dataType = IssueUdf._DataType.ToLower();

                        // Re-checks the same four types the filter above kept.
                        if (new string[] { "string", "number", "integer", "multiselect" }.Contains(dataType))
                        {
                            IssueUDF _IssueUdf = new IssueUDF
                            {
                                _Name = IssueUdf._Name
                            };

                            bool IsRequired;
                            // bool.TryParse accepts "true" in any letter case. Empty or unparsable
                            // text leaves the field not required.
                            if (bool.TryParse(IssueUdf._IsReq, out IsRequired) && IsRequired)
                            {
                                _IssueUdf._Required = IsRequired;
                            }
                            else
                            {
                                _IssueUdf._Required = false;
                            }
                            // The type is stored lowercased. For example, "String" is sent as
                            // "string".
                            _IssueUdf._Type = dataType;
                            switch (dataType)
                            {
                                case "string":   
                                case "number":
                                case "integer":
                                    {
                                        // Number and integer values are sent as the raw entry
                                        // text, without any numeric parsing here.
                                        _IssueUdf._Value = ((CustomEntry)(_udfViewList[i].Children[1])).Text;
                                        break;
                                    }
                                case "multiselect":
                                    {
                                        // A multiselect with nothing selected is sent with a null
                                        // value.
                                        if (((UDFEntry)(_udfViewList[i].Children[1])).selectedUdfValues != null)
                                        {
                                            _IssueUdf._Value = ((UDFEntry)(_udfViewList[i].Children[1])).selectedUdfValues;
                                        }
                                        else
                                        {
                                            _IssueUdf._Value = null;
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        _IssueUdf._Value = null;
                                        break;
                                    }
                            }
                            lstIssueUdf.Add(_IssueUdf);
                            // Whether the error message is added depends on a '*' in the label
                            // text, not on _Required. A field marked required in _IsReq but shown
                            // without an asterisk is not reported.
                            if (((Label)(_udfViewList[i].Children[0])).Text.Contains("*") && string.IsNullOrEmpty(_IssueUdf._Value))
                            {
                                validationErrorMessage = validationErrorMessage + " " + _IssueUdf._Name + " " + AppResources.IsRequired;
                            }

                        }
                        // Reassigned on every pass with the same list object, so after the loop
                        // the record holds every UDF built. If no UDF passes the filter, Udfs
                        // keeps the value it had from the initializer.
                        IssueUdfs.Udf = lstIssueUdf;
                        invObj.Udfs = IssueUdfs;
                    }
                }else{
                    invObj.Udfs=null;
                }

                // For each reference entry, the first item source supplies the reference name and
                // its mandatory flag. An entry with no sources is skipped, even if something is
                // selected in it.
                if (this._RefEntries != null && _RefEntries.Count > 0)
                {
                    foreach (ReferenceEntry ent in this._RefEntries)
                    {
                        Ref refsrc = null;
                        if (ent != null && ent._ItemSources.Count > 0)
                        {
                            refsrc = ent._ItemSources[0];
                        }
                        Ref selRef = ent.SelectedRef;
                        if (refsrc != null)
                        {
                            bool ismand;
                            // A selected reference is added whether or not it is mandatory. The
                            // mandatory flag only decides whether a missing selection adds an
                            // error.
                            if (bool.TryParse(refsrc._Mandatory, out ismand) && ismand)
                            {
                                if (selRef != null)
                                {
                                    invObj.Refs.Ref.Add(new IssueRef
                                    {
                                        _Name = selRef._Name,
                                        _Value = selRef._Value
                                    });
                                }
                                else
                                {
                                    validationErrorMessage = validationErrorMessage + " " + refsrc._Name + " " + AppResources.IsRequired;
                                }
                            }
                            else
                            {
                                if (selRef != null)
                                {
                                    invObj.Refs.Ref.Add(new IssueRef
                                    {
                                        _Name = selRef._Name,
                                        _Value = selRef._Value
                                    });
                                }
                            }
                        }
                    }
                }


                // Inside this loop, item is the component, not the page's item field. A component
                // without an Id gets a new Guid.
                if (_bundleMoreDetailsView != null)
                {
                    var componentInvList = new List<ComponentInv>();
                    foreach (Component item in _bundleMoreDetailsView.Components)
                    {
                        ComponentInv Cm = new ComponentInv
                        {
                            _Id = item._Id,
                            _Qty = item._Qty,
                            _sdesc = item._sDesc,
                            _ldesc = item._IDesc,
                            _issue_uom = item._BaseUOM,
                            ItemID = item.Id ?? Guid.NewGuid()
                        };
                        componentInvList.Add(Cm);
                    }
                    invObj.Components = new ComponentsInv { Component = componentInvList };
                    isBundles = true;
                }
                inv.Add(invObj);
                // Posting is not awaited, because PostIssueItemData is async void. The handler
                // finishes while the request is still running.
                if (!string.IsNullOrEmpty(validationErrorMessage))
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, validationErrorMessage, AppResources.OkButtonTitle);
                }
                else
                {
                    this.PostIssueItemData(inv, isBundles);
                }


            }
            else
            {
                // The return record mirrors the issue record, with the user stored as _ReturnedBy.
                var inv = new List<ReturnInv>();

                ReturnInv invObj = new ReturnInv
                {
                    ItemID = item.ItemID,
                    _ReturnedBy = this.userObj._UserName,
                    _LocMnemonic = this.configuration.DefaultLocation,
                    _ItemID = ItemId.Text,
                    _Itemshortdesc = ShortDesc.Text,
                    _Itemlongdesc = LongDesc.Text,
                    _Issue_Uom = item?.Locs?.Loc != null ? (item.Locs.Loc[0])._IssueUOM : item._BaseUOM,
                    _Qty = Qty.Text,
                    _Note = notes.Text,
                    LocID = Settings.CurrentLocationID,
                    Bins = null,
                    Refs = new IssueRefs() { Ref = new List<IssueRef>() }

                };

                var IssueUdfs = new IssueUDFs();
                var lstIssueUdf = new List<IssueUDF>();

                // Uses ReturnUdfDetails and follows the same filtering, index pairing with
                // _udfViewList and asterisk rule as the issue path.
                if (this.configuration.ReturnUdfDetails != null)
                {
                    List<UDF> LocalUdfTypes = this.configuration.ReturnUdfDetails.UDF.Where(x => x._DataType.ToLower() == "string" || x._DataType.ToLower() == "number" || x._DataType.ToLower() == "integer" || x._DataType.ToLower() == "multiselect").ToList();
                    for (int i = 0; i < LocalUdfTypes.Count(); i++)
                    {
                        UDF IssueUdf = LocalUdfTypes.ElementAt(i);
                        string dataType = IssueUdf._DataType.ToLower();

                        if (new string[] { "string",  "number", "integer", "multiselect" }.Contains(dataType))
                        {
                            IssueUDF _IssueUdf = new IssueUDF
                            {
                                _Name = IssueUdf._Name
                            };

                            bool IsRequired;
                            // The same case-insensitive bool.TryParse rule applies: anything
                            // unparsable means not required.
                            if (bool.TryParse(IssueUdf._IsReq, out IsRequired) && IsRequired)
                            {
                                _IssueUdf._Required = IsRequired;
                            }
                            else
                            {
                                _IssueUdf._Required = false;
                            }

                           
                            _IssueUdf._Type = dataType;

                            switch (dataType)
                            {
                                case "string":
                                case "number":
                                case "integer":
                                    {
                                        _IssueUdf._Value = ((CustomEntry)(_udfViewList[i].Children[1])).Text;
                                        break;
                                    }
                                case "multiselect":
                                    {
                                        if (((UDFEntry)(_udfViewList[i].Children[1])).selectedUdfValues != null)
                                        {
                                            _IssueUdf._Value = ((UDFEntry)(_udfViewList[i].Children[1])).selectedUdfValues;
                                        }
                                        else
                                        {
                                            _IssueUdf._Value = null;
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        _IssueUdf._Value = null;
                                        break;
                                    }
                            }
                            lstIssueUdf.Add(_IssueUdf);
                            // As in the issue path, only a '*' in the label makes an empty value
                            // an error.
                            if (((Label)(_udfViewList[i].Children[0])).Text.Contains("*") && string.IsNullOrEmpty(_IssueUdf._Value))
                            {
                                validationErrorMessage = validationErrorMessage + " " + _IssueUdf._Name + " " + AppResources.IsRequired;
                            }
                        }
                        IssueUdfs.Udf = lstIssueUdf;
                        invObj.Udfs = IssueUdfs;
                    }
                }else{
                    invObj.Udfs=null;
                }

                // References follow the same first-source, mandatory-flag rules as the issue path.
                if (this._RefEntries != null && _RefEntries.Count > 0)
                {
                    foreach (ReferenceEntry ent in this._RefEntries)
                    {
                        Ref refsrc = null;
                        if (ent != null && ent._ItemSources.Count > 0)
                        {
                            refsrc = ent._ItemSources[0];
                        }
                        Ref selRef = ent.SelectedRef;
                        if (refsrc != null)
                        {
                            bool ismand;
                            if (bool.TryParse(refsrc._Mandatory, out ismand) && ismand)
                            {
                                if (selRef != null)
                                {
                                    invObj.Refs.Ref.Add(new IssueRef
                                    {
                                        _Name = selRef._Name,
                                        _Value = selRef._Value
                                    });
                                }
                                else
                                {
                                    validationErrorMessage = validationErrorMessage + " " + refsrc._Name + " " + AppResources.IsRequired;
                                }
                            }
                            else
                            {
                                if (selRef != null)
                                {
                                    invObj.Refs.Ref.Add(new IssueRef
                                    {
                                        _Name = selRef._Name,
                                        _Value = selRef._Value
                                    });
                                }
                            }
                        }
                    }
                }

                // Bundle components are mapped the same way, with a new Guid for a component that
                // has no Id.
                if (_bundleMoreDetailsView != null)
                {
                    var componentInvList = new List<ComponentInv>();
                    foreach (Component item in _bundleMoreDetailsView.Components)
                    {
                        ComponentInv Cm = new ComponentInv
                        {
                            _Id = item._Id,
                            _Qty = item._Qty,
                            _sdesc = item._sDesc,
                            _ldesc = item._IDesc,
                            _issue_uom = item._BaseUOM,
                            ItemID = item.Id ?? Guid.NewGuid()
                        };
                        componentInvList.Add(Cm);
                    }
                    invObj.Components = new ComponentsInv { Component = componentInvList };
                    isBundles = true;
                }
                inv.Add(invObj);
                if (!string.IsNullOrEmpty(validationErrorMessage))
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, validationErrorMessage, AppResources.OkButtonTitle);
                }
                else
                {
                    // This call is fire-and-forget, as on the issue path.
                    this.PostReturnItemData(inv, isBundles);
                }
            }

        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        private static Items GetItemList(Items itemList)
        {         
            return itemList;
        }

        /// <summary>
        /// Shows progress in quickScanView, then sends the one-record list as an Issue transaction.
        /// The request is treated as successful only when the status text equals "OK", which is
        /// HttpStatusCode.OK.ToString().
        /// </summary>
        async void PostIssueItemData(List<IssueInv> inv, bool isBundle)
        {
            this.quickScanView.IsVisible = true;
            this.quickScanView.ItemIssuing(ItemId.Text, Qty.Text);

            ResponseDetails _response = await DataManager.Instance.Transaction<IssueInv>(TransactionType.Issue, this.configuration.CurrentCompany, this.configuration.Token, this.configuration.AppEndPoint, inv, isBundle, false);

            // A missing response or missing status skips the success branch and goes to the error
            // handling below.
            if (_response?.ResponseMessage.Status != null)
            {
                if (_response.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
                {
                    // Non-numeric quantity text is reported as 0 in the success view.
                    int qty = int.TryParse(Qty.Text, out int qty1) ? qty1 : 0;
                    quickScanView.ProcessTransactionResult(item._Id, true, null, null, null, qty, null, true);
                    // The stored failed-transaction record is removed only after a confirmed
                    // success.
                    await DeleteFailedTransaction();
                    this.isBackReload = true;
                    // The success view stays visible for 2 seconds before the page is removed. The
                    // return path waits 5 seconds.
                    await Task.Delay(2000);
                    this.quickScanView.IsVisible = false;
                    await this.removeItemDetailPageAsync();
                    return;
                }
            }

            // The first server error message is shown with a back handler. With no response or no
            // error details, the user is taken straight to the home page.
            if (_response?.ResponseMessage.Error.ErrorDetails != null && _response.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0)
            {
                quickScanView.ProcessTransactionResult(item._Id, false, AppResources.DialogTitleError, _response.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView, 0, null, true);
            }
            else
            {
                await utility.PopToPage(Navigation, typeof(HomePage));
            }
            // Reached only on failure. It clears the reload flag that success would have set.
            this.isBackReload = false;
        }

        /// <summary>
        /// Mirrors PostIssueItemData for a Return transaction, with a longer success pause.
        /// </summary>
        async void PostReturnItemData(List<ReturnInv> inv, bool isBundle)
        {
            this.quickScanView.IsVisible = true;
            this.quickScanView.ItemIssuing(ItemId.Text, Qty.Text);

            ResponseDetails _response = await DataManager.Instance.Transaction<ReturnInv>(TransactionType.Return, this.configuration.CurrentCompany, this.configuration.Token, this.configuration.AppEndPoint, inv, isBundle, false);

            if (_response?.ResponseMessage.Status != null)
            {
                if (_response.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
                {
                    int qty = int.TryParse(Qty.Text, out int qty1) ? qty1 : 0;
                    quickScanView.ProcessTransactionResult(item._Id, true, null, null, null, qty, null, true);
                    await DeleteFailedTransaction();
                    this.isBackReload = true;
                    // Keeps the return success view up for 5 seconds before closing the page.
                    await Task.Delay(5000);
                    this.quickScanView.IsVisible = false;
                    await this.removeItemDetailPageAsync();
                    return;
                }
            }

            // Without error details, or without any response, the user is sent straight to the
            // home page.
            if (_response?.ResponseMessage.Error.ErrorDetails != null && _response.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0)
            {
                quickScanView.ProcessTransactionResult(item._Id, false, AppResources.DialogTitleError,
                                                                          _response.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView, 0, null, true);
            }
            else
            {
                await utility.PopToPage(Navigation, typeof(HomePage));
            }

            // Like the issue path, a failure leaves isBackReload false.
            this.isBackReload = false;
        }

        /// <summary>
        /// Handler given to the error view. It hides the overlay and removes the item page.
        /// </summary>
        private async void OnBackButtonPressedQuickScanView(Object sender, System.EventArgs args)
        {
            this.quickScanView.IsVisible = false;
            await this.removeItemDetailPageAsync();
        }


        /// <summary>
        /// Waits for the alert to close, then runs the callback if one was given. The callback's
        /// own work is not awaited.
        /// </summary>
        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            await CustomAlertManager.Instance.DisplayAlert(title, message, buttonText);
            afterHideCallback?.Invoke();
        }

        /// <summary>
        /// Deletes the stored failed transaction only when this page was opened to retry one,
        /// meaning _issueInv or _returnInv is set. Clearing the reference afterwards makes a second
        /// call do nothing.
        /// </summary>
        private async Task DeleteFailedTransaction()
        {
            if (configuration.currentFailedTransactionWithDetail != null)
            {
                var transaction = configuration.currentFailedTransactionWithDetail;
         
                if (_issueInv != null || _returnInv != null)
                {
                    await DataManager.Instance.RemoveFailedTransactionWithDetails(transaction);
                    configuration.currentFailedTransactionWithDetail = null;
                }
            }
        }

        /// <summary>
        /// Refills the form from a failed transaction. Issue uses _issueInv, and every other type
        /// except RecentTransactions uses _returnInv. A null note becomes an empty string.
        /// </summary>
        private void BindGlobalFailedTransactionDetails()
        {
            if (configuration.TransactionType == TransactionType.Issue)
            {
                if (_issueInv != null)
                {
                    Qty.Text = _issueInv._Qty;
                    if (notes != null)
                    {
                        notes.Text = _issueInv._Note != null ? _issueInv._Note : "";
                    }

                    IssueTo.Text = _issueInv._IssueTo;
                }
            }
            else if (configuration.TransactionType != TransactionType.RecentTransactions)
            {
                if (_returnInv != null)
                {
                    Qty.Text = _returnInv._Qty;
                    if (notes != null)
                    {
                        notes.Text = _returnInv._Note != null ? _returnInv._Note : "";
                    }
                    IssueTo.Text = _returnInv._ReturnedBy;
                }
            }
        }

        /// <summary>
        /// Finds a saved UDF by exact, case-sensitive name, returning the first match or null. Any
        /// type other than Issue reads from the return record.
        /// </summary>
        private IssueUDF GetFailedTransactionDetailsForUDF(String udfName)
        {
            if (configuration.TransactionType.Equals(TransactionType.Issue))
            {
                if (_issueInv != null && _issueInv.Udfs != null)
                {
                    return _issueInv.Udfs.Udf.Find(x => x._Name.Equals(udfName));
                }
            }
            else if (_returnInv != null && _returnInv.Udfs != null)
            {
                return _returnInv.Udfs.Udf.Find(x => x._Name.Equals(udfName));
            }
            return null;
        }

        /// <summary>
        /// A page opened for a failed transaction goes back to FailedTransactionPage. Otherwise a
        /// single page is popped, and only when the stack is not empty.
        /// </summary>
        private async Task HandleBackNavigation(Type targetPage)
        {
            if (this._issueInv != null || this._returnInv != null)
            {
                await this.utility.PopToPage(this.Navigation, typeof(FailedTransactionPage));
            }
            else
            {
                if (Navigation.NavigationStack.Count > 0) await Navigation.PopAsync();
            }
        }

        #region IInternetConnectionListener Implementation

        /// <summary>
        /// enableIssueToLayout reads the current connectivity itself, so the connect and disconnect
        /// handlers run the same check. Each handler also passes the connection state to the
        /// more-details view when it exists.
        /// </summary>
        public override void OnInternetConnected()
        {
            base.OnInternetConnected();
            enableIssueToLayout();
            if (this._moreDetailsView != null)
            {
                this._moreDetailsView.isInternetConnected = true;
            }
        }

        /// <summary>
        /// Marks the more-details view as offline after re-evaluating the issue-to controls.
        /// </summary>
        public override void OnInternetDisconnected()
        {
            base.OnInternetDisconnected();
            enableIssueToLayout();
            if (this._moreDetailsView != null)
            {
                this._moreDetailsView.isInternetConnected = false;
            }
        }



        /// <summary>
        /// Does nothing until both the layout and the button exist. The issue-to field is enabled
        /// only when there is internet and CanIssueTo allows it; otherwise it is dimmed to half
        /// opacity and disabled along with its button.
        /// </summary>
        private void enableIssueToLayout()
        {
            if (issueToLayout != null && IssueToButton != null)
            {
                if (utility.IsConnectedToInternet() && utility.CanIssueTo())
                {
                    IssueTo.Opacity = 1.0;
                    IssueTo.IsEnabled = true;
                    IssueToButton.IsEnabled = true;
                }
                else
                {
                    IssueTo.Opacity = 0.5;
                    IssueTo.IsEnabled = false;
                    IssueToButton.IsEnabled = false;
                }
            }
        }

        #endregion

    }

}
