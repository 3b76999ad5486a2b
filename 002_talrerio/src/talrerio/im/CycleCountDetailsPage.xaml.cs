/*
 * Shows one item's bins at the current default location and lets the user enter counted
 * quantities, notes and configured custom fields, then submits them as a cycle count transaction.
 * The constructor builds the custom-field views first, then the bin rows, notes editor and
 * more-details panel, all inside stackContainer and parentContainer. When the page is opened with
 * an earlier list of CycleCountInv records, quantities, notes and custom-field values are restored
 * from it. Submitting collects one record per bin with a valid quantity, copies the custom-field
 * values into each, posts the list through DataManager and then either goes back, shows the server
 * error or returns home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using QuasaLio;
using QuasaLio.Helpers;
using Plugin.RestClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CycleCountDetailsPage : BasePage
    {
        private string _transactionType;
        private Configuration _configuration;
        private Editor _notes;
        private MoreDetails _moreDetails;
        private MoreDetailsView _moreDetailsView;
        /// <summary>
        /// Earlier count records passed in by the caller; when non-null they seed quantities, notes
        /// and custom-field values, and their presence allows the stored failed transaction to be
        /// deleted after success.
        /// </summary>
        private List<CycleCountInv> cycleCountInvs;

        /// <summary>
        /// One row per bin that has a non-empty Map; its order matches the row order in
        /// stackContainer, and its count decides whether submit, copy and more-details stay
        /// enabled.
        /// </summary>
        private readonly List<BinDetailsListItem> _cycleCountItemList = new List<BinDetailsListItem>();
        private Item _itemDetails = null;
        readonly Common _utility = new Common();
        public string ItemId { get; set; }
        public string ItemShortDesc { get; set; }
        public string ItemLongDesc { get; set; }
        /// <summary>
        /// When set by the caller, this page asks it to refresh its local data for ItemId after a
        /// successful post.
        /// </summary>
        public ItemSearchPage _itemSearchPage = null;
        /// <summary>
        /// Set only after a successful post, so a later back press from the scan overlay still asks
        /// the search page to refresh.
        /// </summary>
        public bool isBackReload = false;

        UDFs udfs = new UDFs();

        /// <summary>
        /// One layout per custom field whose type has a view (string, number, integer,
        /// multiselect), in configuration order; each holds the label at child 0 and the input at
        /// child 1.
        /// </summary>
        private List<StackLayout> _udfViewList;
        /// <summary>
        /// Holds the required-field error text built by AddCycleCountUDfs; the submit handler shows
        /// it and stops when it is not empty.
        /// </summary>
        private string message = "";
        /// <summary>
        /// Tag and type of the custom field whose scan button was last pressed; OnUDFScanFinished
        /// uses them to find the field that receives the scanned text.
        /// </summary>
        public string mUDFNameScan = "";
        public string mUDFDataType = "";
        private PostTransferReq _postTransReq;

        /// <summary>
        /// All three arguments are optional, but BindItemDetails reads item fields without a null
        /// check, so an Item must be supplied.
        /// </summary>
        public CycleCountDetailsPage(Item itemDetails = null, String titleText = null, List<CycleCountInv> cycleCountInvs = null)
        {
            InitializeComponent();
            setQuickScanView(quickScanView);
            // The title argument is kept here, while the header text itself comes from the
            // resource string.
            _transactionType = titleText;
            _itemDetails = itemDetails;
            // Stored before ShowCycleCountUDFs runs, because that method reads these records to
            // restore earlier custom-field values.
            this.cycleCountInvs = cycleCountInvs;
            pageHeader.GetAppHeader().HeaderSetter(AppResources.CycleCountDetailsTitle, OnBackButtonClicked, OnHomeButtonClicked);
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            SetPageHeader(pageHeader);
            // The location cannot be changed on this page; the count always uses the configured
            // default location.
            pageHeader.GetLocationPicker().PickerEnabled = false;
            pageHeader.GetLocationPicker().DropDownImageVisible = false;
            _configuration = ConfigurationManager.Instance.Configuration;
            // Built before BindItemDetails so the custom fields sit above the bin rows, and so
            // BindItemDetails can hide them when the item has no bins.
            ShowCycleCountUDFs();
            BindItemDetails(itemDetails);

            BindLocationDetails();
            BindingContext = this;
            // Copy-all is shown only when non-blind counting is allowed, so a blind count never
            // reveals the on-hand quantities.
            btnCopyAll.IsVisible = _utility.CanNonBlindCycleCount();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Leaves for the home page when the default location is a free-issue location or one
            // that does not allow counting; if the location is not found, the page stays.
            if (!(_configuration.LocationList is null))
            {
                var defaultLocIndex = _configuration.LocationList.FindIndex(x => x._Mnemonic == _configuration.DefaultLocation);
                if (defaultLocIndex >= 0)
                {
                    var currentLocation = _configuration.LocationList.ElementAt(defaultLocIndex);
                    if (currentLocation != null)
                    {
                        if (currentLocation._Type == Utility.LocationType.FreeIssue ||
                            _utility.CanCycleCount(currentLocation._Type) == false)
                        {
                            await _utility.PopToPage(Navigation, typeof(HomePage));
                        }
                    }
                }
            }
            
            // Rechecks the description labels' line counts each time the page appears, so their
            // expand state matches the text now shown.
            if(ShortDesc != null)
            {
                ShortDesc.ShortDescLabel.checkLineCount();
            }
            if (LongDesc != null)
            {
                LongDesc.LongDescLabel.checkLineCount();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            //set boolean flag to resize the label in case of rotation
            base.OnSizeAllocated(width, height);
            // Only labels that hold text are flagged, so empty descriptions are not remeasured
            // after a size change.
            if (!string.IsNullOrEmpty(ShortDesc.CustomLabelName.Text))
            {
                ShortDesc.CustomLabelName.OrientationChanged = true;
            }
            if (!string.IsNullOrEmpty(LongDesc.LongDescLabel.Text))
            {
                LongDesc.LongDescLabel.OrientationChanged = true;
            }
        }

        /// <summary>
        /// Passes the earlier records so the shared back handling knows whether the page was opened
        /// from a saved transaction.
        /// </summary>
        private async void OnBackButtonClicked(object sender, EventArgs args)
        {
            await HandleBackNavigation(cycleCountInvs);

        }

        private async void OnHomeButtonClicked(object sender, EventArgs args)
        {
            // Goes home only after the user confirms losing unsaved edits; cancelling keeps the
            // page as it is.
            if (await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle,
                   AppResources.LoseEditsHomeWarningMessage,
                    AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText))
            {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
        }

        /// <summary>
        /// Fills the description labels and the MoreDetails model, adds one row per mapped bin,
        /// then adds the notes editor and places the more-details view. The later enable/disable
        /// and message choices all depend on how many rows were added.
        /// </summary>
        void BindItemDetails(Item item)
        {
            // Reassigned for every mapped bin when earlier records exist, so after the loop it
            // holds the match, or null, for the last such bin; the notes are restored only from
            // that.
            CycleCountInv matchedInv = null;
            
            _moreDetails = new MoreDetails();
            ItemId = item._Id;

            ItemShortDesc = item._sDesc;
            ShortDesc.CustomLabelName.Text = ItemShortDesc;
            _moreDetails.ItemId = ItemId;
            _moreDetails.ItemShortDesc = ItemShortDesc;
            // The long description is shown only when it is present and differs from the short
            // one; for example, equal texts "Glove" and "Glove" leave the long label empty.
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

            if (!string.IsNullOrEmpty(item._ImageUrl))
            {
                itemImage.Source = item._ImageUrl;
            }
            _moreDetails.Attachments = item.Attachments;

            // Stock figures come from the item's entry for the default location; when there is
            // none, only the description and attachment fields of MoreDetails are filled and no
            // bin rows are made.
            var location = _utility.GetLoc(item, _configuration.DefaultLocation);
            if (location != null)
            {
                _moreDetails.Min = _utility.ConvertInt(location._Min);
                _moreDetails.Max = _utility.ConvertInt(location._Max);

                // A critical value that does not parse as an integer, such as an empty string, is
                // shown as 0.
                if (int.TryParse(location._Crit, out int result))
                    _moreDetails.Critical = result;
                else
                    _moreDetails.Critical = 0;

                _moreDetails.Roq = _utility.ConvertInt(location._ROQ);
                _moreDetails.Qoh = _utility.ConvertInt(location._QOH);
                _moreDetails.Uom = _utility.ConvertInt(location._UOMConvFactor);
                _moreDetails.Prq = _utility.ConvertInt(location._PRestockQ);
                _moreDetails.Ptiq = _utility.ConvertInt(location._PXferInQ);
                _moreDetails.Piq = _utility.ConvertInt(location._PIssueQ);
                _moreDetails.Ptoq = _utility.ConvertInt(location._PXferOutQ);
                _moreDetails.IssueUom = location._IssueUOM;
                _moreDetails.ReplMethod = location._ReplMethod;
                _moreDetails.Blocked = location._Blocked ? AppResources.BlockedYes : AppResources.BlockedNo;
                _moreDetails.EnableAutoRepl =
                    location._AutoReplenish ? AppResources.BlockedYes : AppResources.BlockedNo;

                // Bins with an empty Map are logged and skipped, and position only counts kept
                // bins, so rows are numbered 0, 1, 2 with no gaps.
                if (!(location.Bins is null) && (!(location.Bins.Bin is null)))
                {
                    int position = 0;
                    foreach (Bin responseBin in location.Bins.Bin)
                    {
                        string resBinMapValue = responseBin._Map;
                        if (!string.IsNullOrEmpty(resBinMapValue))
                        {
                            int itemQoh;
                            if (_utility.ConvertInt(location._UOMConvFactor) != 0)
                            {
                                itemQoh = responseBin._QOH;
                            }
                            else
                            {
                                App.LoggingService.Debug("UOM Conversion factor value 0");
                                itemQoh = responseBin._QOH;
                            }
                            var binDetailsListItem = new BinDetailsListItem(responseBin.BinID, resBinMapValue, itemQoh, _moreDetails.IssueUom, _configuration.TransactionType, position++);

                            // An earlier record is matched to a bin by its Map text, and its
                            // quantity prefills the row; bins with no match keep their default
                            // quantity.
                            if (cycleCountInvs != null && cycleCountInvs.Count > 0)
                            {
                                matchedInv = cycleCountInvs.Find(x => x._Map.Equals(resBinMapValue));
                                if (matchedInv != null)
                                {
                                    binDetailsListItem.UpdateQty(matchedInv._Qty);
                                }
                            }
                            
                            
                            _cycleCountItemList.Add(binDetailsListItem);
                            stackContainer.Children.Add(binDetailsListItem);
                        }
                        else
                        {
                            App.LoggingService.Debug("Invalid value of Map: " + responseBin._Map);
                        }
                    }
                }
                else
                {
                    App.LoggingService.Debug("No bin received for location " + location._Mnemonic);
                }
            }

            // With no bin rows, nothing can be counted: both messages are shown, submit, copy-all
            // and more-details are disabled and the custom fields are hidden.
            if( _cycleCountItemList.Count() == 0 )
            {
                binNotAssignedMsg.Text = AppResources.ItemNotAssignedBin;
                binNotAssignedDesc.Text = AppResources.ItemNotAssignedBinDesc;
                binNotAssignedDesc.IsVisible = true;
                binNotAssignedMsg.IsVisible = true;
                btnCopyAll.IsEnabled = false;
                btnCompleteCycleCount.IsEnabled = false;
                moreDetailsButton.IsEnabled = false;
                if (_udfViewList != null)
                {
                    foreach (StackLayout udfView in _udfViewList)
                    {
                        udfView.IsVisible = false;
                    }
                }

            }
            else if( _cycleCountItemList.Count() > 1 )
            {
                ignoreItemMsg.Text = AppResources.MultipleBinsInfoMsg;
                ignoreItemMsg.IsVisible = true;
            }

            // The notes editor exists only when at least one bin row was added; submit is disabled
            // otherwise, so the submit handler can read _notes without it being null.
            if (_cycleCountItemList.Count() > 0)
            {
                _notes = new Editor
                {
                    Style = (Style)Resources["Editor"],
                    HeightRequest = 80,
                    TextColor = Color.FromHex("#000000"),
                    BackgroundColor = Color.White
                };

                if (matchedInv != null)
                {
                    _notes.Text = matchedInv._Note;
                }

                stackContainer.Children.Add(new StackLayout
                {
                    Children =
                    {
                        new Label
                        {
                            Text = AppResources.TransactionNotes, Style = (Style) Resources["label"],
                            FontFamily = Application.Current.Resources["BoldFont"] as OnPlatform<string>
                        },
                        _notes,
                        new BoxView
                        {
                            HeightRequest = 1, BackgroundColor = Color.FromHex("#CDCDCD"), Margin = 5
                        }
                    },
                });
            }

            // Built once here, so the detail tab buttons and the connectivity handlers can use
            // _moreDetailsView afterward.
            _moreDetailsView = new MoreDetailsView(_moreDetails, _configuration.TransactionType);


            // Positioned at the top of parentContainer with the parent's full width and a height
            // 92 less than the parent; for example, a parent 800 high gives a view 708 high.
            parentContainer.Children.Add(_moreDetailsView,
                null,
                Constraint.RelativeToParent((parent) =>
                {
                    return 0;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Width;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Height - 92;
                }));
        }

        void BindLocationDetails()
        {

            if (!(_configuration.LocationList is null))
            {
                var defaultLocIndex = _configuration.LocationList.FindIndex(x => x._Mnemonic == _configuration.DefaultLocation);
                if (defaultLocIndex >= 0)
                {
                    var currentLocation = _configuration.LocationList.ElementAt(defaultLocIndex);
                }
            }
        }

        /// <summary>
        /// Asks each bin row to copy its own quantity into the count field; the button is only
        /// shown when non-blind counting is allowed.
        /// </summary>
        void OnCopyAllBtnPressed(object sender, EventArgs args)
        {
            foreach (var currentItem in _cycleCountItemList)
            {
                currentItem.CopyItemQty();
            }
        }
        
        /// <summary>
        /// Builds one CycleCountInv per bin whose quantity parses as an integer, for example "12"
        /// gives 12 while "" or "1.5" is logged and skipped. Required custom fields are checked
        /// before the empty-list check, so a missing field is reported first.
        /// </summary>
        async void OnCompleteCycleCountBtnPressed(object sender, EventArgs args)
        {
            List<CycleCountInv> inv = new List<CycleCountInv>();
            foreach (var currentItem in _cycleCountItemList)
            {
                var itemQty = currentItem.GetItemQty();
                if (int.TryParse(itemQty, out int result))
                {
                    // Every record shares the same notes, item, location and user; only Map, BinID
                    // and the quantity differ, with PreQty set to the same counted value.
                    var invDetails = new CycleCountInv
                    {
                        _Note = _notes.Text,
                        ItemID = _itemDetails.ItemID,
                        _LocMnemonic = _configuration.DefaultLocation,
                        LocID = Settings.CurrentLocationID,
                        _ItemID = ItemId,
                        _Qty = result,
                        _UserName = _configuration.UserDetails._UserName,
                        _Map = currentItem.Map,
                        BinID = currentItem.BinID,
                        PreQty = result,

                        Bins = null,
                        Refs = null,
                        Udfs = null

                    };
                    // Called once per record, so each record gets its own copy of the custom-field
                    // values, and message reflects the last call.
                    AddCycleCountUDfs(invDetails);
                    inv.Add(invDetails);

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

            // Reached when no bin held a parsable quantity; nothing is posted.
            if (inv.Count < 1)
            {
                App.LoggingService.Debug("No valid cycle count field found");
                await CustomAlertManager.Instance.DisplayAlert("Errors", AppResources.CycleCountInvalidInputDialogMsg, AppResources.OkButtonTitle);
                return;
            }
            await PostCompleteCycleCountData(inv);
        }

        /// <summary>
        /// The two tab handlers switch visibility between the bin list and the more-details view
        /// and swap the two button colours.
        /// </summary>
        void OnDetailsButtonClicked(object sender, EventArgs e)
        {
            detailsButton.BackgroundColor = Color.FromHex("#2F82B2");
            moreDetailsButton.BackgroundColor = Color.FromHex("#323A45");
            detailsView.IsVisible = true;
            _moreDetailsView.IsVisible = false;
        }

        void OnMoreDetailsButtonClicked(object sender, EventArgs e)
        {
            detailsButton.BackgroundColor = Color.FromHex("#323A45");
            moreDetailsButton.BackgroundColor = Color.FromHex("#2F82B2");
            detailsView.IsVisible = false;
            _moreDetailsView.IsVisible = true;
            // The description labels are measured again only after the view is made visible.
            _moreDetailsView.longDescHyperlinkExpandable.LongDescLabel.checkLineCount();
            _moreDetailsView.shortDesc.ShortDescLabel.checkLineCount();
        }

        /// <summary>
        /// Shows the scan overlay in its issuing state, posts all records in one CycleCount
        /// transaction and handles three outcomes: success, an error with details, or any other
        /// result.
        /// </summary>
        async Task PostCompleteCycleCountData(List<CycleCountInv> inv)
        {
            quickScanView.IsVisible = true;
            quickScanView.ItemIssuing(ItemId, "0");

            var client = new Plugin.RestClient.RestClient<ResponseDetails>();
            ResponseDetails response = await DataManager.Instance.Transaction<CycleCountInv>(TransactionType.CycleCount, _configuration.CurrentCompany, _configuration.Token,
                                    _configuration.AppEndPoint, inv, false);

            // Success means the status text equals "OK", the name of HttpStatusCode.OK; then the
            // saved failed transaction is removed and the result stays on screen for 2 seconds
            // before the page goes back.
            if (response != null && response.ResponseMessage.Status != null && response.ResponseMessage.Status._Text == System.Net.HttpStatusCode.OK.ToString())
            {
                quickScanView.ProcessTransactionResult(ItemId, true);
                await DeleteFailedTransaction();
                isBackReload = true;
                await Task.Delay(2000);

                quickScanView.IsVisible = false;

                if(_itemSearchPage != null)
                {
                    _itemSearchPage.updateLocalDbData(ItemId);
                }
                await HandleBackNavigation(cycleCountInvs);
            }
            else if(response != null && response.ResponseMessage.Error.ErrorDetails != null && response.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0)
            {
                quickScanView.ProcessTransactionResult(ItemId, false, AppResources.OperationErrorTitle, response.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView);
            }
            else
            {
                //If the transaction could not be completed, return to the home screen.
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
        }
        /// <summary>
        /// Hides the overlay and goes back; the search page is refreshed only if a post already
        /// succeeded.
        /// </summary>
        async void OnBackButtonPressedQuickScanView(object sender, EventArgs args)
        {
            quickScanView.IsVisible = false;
            if (isBackReload && _itemSearchPage != null)
            {
                _itemSearchPage.updateLocalDbData(ItemId);
            }

            await HandleBackNavigation(cycleCountInvs);
        }

        /// <summary>
        /// Runs only when the page was opened with earlier records and a failed transaction is
        /// stored; clearing the configuration field afterward stops it from being removed twice.
        /// </summary>
        private async System.Threading.Tasks.Task DeleteFailedTransaction()
        {
            if (_configuration.currentFailedTransactionWithDetail != null && cycleCountInvs != null)
            {
                await DataManager.Instance.RemoveFailedTransactionWithDetails(_configuration.currentFailedTransactionWithDetail);
                _configuration.currentFailedTransactionWithDetail = null;
            }
        }

        /// <summary>
        /// The two connectivity handlers pass the current online state to the more-details view
        /// when it exists.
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
        /// Reads each supported custom field's current input from _udfViewList and stores the
        /// non-empty values on the given record. It rebuilds message from empty on every call,
        /// adding the name of each required field left blank.
        /// </summary>
        private void AddCycleCountUDfs(CycleCountInv cycleCount)
        {
            message = string.Empty;
            DestockUDFs _UdfsValues = new DestockUDFs();
            List<DestockUDF> _DestockUdf = new List<DestockUDF>();
            if (_configuration.CycleCountUdfDetails != null)
            {
                // Only string, number, integer and multiselect fields are submitted. The check on _Type
                // below repeats this same filter, so it is always true.
                List<UDF> _UdfContent = _configuration.CycleCountUdfDetails.UDF.Where(x => x._DataType.ToLower() == "string" || x._DataType.ToLower() == "number" || x._DataType.ToLower() == "integer" || x._DataType.ToLower() == "multiselect").ToList();
                for (int i = 0; i < _UdfContent.Count(); i++)
                {
                    var _UdfContentStackLayoutView = _UdfContent.ElementAt(i);
                    var _Type = _UdfContentStackLayoutView._DataType.ToLower();
                    if (new[] { "string", "number", "integer", "multiselect" }.Contains(_Type))
                    {
                        var _DestockUDF = new DestockUDF();
                        _DestockUDF._Name = _UdfContentStackLayoutView._Name;
                        switch (_Type)
                        {
                            case "string":
                            case "number":
                            case "integer":
                                // _udfViewList holds one view for every custom field that has a
                                // supported type, and _UdfContent keeps the same types in the
                                // same order, so the index i points at the field's view.
                                _DestockUDF._Value = ((CustomEntry)((StackLayout)_udfViewList[i]).Children.ToList()[1]).Text;
                                break;
                            // A multiselect value is the control's selectedUdfValues text; when
                            // nothing is selected the value stays null.
                            case "multiselect":
                                if (((UDFEntry)((StackLayout)_udfViewList[i]).Children.ToList()[1]).selectedUdfValues != null)
                                {
                                    _DestockUDF._Value = ((UDFEntry)((StackLayout)_udfViewList[i]).Children.ToList()[1]).selectedUdfValues;
                                    break;
                                }
                                _DestockUDF._Value = null;
                                break;
                            default:
                                _DestockUDF._Value = null;
                                break;
                        }
                        // Null and empty values are not sent, but a required field is still
                        // checked below, so leaving it blank adds to message.
                        if (_DestockUDF._Value != null && (_DestockUDF._Value != ""))
                        {
                            _DestockUdf.Add(_DestockUDF);
                        }
                        // A field counts as required when its label text contains "*", which
                        // ShowCycleCountUDFs adds as a "* " prefix; for example, a required field
                        // named Lot has the label "* Lot:" and a blank value adds " Lot" plus the
                        // IsRequired text.
                        if (((Label)((StackLayout)_udfViewList[i]).Children.ToList()[0]).Text.Contains("*") && string.IsNullOrEmpty(_DestockUDF._Value))
                        {
                            message = message + " " + _DestockUDF._Name + " " + AppResources.IsRequired;
                        }
                    }
                    // The same list is assigned on each pass, so after the loop the record holds
                    // every collected value.
                    _UdfsValues.Udf = _DestockUdf;
                    cycleCount.Udfs = _UdfsValues;

                }
            }
            else
            {
                cycleCount.Udfs = null;
            }
        }

        /// <summary>
        /// Creates a labelled input for each configured custom field of a supported type and adds
        /// it to stackContainer and _udfViewList in configuration order; fields of other types get
        /// no view.
        /// </summary>
        public void ShowCycleCountUDFs()
        {
            udfs = new UDFs();
            udfs = _configuration.CycleCountUdfDetails;
            if (udfs != null && udfs.UDF.Count() > 0)
            {
                _udfViewList = new List<StackLayout>();
                for (int i = 0; i < udfs.UDF.Count(); i++)
                {
                    var _UdfDetails = udfs.UDF.ElementAt(i);
                    var _Label = string.IsNullOrWhiteSpace(_UdfDetails._Name) ? string.Empty : _UdfDetails._Name;
                    // A value saved in the earlier records takes priority over the configured
                    // default value when the entry is filled.
                    var _Details = GetFailedTransactionDetailsForUDF(_UdfDetails._Name);
                    // Only an _IsReq that parses as true marks the field required; unparsable text
                    // such as "yes" leaves it optional.
                    if (bool.TryParse(_UdfDetails._IsReq, out bool mandatory) && mandatory)
                    {
                        _Label = "* " + _Label;
                    }
                    StackLayout _UdfStackView = null;
                    switch (_UdfDetails._DataType.ToLower())
                    {
                        case "string":
                        case "number":
                        case "integer":
                            var _Type = _UdfDetails._DataType.ToLower();
                            var Entry = new CustomEntry
                            {
                                Style = (Style)Resources["Entry"],
                                ClassId = _Label,
                                HeightRequest = 50,
                                BarcodeOutSideActive = true,
                                BarCodeUDFType = _Type,
                                BarCodeTag = _Label,
                                BackgroundColor = Color.Transparent,
                                Keyboard = _Type.Equals("number") || _Type.Equals("integer") ? Keyboard.Numeric : Keyboard.Text,
                                Text = _Details != null ? _Details._Value : _UdfDetails._DataValues,
                                AutomationId = $"UDFEntry_StringNumberInteger_{i}"
                            };
                            // Removing the handler before adding it keeps a single subscription on
                            // this control.
                            Entry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                            Entry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                            _UdfStackView = new StackLayout
                            {
                                Children =
                                {
                                    new Label
                                    {
                                        AutomationId = $"UDFName_{i}",
                                        Text = $"{_Label}:",
                                        Margin = new Thickness(10, 0,0,0),
                                        FontSize = 15,
                                        Style = (Style) Resources["labelForUDF"]
                                    },
                                    Entry,
                                    new BoxView
                                    {
                                        HeightRequest = 1, BackgroundColor = Color.FromHex("#CDCDCD"), Margin = 5
                                    }
                                }
                            };
                            break;
                        case "multiselect":
                            List<PopUpContentModel> _UdfMultiSelectValues = new List<PopUpContentModel>();
                            // Options are split on '|' and empty parts are dropped; for example
                            // "A||B|" gives the two options A and B.
                            var _UdfArray = _UdfDetails._DataValues.Split('|');
                            for (int j = 0; j < _UdfArray.Length; j++)
                            {
                                var _Data = _UdfArray[j];
                                if (!(_Data == ""))
                                {
                                    _UdfMultiSelectValues.Add(new PopUpContentModel { DisplayVal = _Data });
                                }
                            }
                            UDFEntry _CustomMultiSelect = new UDFEntry(_UdfMultiSelectValues, PopupListContentView, false, _Label, _UdfDetails._DataType.ToLower(), true);
                            _CustomMultiSelect.AutomationId = $"UDFEntry_Multiselect_{i}";
                            _CustomMultiSelect.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                            _CustomMultiSelect.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                            _UdfStackView = new StackLayout
                            {
                                Children =
                                {
                                    new Label
                                    {
                                        AutomationId = $"UDFName_{i}",
                                        Text = $"{_Label}:",
                                        Margin = new Thickness(10, 0,0,0),
                                        FontSize = 15,
                                        Style = (Style) Resources["labelForUDF"]
                                    },
                                    _CustomMultiSelect,
                                    new BoxView
                                    {
                                        HeightRequest = 1, BackgroundColor = Color.FromHex("#CDCDCD"), Margin = 5
                                    }
                                }
                            };
                            break;
                    }
                    if (_UdfStackView != null)
                    {
                        _udfViewList.Add(_UdfStackView);
                        stackContainer.Children.Add(_UdfStackView);
                    }
                }
            }
        }

        /// <summary>
        /// Records which field asked for a scan, then opens the scanner once camera permission is
        /// granted, asking for it if needed; if the request is refused, the app settings are
        /// opened.
        /// </summary>
        async void UDFScannerClickedEvent(object sender, EventArgs e)
        {
            var customButton = (BarCodeCustomButton)sender;
            // BarCodeTag holds the field's label text, which is the same value as the entry's
            // ClassId, so OnUDFScanFinished can find the field again.
            mUDFNameScan = customButton.BarCodeTag;
            mUDFDataType = customButton.BarCodeUDFType;

            if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(
                Plugin.Permissions.Abstractions.Permission.Camera) == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                ShowQuickScan();
                return;
            }

            var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(
                Plugin.Permissions.Abstractions.Permission.Camera);

            if (results[Plugin.Permissions.Abstractions.Permission.Camera]
           == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                ShowQuickScan();
                return;
            }
            DataManager.Instance.OpenSettings(Navigation);
        }

        async void ShowQuickScan()
        {
            // The scanner opens only after the DataManager permission check succeeds as well;
            // otherwise nothing happens.
            bool CameraStatus = await DataManager.Instance.checkPermissions(Navigation);

            if (CameraStatus)
            {
                // The scan result arrives in OnUDFScanFinished.
                DependencyService.Get<IBarcodeScanner>().openNativeScanner(OnUDFScanFinished, null, null, null);
            }
        }

        private DestockUDF GetFailedTransactionDetailsForUDF(string udfName)
        {
            var cycleCountDetails = cycleCountInvs?.FirstOrDefault();
            if (cycleCountDetails != null)
            {
                // Saved custom field values come from the first record of the earlier count. This
                // assumes every record carries the same Udfs. A record without Udfs gives no value.
                return cycleCountDetails.Udfs?.Udf?.Find(u => u._Name.Equals(udfName));
            }
            return null;
        }

        /// <summary>
        /// Plays the notification sound, then writes the scanned text into the field chosen by the
        /// last scan button press, matching the recorded tag against the entry's ClassId or the
        /// multiselect's UDFName.
        /// </summary>
        public void OnUDFScanFinished(object sender, String itemId)
        {
            AudioManager.Instance.Notify();
            UDFs _CycleCountUdfDetails = new UDFs();
            _CycleCountUdfDetails = _configuration.CycleCountUdfDetails;
            if (_CycleCountUdfDetails != null && _CycleCountUdfDetails.UDF.Count() > 0 &&
                _udfViewList.Any())
            {
                for (int i = 0; i < _udfViewList.Count(); i++)
                {
                    var _ItemContent = _udfViewList[i];
                    if (_ItemContent.Children.Any())
                    {
                        foreach (var content in _ItemContent.Children)
                        {
                            // The check uses the exact runtime type, so only CustomEntry and
                            // UDFEntry controls are matched; the label and separator children are
                            // skipped.
                            if (mUDFDataType == "string" || mUDFDataType == "number")
                            {
                                if (content.GetType() == typeof(CustomEntry))
                                {
                                    var UdfCustomEntryView = (CustomEntry)content;
                                    if (mUDFNameScan == UdfCustomEntryView.ClassId)
                                    {
                                        UdfCustomEntryView.Text = itemId;
                                    }
                                }
                            }
                            else if (mUDFDataType == "multiselect")
                            {
                                if (content.GetType() == typeof(UDFEntry))
                                {
                                    var UDFMultiSelectView = (UDFEntry)content;
                                    if (mUDFNameScan == UDFMultiSelectView.UDFName)
                                    {
                                        // For multiselect fields the control handles the scanned
                                        // text itself through AfterQRCodeScan instead of having
                                        // its text set directly.
                                        UDFMultiSelectView.AfterQRCodeScan(itemId);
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
