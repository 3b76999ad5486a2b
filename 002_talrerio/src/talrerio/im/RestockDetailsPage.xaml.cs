/*
 * Shows one item's stock details and its bins so a supplemental restock quantity can be entered
 * per bin, then posts the result. The constructor builds the UDF input rows first, then the bin
 * rows, notes editor and more-details view; when `cycleCountInvs` is passed in, bin quantities,
 * notes and UDF values are prefilled from it. Pressing complete turns each bin with a whole-number
 * quantity into a `CycleCountInv` carrying the notes and UDF values. Those are sent as one
 * `SupplementalRestock` transaction, and the quick-scan overlay reports the outcome before
 * navigating back. UDF fields can also be filled by barcode: the tapped field is remembered in
 * `mUDFNameScan`/`mUDFDataType` until `OnUDFScanFinished` writes the scanned text into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Controls;
using System.Net.Http;
using Plugin.RestClient;
using System.Net.Http.Headers;
using talrerio.im.DM;
using Newtonsoft.Json;
using QuasaLio;
using System.Net;
using Plugin.Permissions.Abstractions;
using Plugin.Settings.Abstractions;
using Plugin.Settings;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestockDetails : BasePage
    { 
        /// <summary>
        /// Steps run in this order for a reason. `_configuration` is set before `ShowRestockUDFs`
        /// reads it. `ShowRestockUDFs` runs before `BindItemDetails`, so the UDF rows sit above the
        /// bin rows in `stackContainer`, and `_udfViewList` already exists when `BindItemDetails`
        /// hides it for an item with no bins. `itemDetails` has a null default, but
        /// `BindItemDetails` dereferences it at once.
        /// </summary>
        public RestockDetails(Item itemDetails = null, string titleText = null, List<CycleCountInv> cycleCountInvs = null)
        {
            InitializeComponent();
            _titleText = titleText;
            this.cycleCountInvs = cycleCountInvs;
            _itemDetails = itemDetails;
            setQuickScanView(quickScanView);
            pageHeader.GetAppHeader().HeaderSetter(AppResources.RestockDetailsTitle, OnBackButtonClicked, OnHomeButtonClicked, null, true, false, true);
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            SetPageHeader(pageHeader, false);
            // The location picker only shows the current location on this page; it can't be opened
            // or changed.
            pageHeader.GetLocationPicker().PickerEnabled = false;
            pageHeader.GetLocationPicker().DropDownImageVisible = false;
            _configuration = Helpers.ConfigurationManager.Instance.Configuration;
            ShowRestockUDFs();
            BindItemDetails(itemDetails);
            BindLocationDetails();
            BindingContext = this;
        }

        /// <summary>
        /// Cached from the shared `ConfigurationManager`, so writes such as clearing
        /// `currentFailedTransactionWithDetail` are seen by other users of that object.
        /// </summary>
        private Configuration _configuration;

        public string ItemId { get; set; }

        public string ItemShortDesc { get; set; }

        public string ItemLongDesc { get; set; }


        /// <summary>
        /// Created in `BindItemDetails` only when at least one bin was bound; otherwise the
        /// complete button is disabled and this stays null.
        /// </summary>
        Editor _notes;
        Item _itemDetails;
        string _titleText;
        MoreDetails _moreDetails;
        MoreDetailsView _moreDetailsView;
        /// <summary>
        /// Entries from an earlier failed restock used to prefill the page; matched to bins by
        /// `_Map` and to UDFs by name. Null for a fresh restock.
        /// </summary>
        List<CycleCountInv> cycleCountInvs;
        /// <summary>
        /// One row per bin that has a non-empty map, in the order `BindItemDetails` added them;
        /// `OnCompleteRestockBtnPressed` reads quantities back from these.
        /// </summary>
        List<BinDetailsListItem> _binDetailsItemList = new List<BinDetailsListItem>();
        Utility.Common _utility = new Utility.Common();
        public ItemSearchPage _itemSearchPage;
        /// <summary>
        /// Set after a successful post, so closing the result overlay later still refreshes the
        /// search page's local data.
        /// </summary>
        public bool isBackReload = false;
        /// <summary>
        /// One layout per UDF of type string, number, integer or multiselect, in configuration
        /// order. Child 0 is the name label and child 1 is the input; `AddRestockUDfs` reads them
        /// by those positions.
        /// </summary>
        List<StackLayout> _udfViewList;
        PostTransferReq _postTransReq;
        UDFs udfs = new UDFs();
        /// <summary>
        /// Collects "required" errors from `AddRestockUDfs`; emptied at the start of each call to
        /// it, and checked after all bins are built.
        /// </summary>
        string message = "";
        /// <summary>
        /// The tag and lower-case data type of the UDF whose scan button was tapped last;
        /// `OnUDFScanFinished` uses them to find the field to fill.
        /// </summary>
        public string mUDFNameScan = "";
        public string mUDFDataType = "";
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Leaves for the home page if restocking isn't allowed now; the label checks below
            // still run afterwards.
            if (!_utility.CanRestock())
            {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
            if(ShortDesc!=null)
                ShortDesc.ShortDescLabel.checkLineCount();
            if (LongDesc != null)
                LongDesc.LongDescLabel.checkLineCount();
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Flags the description labels after a size change (for example rotation) so they can
            // re-measure; empty labels are left alone.
            if (!String.IsNullOrEmpty(ShortDesc.CustomLabelName.Text))
            {
                ShortDesc.CustomLabelName.OrientationChanged = true;
            }
            if (!String.IsNullOrEmpty(LongDesc.LongDescLabel.Text))
            {
                LongDesc.LongDescLabel.OrientationChanged = true;
            }
        }

        /// <summary>
        /// Asks before discarding edits; on accept, navigation receives the same prefill list the
        /// page was opened with.
        /// </summary>
        async void OnBackButtonClicked(object sender, EventArgs args)
        {
            if (await Helpers.CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseEditsWarningMessage, AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText))
            {
                await HandleBackNavigation(cycleCountInvs);
            }

        }

        async void OnHomeButtonClicked(object sender, EventArgs args)
        {
            if (await Helpers.CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseEditsHomeWarningMessage, AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText))
            {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
        }

        /// <summary>
        /// Builds one `CycleCountInv` per bin whose quantity text parses as an integer and skips
        /// the rest. For example, bins holding "5", "" and "3" give two entries with `_Qty` 5 and
        /// 3. Every entry carries the same notes, user and location, plus its own map and bin id.
        /// </summary>
        private async void OnCompleteRestockBtnPressed(object sender, EventArgs args)
        {
            List<CycleCountInv> cycleCountInv = new List<CycleCountInv>();
            foreach (BinDetailsListItem bin in _binDetailsItemList )
            {
                if(int.TryParse(bin.GetItemQty(), out int qty))
                { 
                    CycleCountInv restockInv = new CycleCountInv();
                    restockInv._Note = _notes.Text;
                    restockInv.ItemID = this._itemDetails.ItemID;
                    // Two location fields are filled: the mnemonic comes from the configured
                    // default location and the id from the current-location setting.
                    restockInv._LocMnemonic = _configuration.DefaultLocation;
                    restockInv._ItemID = ItemId;
                    restockInv._Qty = qty;
                    restockInv._UserName = _configuration.UserDetails._UserName;
                    restockInv._Map = bin.Map;
                    restockInv.BinID = bin.BinID;
                    restockInv.LocID = Settings.CurrentLocationID;
                    // Nested collections are cleared here; `AddRestockUDfs` then sets `Udfs` again
                    // when UDFs are configured.
                    restockInv.Bins = null;
                    restockInv.Refs = null;
                    restockInv.Udfs = null;
                    AddRestockUDfs(restockInv);
                    cycleCountInv.Add(restockInv);
                }
                else
                {
                    App.LoggingService.Debug("Invalid qty encountered , ignoring", 152, "OnCompleteRestockBtnPressed");
                }
            }

            // Check for any error.
            if(!String.IsNullOrEmpty(message))
            {
                // A missing required UDF stops the post even when valid quantities were entered.
                await Helpers.CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, message, AppResources.OkButtonTitle);
                return;
            }

            // Reached when no bin had a parseable quantity, for example when every field was
            // empty.
            if (cycleCountInv.Count < 1)
            {
                App.LoggingService.Debug("No valid restock field found", 164, "OnCompleteRestockBtnPressed");
                await Helpers.CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.RestockInvalidInputDialogMsg, AppResources.OkButtonTitle);
                return;
            }
            await PostCompleteRestockData(cycleCountInv);
        }
        void OnDetailsButtonClicked(object sender, System.EventArgs e)
        {
            // Marks the Details tab as active by swapping the two tab colours and shows its view
            // instead of the more-details view.
            detailsButton.BackgroundColor = Color.FromHex("#2F82B2");
            moreDetailsButton.BackgroundColor = Color.FromHex("#323A45");
            detailsView.IsVisible = true;
            _moreDetailsView.IsVisible = false;
        }

        void OnMoreDetailsButtonClicked(object sender, System.EventArgs e)
        {
            detailsButton.BackgroundColor = Color.FromHex("#323A45");
            moreDetailsButton.BackgroundColor = Color.FromHex("#2F82B2");
            detailsView.IsVisible = false;
            _moreDetailsView.IsVisible = true;
            // Re-runs the line-count check on the more-details description labels now that the
            // view is visible.
            _moreDetailsView.longDescHyperlinkExpandable.LongDescLabel.checkLineCount();
            _moreDetailsView.shortDesc.ShortDescLabel.checkLineCount();
        }

        /// <summary>
        /// Copies item and location values into the header labels and into `_moreDetails`. It then
        /// adds one bin row per mapped bin at the default location, then the notes editor, and
        /// finally places the more-details view.
        /// </summary>
        private void BindItemDetails(Item item)
        {
            CycleCountInv cycleCountInv = null;
            _moreDetails = new MoreDetails();
            ItemId = item._Id;
            ItemShortDesc = item._sDesc;
            ShortDesc.CustomLabelName.Text = ItemShortDesc;
            _moreDetails.ItemId = ItemId;
            _moreDetails.ItemShortDesc = ItemShortDesc;
            // The long description is shown only when it adds something; if it is empty or the
            // same as the short one, the label is blanked.
            if (!string.IsNullOrEmpty(item._lDesc) && !item._lDesc.Equals(item._sDesc))
            {
                ItemLongDesc = item._lDesc;
                LongDesc.LongDescLabel.Text = ItemLongDesc;
            }
            else
            {
                ItemLongDesc = "";
                LongDesc.LongDescLabel.Text = "";
            }

            _moreDetails.ItemLongDesc = ItemLongDesc;
            _moreDetails.Attachments = item.Attachments;
            if (!string.IsNullOrEmpty(item._ImageUrl))
            {
                itemImage.Source = item._ImageUrl;
            }



            // Stock figures come from the item's entry for the configured default location; if
            // there is none, no bins are bound and the page shows the "not assigned" message.
            var itemLoc = _utility.GetLoc(item, _configuration.DefaultLocation); 
            if (itemLoc != null)

            {

                _moreDetails.Min = _utility.ConvertInt(itemLoc._Min);
                _moreDetails.Max = _utility.ConvertInt(itemLoc._Max);

                // A critical level that doesn't parse as an integer is shown as 0.
                if (Int32.TryParse(itemLoc._Crit, out int value))
                {
                    _moreDetails.Critical = value;
                }
                else
                {
                    _moreDetails.Critical = 0;
                }

                _moreDetails.Roq = _utility.ConvertInt(itemLoc._ROQ);
                _moreDetails.Qoh = _utility.ConvertInt(itemLoc._QOH);
                _moreDetails.Uom = _utility.ConvertInt(itemLoc._UOMConvFactor);
                _moreDetails.Prq = _utility.ConvertInt(itemLoc._PRestockQ);
                _moreDetails.Ptiq = _utility.ConvertInt(itemLoc._PXferInQ);
                _moreDetails.Piq = _utility.ConvertInt(itemLoc._PIssueQ);
                _moreDetails.Ptoq = _utility.ConvertInt(itemLoc._PXferOutQ);
                _moreDetails.IssueUom = itemLoc._IssueUOM;
                _moreDetails.ReplMethod = itemLoc._ReplMethod;
                _moreDetails.Blocked = itemLoc._Blocked?AppResources.BlockedYes:AppResources.BlockedNo;
                _moreDetails.EnableAutoRepl = itemLoc._AutoReplenish?AppResources.BlockedYes:AppResources.BlockedNo;
                if (itemLoc.Bins != null && itemLoc.Bins.Bin != null)
                {
                    // Row index: it counts only bins with a map, so skipped bins leave no gap.
                    int j = 0;
                    foreach (Bin bin in itemLoc.Bins.Bin)
                    {
                        string strMap = bin._Map;
                        int binQty;
                        if (!string.IsNullOrEmpty(strMap))
                        {
                            // Both branches take the bin's QOH unchanged; a zero conversion factor
                            // only adds a debug log entry.
                            if (_utility.ConvertInt(itemLoc._UOMConvFactor) != 0)
                            {
                                binQty = bin._QOH;
                            }
                            else
                            {
                                App.LoggingService.Debug("UOM Conversion factor value 0",258,"BindItemDetails");
                                binQty = bin._QOH;
                            }
                            var binDetailItem = new BinDetailsListItem(bin.BinID,strMap, binQty, _moreDetails.IssueUom, _configuration.TransactionType, j++);

                            // Prefills the quantity from a previous entry with the same map.
                            // `cycleCountInv` is reassigned for every mapped bin, so afterwards it
                            // holds the match for the last such bin, or null; that value seeds the
                            // notes below.
                            if (cycleCountInvs != null && cycleCountInvs.Count > 0)
                            {
                                cycleCountInv = cycleCountInvs.Find(x => x._Map.Equals(strMap));
                                if(cycleCountInv!=null)
                                {
                                    binDetailItem.UpdateQty(cycleCountInv._Qty);
                                }
                            }
                            _binDetailsItemList.Add(binDetailItem);
                            stackContainer.Children.Add(binDetailItem);
                        }
                        else
                        {
                            App.LoggingService.Debug("Invalid value of Map: " + bin._Map, 279, "BindItemDetails");
                        }
                    }
                }
                else
                {
                    App.LoggingService.Debug("No bin received for location " + itemLoc._Mnemonic, 285, "BindItemDetails");
                }
            }
            if (_binDetailsItemList.Count() == 0)
            {
                //No Bin Assigned.
                binNotAssignedMsg.Text = AppResources.ItemNotAssignedBin;
                // With no bins there is nothing to restock, so completion, the more-details tab
                // and the UDF rows are switched off.
                binNotAssignedDesc.Text = AppResources.ItemNotAssignedBinDesc;
                binNotAssignedDesc.IsVisible = true;
                binNotAssignedMsg.IsVisible = true;
                btnCompleteRestock.IsEnabled = false;
                moreDetailsButton.IsEnabled = false;

                if(_udfViewList!= null)
                {
                    foreach (var grp in _udfViewList)
                    {
                        grp.IsVisible = false;
                    }
                }
            }
            else if (_binDetailsItemList.Count() > 1)
            {
                // show multiple bins message
                ignoreItemMsg.Text = AppResources.MultipleBinsInfoMsg;
                // For more than one bin, an info message is shown; each bin still gets its own
                // entry on completion.
                ignoreItemMsg.IsVisible = true;
            }
            // The notes editor is added only when bins exist, below the bin rows, and is prefilled
            // from the last matching previous entry.
            if(_binDetailsItemList.Count()>0)
            {
                _notes = new Editor { Style = (Style)Resources["Editor"] };
                _notes.HeightRequest = 80;
                _notes.TextColor = Color.FromHex("#000000");
                _notes.BackgroundColor = Color.White;
                if (cycleCountInv != null)
                {
                    _notes.Text = cycleCountInv._Note;
                }
                stackContainer.Children.Add(new StackLayout
                {
                    Children =
                {
                   new Label
					{
						Text = AppResources.TransactionNotes,
						Style = (Style)Resources["label"],
                       FontFamily=Application.Current.Resources["BoldFont"] as OnPlatform<string>
					},
                    _notes,
                    new BoxView
                    {
                        HeightRequest =1,
                        BackgroundColor = Color.FromHex("#CDCDCD"),
                        Margin = 5,
                    }
                }
                });
            }

            // The more-details view starts out as a sibling of the details view: it fills the
            // parent's width, starts at the top and is 92 units shorter than the parent.
            _moreDetailsView = new MoreDetailsView(_moreDetails, _configuration.TransactionType);
            parentContainer.Children.Add(_moreDetailsView, null, Constraint.RelativeToParent((parent) => 0), 
                Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height - 92; }));
        }

        private void BindLocationDetails()
        {
            if (_configuration.LocationList != null)
            {
                int defaultIndex = _configuration.LocationList.FindIndex(x => x._Mnemonic == this._configuration.DefaultLocation);

                if (defaultIndex >= 0)
                {
                    _configuration.LocationList.ElementAt(defaultIndex);
                }
            }
        }

        /// <summary>
        /// Shows the quick-scan overlay in its in-progress state, then posts every entry as one
        /// `SupplementalRestock` transaction. The outcome is checked in order: a null response is a
        /// general error, a status text of "OK" is success, and otherwise the first error detail is
        /// shown. If none of these applies, the page returns home.
        /// </summary>
        async Task PostCompleteRestockData(List<CycleCountInv> inv)
        {
            quickScanView.IsVisible = true;
            quickScanView.ItemIssuing(ItemId, string.Empty);
            RestClient<ResponseDetails> rsClient = new RestClient<ResponseDetails>();
            ResponseDetails responseDetails = await DataManager.Instance.Transaction(TransactionType.SupplementalRestock, _configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, inv,false,false);

            if (null == responseDetails)
            {
                this.quickScanView.ProcessTransactionResult(ItemId, false, AppResources.OperationErrorTitle, AppResources.RestockGeneralError, OnBackButtonPressedQuickScanView);
                return;
            }

            if (responseDetails.ResponseMessage.Status != null)
            {
                // `HttpStatusCode.OK.ToString()` gives "OK", so the server's status text is
                // compared with that word.
                if (responseDetails.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
                {
                    this.quickScanView.ProcessTransactionResult(ItemId, true);
                    // On success, the stored failed transaction this page was retrying is removed,
                    // so it isn't offered again.
                    await DeleteFailedTransaction();
                    isBackReload = true;
                    // Keeps the success result visible for two seconds before the overlay is
                    // hidden and the page navigates back.
                    await Task.Delay(2000);
                    quickScanView.IsVisible = false;

                    if (_itemSearchPage != null)
                    {
                        // Refreshes the search page's cached data for this item so it reflects the
                        // new stock.
                        _itemSearchPage.updateLocalDbData(this.ItemId);
                    }


                    await HandleBackNavigation(cycleCountInvs);
                    return;
                }
            }

            if (responseDetails.ResponseMessage.Error.ErrorDetails != null && responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0)
            {
                // Only the first error detail is shown; the overlay's back callback then handles
                // navigation.
                this.quickScanView.ProcessTransactionResult(ItemId, false, AppResources.OperationErrorTitle, responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView);
                return;
            }
            await _utility.PopToPage(Navigation, typeof(HomePage));
        }

        /// <summary>
        /// Called when the result overlay is dismissed after an error. The search page is refreshed
        /// only if an earlier post in this session succeeded.
        /// </summary>
        private async void OnBackButtonPressedQuickScanView(object sender, EventArgs args)
        {
            quickScanView.IsVisible = false;
            if (isBackReload && _itemSearchPage != null)
            {
                _itemSearchPage.updateLocalDbData(this.ItemId);
            }
            await HandleBackNavigation(cycleCountInvs);
        }

        /// <summary>
        /// Acts only when the page was opened with prefill entries and the configuration holds a
        /// current failed transaction. After removal, that reference is cleared so it isn't deleted
        /// twice.
        /// </summary>
        async Task DeleteFailedTransaction()
        {
            if (_configuration.currentFailedTransactionWithDetail != null && cycleCountInvs != null)
            {
                await DataManager.Instance.RemoveFailedTransactionWithDetails(_configuration.currentFailedTransactionWithDetail);
                _configuration.currentFailedTransactionWithDetail = null;
            }
        }

        /// <summary>
        /// Passes connectivity changes on to the more-details view, which is null until
        /// `BindItemDetails` has created it.
        /// </summary>
        public override void OnInternetConnected()
        {
            base.OnInternetConnected();
            if (_moreDetailsView != null)
            {
                _moreDetailsView.isInternetConnected = true;
            }

        }

        public override void OnInternetDisconnected()
        {
            base.OnInternetDisconnected();
            if (_moreDetailsView != null)
            {
                _moreDetailsView.isInternetConnected = false;
            }
        }
        /// <summary>
        /// Builds the UDF list for one restock entry from the current input controls and appends an
        /// error to `message` for each required field left empty. Index `i` into the filtered list
        /// matches `_udfViewList[i]`, because `ShowRestockUDFs` creates views for exactly these
        /// four types, in the same order.
        /// </summary>
        private void AddRestockUDfs(CycleCountInv restockInv)
        {
            // Errors are rebuilt for each entry; since every bin reads the same controls, the text
            // left after the last bin covers them all.
            message = string.Empty;
            DestockUDFs udfs = new DestockUDFs();
            List<DestockUDF> details = new List<DestockUDF>();
            if (_configuration.SupplementalRestockUdfDetails != null)
            {
                List<UDF> restockUDFList = _configuration.SupplementalRestockUdfDetails.UDF
                .Where(x => x._DataType.ToLower() == "string"
                 || x._DataType.ToLower() == "number" || x._DataType.ToLower() == "integer"
                 || x._DataType.ToLower() == "multiselect")
                .ToList();
                for (int i = 0; i < restockUDFList.Count(); i++)
                {
                    UDF uDF = restockUDFList.ElementAt(i);
                    string strRecieveUDFDataType = restockUDFList.ElementAt(i)._DataType.ToLower();

                    if (new string[] { "string", "number", "integer", "multiselect" }.Contains(strRecieveUDFDataType))
                    {
                        DestockUDF uDF1 = new DestockUDF();
                        uDF1._Name = uDF._Name;

                        switch (strRecieveUDFDataType)
                        {
                            case "string":
                            case "number":
                            case "integer":
                                // Text-type fields are read from the `CustomEntry` at child 1;
                                // multiselect fields take the `UDFEntry`'s selected values, or
                                // null when nothing is selected.
                                uDF1._Value = ((CustomEntry)this._udfViewList[i].Children[1]).Text;
                                break;
                            case "multiselect":
                                if (((Controls.UDFEntry)this._udfViewList[i].Children[1]).selectedUdfValues != null)
                                {
                                    uDF1._Value = ((Controls.UDFEntry)this._udfViewList[i].Children[1]).selectedUdfValues;
                                }
                                else
                                {
                                    uDF1._Value = null;
                                }
                                break;
                            default:
                                uDF1._Value = null;
                                break;
                        }
                        // Empty values are left out of the sent list but still go through the
                        // required check below.
                        if (uDF1._Value != null && uDF1._Value != "")
                        {
                            details.Add(uDF1);
                        }


                        // Check for mandatory fields, and generate error message if not found
                        if (((Label)this._udfViewList[i].Children[0]).Text.Contains("*"))
                        {
                            // The "*" prefix is added by `ShowRestockUDFs` when the field's
                            // required flag parses as true, so the label text marks mandatory
                            // fields.
                            if (string.IsNullOrEmpty(uDF1._Value))
                            {
                                message += " " + uDF1._Name + " " + AppResources.IsRequired;

                            }
                        }

                    }

                    // The same list object is assigned on every pass, so the entry ends with every
                    // non-empty value. If there are no UDFs of these types, `Udfs` stays null as
                    // set by the caller.
                    udfs.Udf = details;

                    restockInv.Udfs = udfs;
                }
            }
            else
            {
                restockInv.Udfs = null;
            }
        }
        /// <summary>
        /// Adds a labelled input row to `stackContainer` for each configured UDF and records it in
        /// `_udfViewList`. Types other than string, number, integer and multiselect get no row and
        /// aren't recorded.
        /// </summary>
        public void ShowRestockUDFs()
        {
            udfs = new UDFs();
            udfs = _configuration.SupplementalRestockUdfDetails;
            if (udfs != null && udfs.UDF.Count() > 0)
            {
                _udfViewList = new List<StackLayout>();
                for (int i = 0; i < udfs.UDF.Count(); i++)
                {
                    var obj = udfs.UDF.ElementAt(i);
                    List<UDF> list = new List<UDF>();
                    list.Add(obj);
                    string udfName = string.IsNullOrWhiteSpace(obj._Name) ? string.Empty : obj._Name;
                    // Looks up a value from an earlier failed transaction by the raw name, before
                    // any "*" prefix is added, so prefilling still works for required fields.
                    DestockUDF failedDetails = GetFailedTransactionDetailsForUDF(obj._Name);
                    // A required flag that isn't a parseable boolean is treated as not required.
                    if (bool.TryParse((obj._IsReq), out bool required))
                    {
                        if (required == true)
                        {
                            udfName = "* " + udfName;
                        }
                    }

                    switch (obj._DataType.ToLower())
                    {
                        case "string":
                        case "number":
                        case "integer":

                            string dataType = obj._DataType.ToLower();

                            // `ClassId` and `BarCodeTag` both hold the displayed name, including
                            // any "* ", so a scan result can be matched back to this entry. A
                            // failed-transaction value takes precedence over the configured
                            // default text.
                            var udf = new CustomEntry
                            {
                                Style = (Style)Resources["Entry"],
                                ClassId = udfName,
                                HeightRequest = 50,
                                BarcodeOutSideActive = true,
                                BarCodeUDFType = dataType,
                                BarCodeTag = udfName,
                                BackgroundColor = Color.Transparent,
                                Keyboard = (dataType == "number" || dataType == "integer") ? Keyboard.Numeric : Keyboard.Text,
                                Text = failedDetails != null ? failedDetails._Value : obj._DataValues,
                                AutomationId = string.Format("UDFEntry_StringNumberInteger_{0}", i)
                            };

                            // Removing the handler before adding it keeps one subscription per
                            // control.
                            udf.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                            udf.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;


                            var stack1 = new StackLayout
                            {
                                Children =
                            {
                                   new Label {AutomationId = string.Format("UDFName_{0}", i), Text = string.Format("{0}:", udfName),
                                       Margin=new Thickness(10,0,0,0),
                                       FontSize = 15,
                                       Style = (Style)Resources["labelForUDF"] },

                                    udf,
                                    new BoxView
                                    {
                                        HeightRequest =1,
                                        BackgroundColor = Color.FromHex("#CDCDCD"),
                                        Margin = 5,
                                    }
                                }
                            };
                            _udfViewList.Add(stack1);
                            stackContainer.Children.Add(stack1);
                            break;

                        case "multiselect":
                            List<PopUpContentModel> popUpContent = new List<PopUpContentModel>();
                            // Options are split on "|", and empty pieces are dropped; for example
                            // "A||B|" gives the options A and B.
                            var splitStr = obj._DataValues.Split('|');
                            for (int j = 0; j < splitStr.Length; j++)
                            {
                                string i3 = splitStr[j];
                                if (i3 != "")
                                {
                                    popUpContent.Add(new PopUpContentModel
                                    {
                                        DisplayVal = i3
                                    });
                                }
                            }

                            var multiPicker = new UDFEntry(popUpContent, PopupListContentView, false, udfName, obj._DataType.ToLower(), true, true, null, false);
                            multiPicker.AutomationId = string.Format("UDFEntry_Multiselect_{0}", i);
                            multiPicker.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                            multiPicker.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;

                            var stack2 = new StackLayout
                            {
                                Children = {
                                    new Label { AutomationId = string.Format("UDFName_{0}", i), Text = string.Format("{0}:", udfName),
                                        Margin=new Thickness(10,0,0,0),
                                        FontSize = 15,
                                        Style = (Style)Resources["labelForUDF"] },
                                    multiPicker,
                                    new BoxView
                                    {
                                        HeightRequest =1,
                                        BackgroundColor = Color.FromHex("#CDCDCD"),
                                        Margin = 5,
                                    }
                                }

                            };
                            _udfViewList.Add(stack2);
                            stackContainer.Children.Add(stack2);

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Remembers which UDF asked for a scan, then opens the scanner if the camera permission is
        /// already granted or is granted on request. If permission is refused, the app settings
        /// page is opened.
        /// </summary>
        private async void UDFScannerClickedEvent(object sender, EventArgs e)
        {
            talrerio.im.Controls.BarCodeCustomButton sndr = (talrerio.im.Controls.BarCodeCustomButton)sender;
            mUDFNameScan = sndr.BarCodeTag;
            mUDFDataType = sndr.BarCodeUDFType;
            if (PermissionStatus.Granted == await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera))
            {
                this.ShowQuickScan();
            }
            else if (PermissionStatus.Granted == (await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera))[Plugin.Permissions.Abstractions.Permission.Camera])
            {
                this.ShowQuickScan();
            }
            else
            {
                DataManager.Instance.OpenSettings(this.Navigation);
            }
        }

        private async void ShowQuickScan()
        {
            // A further permission check through `DataManager`; if it fails, no scanner opens.
            if (await DataManager.Instance.checkPermissions(Navigation) == false)
            {
                return;
            }
            // The native scanner reports its result to `OnUDFScanFinished`.
            Xamarin.Forms.DependencyService.Get<QuasaLio.Helpers.IBarcodeScanner>().openNativeScanner(OnUDFScanFinished, null, null, null);
        }

        /// <summary>
        /// Only the first prefill entry is consulted, since every entry built by the complete
        /// handler carries the same UDF values.
        /// </summary>
        private DestockUDF GetFailedTransactionDetailsForUDF(string udfName)
        {
            var inv = cycleCountInvs?.FirstOrDefault();
            if(inv != null)
            {
                return inv.Udfs?.Udf?.Find(u => u._Name.Equals(udfName));
            }
            return null;
        }

        /// <summary>
        /// Writes the scanned text into the field recorded by `UDFScannerClickedEvent`. It walks
        /// every UDF row and matches text entries by `ClassId`, or multiselect entries by
        /// `UDFName`, against the stored tag. For multiselect, the scanned value is handed to the
        /// control's own `AfterQRCodeScan` rather than set directly.
        /// </summary>
        public void OnUDFScanFinished(object sender, string itemId)
        {

            AudioManager.Instance.Notify();

            UDFs udfs = new UDFs();
            udfs = _configuration.SupplementalRestockUdfDetails;
            if (udfs != null && udfs.UDF.Count() > 0 && _udfViewList.Any())
            {
                for (int i = 0; i < _udfViewList.Count(); i++)
                {
                    StackLayout stackLayout = _udfViewList[i];
                    if (stackLayout.Children.Any())
                    {
                        foreach (var childView in stackLayout.Children)
                        {
                            if (mUDFDataType == "string" || mUDFDataType == "number" || mUDFDataType == "integer")
                            {
                                if (childView.GetType() == typeof(CustomEntry))
                                {
                                    CustomEntry entry = (CustomEntry)childView;
                                    if (mUDFNameScan == entry.ClassId)
                                    {
                                        entry.Text = itemId;
                                    }
                                }
                            }
                            else if (mUDFDataType == "multiselect")
                            {
                                if (childView.GetType() == typeof(Controls.UDFEntry))
                                {
                                    Controls.UDFEntry entry = (Controls.UDFEntry)childView;
                                    if (mUDFNameScan == entry.UDFName)
                                    {
                                        entry.AfterQRCodeScan(itemId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
