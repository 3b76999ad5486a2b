/*
 * Shows one item at the default location and lets the user enter destock quantities per bin, a
 * note and user-defined fields (UDFs), then posts them as a destock transaction. The constructor
 * builds the UDF views first and then the item details, bin rows and notes editor, all in the same
 * container, so the UDF views sit above the bin rows. When the page is opened with earlier
 * CycleCountInv records, their quantities, note and UDF values prefill the inputs, and a
 * successful post removes the stored failed transaction. The complete button turns each bin row
 * with a parseable quantity into one CycleCountInv, attaches UDF values read back from the views
 * by index, and sends the list through DataManager. A UDF scan records which field asked for it
 * and writes the scanned text back into that entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using talrerio.im.Entity;
using System.Net;
using Newtonsoft.Json;
using QuasaLio.Helpers;
using talrerio.im.DM;
using talrerio.im.Helpers;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using QuasaLio;
using talrerio.im.Utility;
using talrerio.im.Controls;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DestockDetailsPage : BasePage
    {
        private string _titleText;
        private Configuration _configuration;
        private readonly Common _utility = new Common();
        /// <summary>
        /// Created in BindItemDetails only when at least one bin row exists; its text becomes the
        /// note on every CycleCountInv built on completion.
        /// </summary>
        private Editor _notes;

        /// <summary>
        /// One row per bin with a non-empty map, in bin order; each row supplies the quantity typed
        /// for that bin and is also shown in stackContainer.
        /// </summary>
        private List<BinDetailsListItem> _binDetailsItemList = new List<BinDetailsListItem>();

        private Item _itemDetails;
        private MoreDetails _moreDetails;
        private MoreDetailsView _moreDetailsView;
        /// <summary>
        /// Records from an earlier destock passed in by the caller; when not null they prefill
        /// quantities by map, the note and UDF values, and they allow DeleteFailedTransaction to
        /// remove the stored failure.
        /// </summary>
        private List<CycleCountInv> cycleCountInvs;
        /// <summary>
        /// Set by the caller; when present, its local data for this item is refreshed after a
        /// successful post.
        /// </summary>
        public ItemSearchPage _itemSearchPage = null;
        /// <summary>
        /// Becomes true only after a successful post, so the result overlay's back handler
        /// refreshes the search page only in that case.
        /// </summary>
        public bool isBackReload = false;
        private UDFs udfs = new UDFs();
        /// <summary>
        /// UDF rows built by ShowDestockUDFs; in each row child 0 is the label and child 1 the
        /// input, which AddDestockUDfs and OnUDFScanFinished both depend on.
        /// </summary>
        private List<StackLayout> _udfViewList;
        /// <summary>
        /// Collects the names of required UDFs left empty; rebuilt by AddDestockUDfs and checked
        /// before posting.
        /// </summary>
        string message = "";
        //detail page udf handle
        public string mUDFNameScan = "";
        /// <summary>
        /// Together with mUDFNameScan, holds the tag and data type of the UDF whose scan button was
        /// pressed last; OnUDFScanFinished uses both to find the entry that receives the scanned
        /// text.
        /// </summary>
        public string mUDFDataType = "";
        PostTransferReq _postTransReq;

        public string ItemId { get; set; }
        public string ItemShortDesc { get; set; }
        public string ItemLongDesc { get; set; }

        /// <summary>
        /// _configuration must be set before ShowDestockUDFs and BindItemDetails, which both read
        /// it, and ShowDestockUDFs must run first because BindItemDetails hides the UDF views when
        /// the item has no bins and appends the bin rows after them.
        /// </summary>
        public DestockDetailsPage(Item itemDetails = null, string titleText = null, List<CycleCountInv> cycleCountInvs = null)
        {

            InitializeComponent();

            _titleText = titleText;
            this.cycleCountInvs = cycleCountInvs;
            _itemDetails = itemDetails;
            setQuickScanView(quickScanView);

            pageHeader.GetAppHeader().HeaderSetter(AppResources.DestockDetailsTitle, OnBackButtonClicked, OnHomeButtonClicked, null, true, false, true);
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            SetPageHeader(pageHeader);
            // The header location cannot be changed from this page: the picker is disabled and its
            // drop-down arrow is hidden.
            pageHeader.GetLocationPicker().PickerEnabled = false;
            pageHeader.GetLocationPicker().DropDownImageVisible = false;
            _configuration = ConfigurationManager.Instance.Configuration;
            ShowDestockUDFs();
            BindItemDetails(itemDetails);
            BindLocationDetails();
            BindingContext = this;
        }

        /// <summary>
        /// Runs each time the page appears and leaves for the home page when the default location
        /// is a free-issue location or destocking is not allowed; after that the description labels
        /// re-check their line counts.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_configuration.LocationList != null)
            {
                // The default location is looked up by mnemonic in the configured list; a missing
                // list or no match skips the check.
                var configLocation = _configuration.LocationList.FindIndex(x => x._Mnemonic == _configuration.DefaultLocation);
                if (configLocation >= 0)
                {
                    var currentLoc = _configuration.LocationList.ElementAt(configLocation);

                    if (currentLoc != null)
                    {
                        if (currentLoc._Type == LocationType.FreeIssue || _utility.CanDestock() == false)
                        {
                            await _utility.PopToPage(Navigation, typeof(HomePage));

                        }

                    }

                }
            }
            if (ShortDesc != null)
            {
                ShortDesc.ShortDescLabel.checkLineCount();
            }
            if (LongDesc != null)
            {
                LongDesc.LongDescLabel.checkLineCount();
            }
        }

        /// <summary>
        /// After a size change such as a rotation, only description labels with non-empty text are
        /// flagged with OrientationChanged.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (!string.IsNullOrEmpty(ShortDesc.CustomLabelName.Text))
            {
                ShortDesc.CustomLabelName.OrientationChanged = true;
            }

            if (!string.IsNullOrEmpty(LongDesc.LongDescLabel.Text))
            {
                LongDesc.LongDescLabel.OrientationChanged = true;
            }
        }

        /**
         * Back Button Click Event
         */
        private async void OnBackButtonClicked(object sender, EventArgs args)
        {
            // An enabled complete button means there is input that could still be submitted, so
            // the user must confirm losing it; when it is disabled because there are no bins, the
            // page leaves without asking.
            if (btnCompleteDestock.IsEnabled)
            {
                if (await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseEditsWarningMessage, AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText))
                {
                    await HandleBackNavigation(cycleCountInvs);
                }
            }
            else
            {
                HandleBackNavigation(cycleCountInvs);
            }
            
        }

        /**
         * Home Button Click Event
         */
        private async void OnHomeButtonClicked(object sender, EventArgs args)
        {
            if (await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseEditsHomeWarningMessage, AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText))
            {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
        }

        /// <summary>
        /// Rows whose quantity does not parse as an integer are skipped and logged. The checks then
        /// run in order: an empty required UDF stops with its message, no valid row stops with an
        /// error, and a quantity above the item's QOH asks for confirmation before posting.
        /// </summary>
        private async void OnCompleteDestockBtnPressed(object sender, EventArgs args)
        {
            
            var destockInvList = new List<CycleCountInv>();
            var isqtyMore = false;
            foreach (BinDetailsListItem destockItem in _binDetailsItemList)
            {
                // Each quantity is compared with the item-level QOH, not the bin's on-hand; with
                // _QOH "10" and rows of 4 and 12, isqtyMore becomes true because 12 > 10. Once it
                // is set, later rows are not compared.
                if (int.TryParse(destockItem.GetItemQty(), out var n) == true)
                {
                    if (false == isqtyMore)
                    {
                        if (n > _utility.ConvertInt(_itemDetails._QOH))
                        {
                            isqtyMore = true;
                        }
                    }

                    // Every record shares the note, location and user; only the quantity, map and
                    // bin differ per row.
                    var inv = new CycleCountInv
                    {
                        _Note = _notes.Text,
                        ItemID = _itemDetails.ItemID,
                        _LocMnemonic = _configuration.DefaultLocation,
                        _ItemID = ItemId,
                        _Qty = n,
                        _UserName = _configuration.UserDetails._UserName,
                        _Map = destockItem.Map,
                        BinID = destockItem.BinID,
                        LocID = Settings.CurrentLocationID,
                        Bins = null,
                        Refs = null
                    };
                    // Also rebuilds message, so the required-UDF check below reflects the UDF
                    // inputs as read for the last parsed row.
                    AddDestockUDfs(inv);
                    destockInvList.Add(inv);
                }
                else
                {
                    App.LoggingService.Debug("Invalid qty encountered , ignoring");
                }
            }
            if (!string.IsNullOrEmpty(message))
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, message, AppResources.OkButtonTitle);
                return;
            }
            // Reached when no row's quantity parsed, so nothing would be posted.
            if (destockInvList.Count < 1)
            {
                App.LoggingService.Debug("No valid destock field found");
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.DestockInvalidInputDialogMsg, AppResources.OkButtonTitle);
                return;
            }
            if (isqtyMore)
            {
                App.LoggingService.Debug("Input Qty exceeds total Qoh");
                var choice = await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleWarning, AppResources.DestockQtyMoreDialogMsg, AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText);
                if (!choice)
                {
                    App.LoggingService.Debug("Cancelling destock operation");
                    return;
                }
            }

            await PostCompleteDestockData(destockInvList);

        }

        /**
         * More Details Button click Event
         */
        private void OnDetailsButtonClicked(object sender, EventArgs e)
        {
            // Switches between the details and more-details views by toggling their visibility and
            // swapping the two buttons' background colors.
            detailsButton.BackgroundColor = Color.FromHex("#2F82B2");
            moreDetailsButton.BackgroundColor = Color.FromHex("#323A45");
            detailsView.IsVisible = true;
            _moreDetailsView.IsVisible = false;
        }

        private void OnMoreDetailsButtonClicked(object sender, EventArgs e)
        {
            detailsButton.BackgroundColor = Color.FromHex("#323A45");
            moreDetailsButton.BackgroundColor = Color.FromHex("#2F82B2");
            detailsView.IsVisible = false;
            _moreDetailsView.IsVisible = true;
            // Once the more-details view is visible, its description labels re-check their line
            // counts.
            _moreDetailsView.longDescHyperlinkExpandable.LongDescLabel.checkLineCount();
            _moreDetailsView.shortDesc.ShortDescLabel.checkLineCount();
        }

        /// <summary>
        /// Fills the description labels, the image and MoreDetails from the item and from its entry
        /// for the default location, builds one bin row per bin with a map, then either shows the
        /// no-bin message or adds the notes editor; the MoreDetailsView is added last with the
        /// values gathered here.
        /// </summary>
        private void BindItemDetails(Item item)
        {

            CycleCountInv inv = null;
            _moreDetails = new MoreDetails();

            ItemId = item._Id;
            ItemShortDesc = item._sDesc;
            ShortDesc.CustomLabelName.Text = ItemShortDesc;

            _moreDetails.ItemId = ItemId;
            _moreDetails.ItemShortDesc = ItemShortDesc;
            // The long description is shown only when it is present and differs from the short
            // one, so the same text is not shown twice.
            if (!string.IsNullOrEmpty(item._lDesc) && !(item._lDesc.Equals(item._sDesc)))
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
            if (!string.IsNullOrEmpty(item._ImageUrl))
            {
                itemImage.Source = item._ImageUrl;
            }
            _moreDetails.Attachments = item.Attachments;

            // Values for the default location come from GetLoc; if it returns null, no bin rows
            // are built and the no-bin branch below runs.
            var loc = _utility.GetLoc(item, _configuration.DefaultLocation);
            if (loc != null)
            {
                _moreDetails.Min = _utility.ConvertInt(loc._Min);
                _moreDetails.Max = _utility.ConvertInt(loc._Max);
                // Critical falls back to 0 when the text does not parse as an integer.
                _moreDetails.Critical = int.TryParse(loc._Crit, out var crit) ? crit : 0;
                _moreDetails.Roq = _utility.ConvertInt(loc._ROQ);
                _moreDetails.Qoh = _utility.ConvertInt(loc._QOH);
                _moreDetails.Uom = _utility.ConvertInt(loc._UOMConvFactor);
                _moreDetails.Prq = _utility.ConvertInt(loc._PRestockQ);
                _moreDetails.Ptiq = _utility.ConvertInt(loc._PXferInQ);
                _moreDetails.Piq = _utility.ConvertInt(loc._PIssueQ);
                _moreDetails.Ptoq = _utility.ConvertInt(loc._PXferOutQ);
                _moreDetails.IssueUom = loc._IssueUOM;
                _moreDetails.ReplMethod = loc._ReplMethod;
                _moreDetails.Blocked = loc._Blocked ? AppResources.BlockedYes : AppResources.BlockedNo;
                _moreDetails.EnableAutoRepl = loc._AutoReplenish ? AppResources.BlockedYes : AppResources.BlockedNo;

                if (loc.Bins != null && loc.Bins.Bin != null)
                {
                    int count = 0;

                    foreach (Bin bin in loc.Bins.Bin)
                    {
                        var map = bin._Map;
                        if (!string.IsNullOrEmpty(map))
                        {
                            int onhand;
                            if (_utility.ConvertInt(loc._UOMConvFactor) != 0)
                            {
                                onhand = bin._QOH;
                            }
                            else
                            {
                                App.LoggingService.Debug("UOM Conversion factor value 0");
                                onhand = bin._QOH;
                            }

                            // count increases only for bins with a map, so the rows are numbered
                            // 0, 1, 2 in the order they are added, with no gaps for skipped bins.
                            var binDetailsItem = new BinDetailsListItem(bin.BinID, map, onhand, _moreDetails.IssueUom, _configuration.TransactionType, count++);

                            // An earlier record with the same map prefills the row quantity. inv
                            // is overwritten on each lookup, so after the loop it holds the result
                            // for the last bin with a map, and the note prefill below uses that
                            // record.
                            if (cycleCountInvs != null)
                            {
                                if (cycleCountInvs.Count > 0)
                                {
                                    inv = cycleCountInvs.Find(x => x._Map.Equals(map));
                                    if (inv != null)
                                        binDetailsItem.UpdateQty(inv._Qty);
                                }
                            }

                            _binDetailsItemList.Add(binDetailsItem);
                            stackContainer.Children.Add(binDetailsItem);
                        }
                        else
                        {
                            App.LoggingService.Debug("Invalid value of Map: " + bin._Map);
                        }
                    }
                }
                else
                {
                    App.LoggingService.Debug("No bin received for location " + loc._Mnemonic);
                }
            }
            // With no bin rows there is nothing to destock, so completion and more details are
            // disabled and the UDF views built earlier by ShowDestockUDFs are hidden.
            if (_binDetailsItemList.Count() == 0)
            {
                binNotAssignedMsg.Text = AppResources.ItemNotAssignedBin;
                binNotAssignedDesc.Text = AppResources.ItemNotAssignedBinDesc;
                binNotAssignedDesc.IsVisible = true;
                binNotAssignedMsg.IsVisible = true;
                btnCompleteDestock.IsEnabled = false;
                moreDetailsButton.IsEnabled = false;
                if (_udfViewList != null)
                {
                    foreach (StackLayout p in _udfViewList)
                    {
                        p.IsVisible = false;
                    }
                }
            }
            else if (_binDetailsItemList.Count() > 1)
            {
                // With more than one bin, ignoreItemMsg is shown with the multiple-bins message.
                ignoreItemMsg.Text = AppResources.MultipleBinsInfoMsg;
                ignoreItemMsg.IsVisible = true;
            }

            if (_binDetailsItemList.Count() > 0)
            {
                // The notes editor exists only when there are bin rows;
                // OnCompleteDestockBtnPressed reads _notes and is reached only through the
                // complete button, which the branch above disables when there are none.
                _notes = new Editor
                {
                    Style = (Xamarin.Forms.Style)Resources["Editor"],
                    HeightRequest = 80,
                    TextColor = Color.FromHex("#000000"),
                    BackgroundColor = Color.White
                };
                if (inv != null)
                {
                    _notes.Text = inv._Note;
                }
                stackContainer.Children.Add(new StackLayout
                {
                    Children =
                        {
                            new Label
                            {
                                Text = AppResources.TransactionNotes,
                                Style = (Xamarin.Forms.Style) Resources["label"],
                                FontFamily = Application.Current.Resources["BoldFont"] as OnPlatform<string>,
                            },
                            _notes,
                            new BoxView
                            {
                                HeightRequest = 1,
                                BackgroundColor = Color.FromHex("#CDCDCD"),
                                Margin = 5
                            }
                        }
                });
            }
            // more details popup                
            _moreDetailsView = new MoreDetailsView(_moreDetails, _configuration.TransactionType);
            // The view is placed at the top of the parent, takes its full width, and is 92 units
            // shorter than the parent.
            parentContainer.Children.Add(_moreDetailsView, yConstraint: Constraint.RelativeToParent(parent => 0), widthConstraint: Constraint.RelativeToParent(parent => parent.Width), heightConstraint: Constraint.RelativeToParent(parent => parent.Height - 92));
        }

        private void BindLocationDetails()
        {
            if (_configuration.LocationList != null)
            {
                var configLocation = _configuration.LocationList.FindIndex(x => x._Mnemonic == _configuration.DefaultLocation);
                if (configLocation >= 0)
                {
                    var currentLoc = _configuration.LocationList.ElementAt(configLocation);
                }
            }
        }

        /// <summary>
        /// Shows the scan overlay in its issuing state and posts all records in one Destock
        /// transaction; a status text equal to "OK", the name of HttpStatusCode.OK, counts as
        /// success.
        /// </summary>
        private async Task PostCompleteDestockData(List<CycleCountInv> inv)
        {
            quickScanView.IsVisible = true;
            quickScanView.ItemIssuing(ItemId, "0");
            var response = await DataManager.Instance.Transaction(TransactionType.Destock, _configuration.CurrentCompany, _configuration.Token,
                    _configuration.AppEndPoint, inv, false);
            if(response != null && response.ResponseMessage.Status != null)
            {
                if (response.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
                {
                    // On success the stored failed transaction is removed, the result stays
                    // visible for 2 seconds, the search page refreshes this item's local data and
                    // the page navigates back.
                    quickScanView.ProcessTransactionResult(ItemId,true, null, null, null, 0, null,true);
                    await DeleteFailedTransaction();
                    isBackReload = true;
                    await Task.Delay(2000);
                    quickScanView.IsVisible = false;
                    if (_itemSearchPage != null)
                    {
                        _itemSearchPage.updateLocalDbData(ItemId);
                    }
                    await HandleBackNavigation(cycleCountInvs);
                    return;
                }
            }
            // On failure only the first error detail is shown, and the overlay's back action leads
            // to OnBackButtonPressedQuickScanView; without error details the app returns to the
            // home page.
            if (response?.ResponseMessage?.Error?.ErrorDetails != null && response.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0)
            { 
                quickScanView.ProcessTransactionResult(ItemId,false, AppResources.OperationErrorTitle, response.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView);
            }
            else
            {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
           
        }

        /// <summary>
        /// Back action of the result overlay; the search page is refreshed only if the post
        /// succeeded, as recorded in isBackReload.
        /// </summary>
        private async void OnBackButtonPressedQuickScanView(object sender, EventArgs args)
        {
            quickScanView.IsVisible = false;
            if(isBackReload)
            {
                if (_itemSearchPage != null)
                {
                    _itemSearchPage.updateLocalDbData(ItemId);
                }
            }
            
            await HandleBackNavigation(cycleCountInvs);

        }

        /// <summary>
        /// Passes connectivity changes on to the more-details view, which is only updated once it
        /// has been created.
        /// </summary>
        public override void OnInternetConnected()
        {
            base.OnInternetConnected();
            if(_moreDetailsView != null)
            {
                _moreDetailsView.isInternetConnected = true;
            }
        }

        public override void OnInternetDisconnected()
        {
            base.OnInternetDisconnected();
            if(_moreDetailsView != null)
            {
                _moreDetailsView.isInternetConnected = false;
            }
        }

        /// <summary>
        /// Only runs when the page was opened with earlier records and a failed transaction is
        /// current; clearing the reference afterwards keeps it from being removed twice.
        /// </summary>
        private async Task DeleteFailedTransaction()
        {
            if (_configuration.currentFailedTransactionWithDetail != null && cycleCountInvs != null)
            {
                await DataManager.Instance.RemoveFailedTransactionWithDetails(_configuration.currentFailedTransactionWithDetail);
                _configuration.currentFailedTransactionWithDetail = null;
            }
        }

        //add destock UDFs to the destock request
        private void AddDestockUDfs(CycleCountInv destockInv)
        {
            // Reset on every call, so message only describes the UDF values read during the latest
            // call.
            message = string.Empty;
            DestockUDFs transUDFs = new DestockUDFs();
            List<DestockUDF> transUDFList = new List<DestockUDF>();
            if (_configuration.DestockUdfDetails != null )
            {
                // Only string, number, integer and multiselect UDFs are sent. The index i picks both the
                // UDF and its view in _udfViewList, so this relies on the two lists holding the
                // same UDFs in the same order.
                var udfTypes = _configuration.DestockUdfDetails.UDF.Where(x => x._DataType.ToLower() == "string" || x._DataType.ToLower() == "number" || x._DataType.ToLower() == "integer" || x._DataType.ToLower() == "multiselect").ToList();
                for (var i = 0; i < udfTypes.Count(); i++)
                {
                    var udfElement = udfTypes.ElementAt(i);
                    var lowerDataType = udfElement._DataType.ToLower();
                    if (new[] { "string", "number", "integer", "multiselect" }.Contains(lowerDataType))
                    {

                        var transUDF = new DestockUDF();
                        transUDF._Name = udfElement._Name;

                        switch (lowerDataType)
                        {
                            case "string":
                            case "number":
                            case "integer":
                                // Child 1 of each row is the input built in ShowDestockUDFs: a
                                // CustomEntry for the text types and a UDFEntry for multiselect.
                                transUDF._Value = ((CustomEntry)_udfViewList[i].Children[1]).Text;
                                break;
                            case "multiselect":
                                transUDF._Value = ((UDFEntry)_udfViewList[i].Children[1]).selectedUdfValues ?? null;
                                break;
                            default:
                                transUDF._Value = null;
                                break;

                        }
                        // Empty values are left out of the request, but a required UDF, whose
                        // label ShowDestockUDFs marked with "*", that is empty adds its name to
                        // message.
                        if (transUDF._Value != null && transUDF._Value != "")
                        {
                            transUDFList.Add(transUDF);
                        }
                        if (((Label)(_udfViewList[i].Children[0])).Text.Contains("*") && string.IsNullOrEmpty(transUDF._Value))
                        {
                            message += " " + transUDF._Name + " " + AppResources.IsRequired;
                        }
                    }
                    // The same list object is assigned on every pass, so the record ends up with
                    // all non-empty UDFs; when no UDF passes the filter the loop does not run and
                    // destockInv.Udfs stays as it was.
                    transUDFs.Udf = transUDFList;
                    destockInv.Udfs = transUDFs;
                }
                
            }
            else
            {
                destockInv.Udfs = null;
            }
        }
        /// <summary>
        /// Builds one row per configured UDF of type string, number, integer or multiselect, in
        /// configuration order, each made of a label, an input and a divider; other types get no
        /// row, which keeps _udfViewList in step with the filtered list used by AddDestockUDfs.
        /// </summary>
        public void ShowDestockUDFs()
        {
            udfs = new UDFs();
            udfs = _configuration.DestockUdfDetails;
            if (udfs != null && udfs.UDF.Count() > 0)
            {
                _udfViewList = new List<StackLayout>();
                for (var i = 0; i < udfs.UDF.Count(); i++)
                {
                    var udfs = this.udfs.UDF.ElementAt(i);
                    var hint = string.IsNullOrWhiteSpace(udfs._Name) ? string.Empty : udfs._Name;
                    DestockUDF failedTransactionDetail = GetFailedTransactionDetailsForUDF(udfs._Name);
                    // A UDF is required only when _IsReq parses as true; the "* " prefix added to
                    // the hint is what AddDestockUDfs later looks for in the label.
                    var isRequired = bool.TryParse(udfs._IsReq, out var req);
                    if (isRequired && req)
                    {
                        hint = "* " + hint;
                    }
                    StackLayout view = null;
                    switch (udfs._DataType.ToLower())
                    {
                        case "string":
                        case "number":
                        case "integer":
                            string dataType = udfs._DataType.ToLower();
                            // ClassId and BarCodeTag both hold the hint, including any "* "
                            // prefix, so OnUDFScanFinished can match a scan back to this entry. A
                            // value from an earlier record takes precedence over the configured
                            // default in _DataValues.
                            var entry = new CustomEntry()
                            {
                                Style = (Xamarin.Forms.Style)Resources["Entry"],
                                ClassId = hint,
                                HeightRequest = 50,
                                BarcodeOutSideActive = true,
                                BarCodeUDFType = dataType,
                                BarCodeTag = hint,
                                BackgroundColor = Color.Transparent,
                                Keyboard = (dataType == "number" || dataType == "integer") ? Keyboard.Numeric : Keyboard.Text,
                                Text = (failedTransactionDetail != null) ? failedTransactionDetail._Value : udfs._DataValues,
                                AutomationId = $"UDFEntry_StringNumberInteger_{i}"
                            };
                            var customEntry = entry as CustomEntry;
                            // Removing the handler before adding it leaves exactly one
                            // subscription per entry.
                            customEntry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                            customEntry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;

                            view = new StackLayout()
                            {
                                Children =
                                {
                                    new Label
                                    {
                                        AutomationId = $"UDFName_{i}",
                                        Text = $"{hint}:",
                                        Margin = new Thickness(10,0,0,0),
                                        FontSize=15,
                                        Style = (Xamarin.Forms.Style)Resources["labelForUDF"]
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
                        case "multiselect":
                            var multiSelectedValues = new List<PopUpContentModel>();
                            // For multiselect, _DataValues holds the choices separated by '|', and
                            // empty pieces are dropped, so "A||B|" gives the two choices A and B.
                            var splittedValues = udfs._DataValues.Split('|');
                            for (var item = 0; item < splittedValues.Length; item++)
                            {
                                var element = splittedValues[item];
                                if (element != "")
                                {
                                    multiSelectedValues.Add(new PopUpContentModel { DisplayVal = element });
                                }
                            };
                            var multiSelectEntry = new UDFEntry(multiSelectedValues, PopupListContentView, false, hint, udfs._DataType.ToLower(), true, true)
                            {
                                AutomationId = $"UDFEntry_Multiselect_{i}"
                            };
                            multiSelectEntry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                            multiSelectEntry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;

                            view = new StackLayout()
                            {
                                Children =
                                {
                                    new Label
                                    {
                                        AutomationId = $"UDFName_{i}",
                                        Text = $"{hint}:",
                                        Margin = new Thickness(10,0,0,0),
                                        FontSize=15,
                                        Style = (Xamarin.Forms.Style)Resources["labelForUDF"]
                                    },
                                    multiSelectEntry,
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
                    // view stays null for other data types, so those UDFs get no row and are not
                    // added to _udfViewList.
                    if (view != null)
                    {
                        _udfViewList.Add(view);
                        stackContainer.Children.Add(view);
                    }
                }
            }
        }
        //UDF Entry Scan Button Clicked
        private async void UDFScannerClickedEvent(object sender, EventArgs e)
        {
            // The sender is treated as a BarCodeCustomButton carrying the tag and UDF type set on
            // the entry. These are saved for OnUDFScanFinished before the camera permission is
            // checked, and a denied request opens the settings screen instead of scanning.
            var element = sender as BarCodeCustomButton;
            mUDFNameScan = element.BarCodeTag;
            mUDFDataType = element.BarCodeUDFType;
            var isCameraPermissionGranted = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (isCameraPermissionGranted == PermissionStatus.Granted)
            {
                ShowQuickScan();
            }
            else
            {
                var result = await CrossPermissions.Current.RequestPermissionsAsync(new[]{Permission.Camera});
                if (result[Permission.Camera] == PermissionStatus.Granted)
                {
                    ShowQuickScan();
                }
                else
                {
                    DataManager.Instance.OpenSettings(Navigation);
                }
            }
        }

        private async void ShowQuickScan()
        {
            // A second permission check through DataManager must pass before the native scanner
            // opens; the scanner reports its result to OnUDFScanFinished.
            var permissionsGranted = await DataManager.Instance.checkPermissions(Navigation);
            if (permissionsGranted)
            {
                DependencyService.Get<IBarcodeScanner>().openNativeScanner(OnUDFScanFinished, null, null, null);
            }
        }

        private DestockUDF GetFailedTransactionDetailsForUDF(string udfName)
        {
            // Only the first earlier record is consulted, and the UDF is matched by exact name;
            // null is returned when there are no records, no UDFs or no match.
            var udfs = cycleCountInvs?.FirstOrDefault();
            var failedUdf = udfs?.Udfs?.Udf?.Find(u => u._Name.Equals(udfName));
            return failedUdf;
        }
        //on scanned udf result
        public void OnUDFScanFinished(object sender, string itemId)
        {
            // Plays a notification, then walks every UDF row and writes the scanned text into the
            // input whose tag equals the one saved by UDFScannerClickedEvent.
            AudioManager.Instance.Notify();
            var udfs = new UDFs();
            udfs = _configuration.DestockUdfDetails;
            if (udfs != null && udfs.UDF.Count() > 0 && _udfViewList.Any())
            {
                for (var i = 0; i < _udfViewList.Count(); i++)
                {
                    var element = _udfViewList[i];
                    if (element.Children.Any())
                    {
                        foreach (var item in element.Children)
                        {
                            // For "string" and "number" the text replaces the CustomEntry's
                            // content; for "multiselect" it is passed to the matching UDFEntry's
                            // AfterQRCodeScan. Types are compared exactly with GetType.
                            if (mUDFDataType == "string" || mUDFDataType == "number")
                            {
                                if (item.GetType() == typeof(CustomEntry))
                                {
                                    var itemEntry = (CustomEntry)item;
                                    if (mUDFNameScan == itemEntry.ClassId)
                                    {
                                        itemEntry.Text = itemId;
                                    }
                                }
                            }
                            else if (mUDFDataType == "multiselect")
                            {
                                if (item.GetType() == typeof(UDFEntry))
                                {
                                    var entry = (UDFEntry)item;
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
