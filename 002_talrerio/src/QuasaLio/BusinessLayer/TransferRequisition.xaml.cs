/*
 * Lets the user create a transfer requisition: pick a source and a destination location, add
 * items, set a due date, notes and UDF values, then submit. The constructor wires the two location
 * pickers, the header location picker and the notes editor. OnSelectButtonClicked opens
 * OptionSearchPage to add items. OnAppearing calls BindBatchItemList and enables the transfer
 * button only when _batchItemList has entries. OnTransferButtonClicked checks the input, builds
 * one CreateTransferReq from the pickers, UDF views, notes and batch lines, submits it and then
 * resyncs requisitions. Back, home and a declined destination change clear the batch items, both
 * in the shared configuration and on screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SQLite;
using SQLiteNetExtensions.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using static System.Net.WebRequestMethods;

namespace QuasaLio.BusinessLayer
{
    public partial class TransferRequisition : BasePage
    {
        /// <summary>
        /// UDF rows. In each row Children[0] is the Label, whose text holds "*" when the field is
        /// required, and Children[1] is the input. OnTransferButtonClicked reads the rows by the
        /// same index as the filtered UDF definitions, so the two lists must stay in the same
        /// order.
        /// </summary>
        private List<StackLayout> _udfViewList;
        private Requisition _itemDetails;
        private Configuration _configuration;
        /// <summary>
        /// When either this field or _postRestockReq is non-null, confirming back navigation
        /// returns to FailedTransactionPage instead of popping one page.
        /// </summary>
        private PostTransferReq _postTransReq;
        private PostRestockReq _postRestockReq;
        private CustomEditor _notes;
        CustomEditor transactionEditorNotes;
        public string DestinationLoc { get; set; }
        public string DueDate { get; set; }
        public CustomEntry customEntryUDF;
        /// <summary>
        /// Holds the last non-null selection from the destination picker's change event.
        /// </summary>
        Loc TempLocation;
        List<Loc> selectedLocations;

        /// <summary>
        /// Toggled by the quick scan view's back handler. OnBackButtonPressed reads it and resets
        /// it, so a hardware back press only closes the scan view instead of leaving the page.
        /// </summary>
        bool isAndroidBack;

        /// <summary>
        /// Set by the tap handlers to record which picker, destination or source, was opened last.
        /// </summary>
        bool isDestinationLoc;
        bool isSourceLoc;
        public DateTime selectedDate;
        public float EPSILON { get; private set; }
        /// <summary>
        /// Starts false and becomes true after the first source picker tap. Its negation is passed
        /// to OpenPicker, so only picker openings before that tap receive true.
        /// </summary>
        private bool IsCreateTransfer;
        private List<ReceiveListItem> _receiveItemList = new List<ReceiveListItem>();//APP-3946
        private List<ReceiveListItem> _receiveListForOpenQTy = new List<ReceiveListItem>();   //APP-3947
        private Common _utility = new Common();
        /// <summary>
        /// Last accepted destination, restored when the user declines a location change that would
        /// discard batch items.
        /// </summary>
        Loc destPreviousLocation = new Loc();
        Loc sourcePreviousLocation = new Loc();
        /// <summary>
        /// Filled from the tapped scanner button's tags just before the quick scan view opens, so
        /// the scan result can be matched to one UDF.
        /// </summary>
        public String mUDFNameScan = "";
        public String mUDFDataType = "";

        UDFs udfs = new UDFs();
        public ReceiveSearchPage receiveSearchPage;
        private List<BatchListItem> _batchItemList = new List<BatchListItem>();
        /// <summary>
        /// All three arguments are optional; only the two post requests are kept, and they decide
        /// where back navigation returns.
        /// </summary>
        public TransferRequisition(Requisition item = null, PostRestockReq postRestockReq = null, PostTransferReq postTransferReq = null)
        {
            InitializeComponent();
            setQuickScanView(quickScanView);
            _configuration = ConfigurationManager.Instance.Configuration;
            destinationLocPicker.CustomPickerPopUp = LocationPickerPopup;
            destinationLocPicker.TapEventChanged += DestinationLocPicker_Tapped;
            destinationLocPicker.SelectedIndexChanged += DestinationLocationPickerSelectedIndexChanged;

            sourceLocPicker.CustomPickerPopUp = LocationPickerPopup;
            sourceLocPicker.TapEventChanged += SourceLocPicker_Tapped;
            sourceLocPicker.SelectedIndexChanged += SourceLocationPickerSelectedIndexChanged;
            // The picker popups and event handlers are attached just above, before the location
            // details are bound.
            BindLocationDetails();
            _postRestockReq = postRestockReq;
            _postTransReq = postTransferReq;

            transactionNote.IsVisible = true;
            // The notes editor is built in code, not XAML, with a 1024-character limit. Focusing
            // it hides the tooltip, like every other interaction on the page.
            transactionEditorNotes = new CustomEditor { Style = (Style)Resources["Editor"], HeightRequest = 80, isEdit = true, MaxLength = 1024, AutomationId = "TransactionEditorNotes", BackgroundColor = Color.White };
            transactionEditorNotes.OnFocused += TransactionEditorNotes_OnFocused;
            stackEditor.Children.Add(transactionEditorNotes);
            // Only in CreateTransfer mode does the header get its title and its back and home
            // handlers, the action button show transfer wording, and GetExtraFields run.
            if (_configuration.TransactionType == TransactionType.CreateTransfer)
            {
                pageHeader.GetAppHeader().HeaderSetter(AppResources.TransferRequisitionLabel, OnBackButtonClicked, OnHomeButtonClicked, null);
                destinationLocLbl.IsVisible = true;
                RecieveButton.Text = AppResources.TransferButton;
                receiveItemsText.Text = AppResources.ItemsToTransfer;
                receiveItemsText.HorizontalOptions = LayoutOptions.CenterAndExpand;
                GetExtraFields();
            }

            pageHeader.GetLocationPicker().LocationPickerPopup = this.LocationPickerPopup;
            SetPageHeader(pageHeader);

            pageHeader.GetLocationPicker().PickerEnabled = true;
            pageHeader.GetLocationPicker().DropDownImageVisible = true;
            pageHeader.GetLocationPicker().IsCreateTransfer = true;
                // The header location picker gets its own change and tap listeners, separate from
                // the source and destination pickers on the page.
                pageHeader.GetLocationPicker().SetIndexChangedListener(HeaderLocationPickerSelectedIndexChanged);
                pageHeader.GetLocationPicker().SetTappedEventListener(HeaderLocationPickerTappedEvent);
         

            BindGlobaLFailedTransactionDetails();
            BindingContext = this;
            // The due date cannot be set before the moment the page was built.
            datePicker.MinimumDate = DateTime.Now;
            // A newline character fills the resource string's placeholder, so the tooltip title
            // spans two lines.
            tooltip.Text = string.Format(AppResources.TransferReqToolTipTitle, '\n');


        }

        private void TransactionEditorNotes_OnFocused(object sender, EventArgs e)
        {
            DismissToolTip();
        }

        public DateTime minimumDate = DateTime.Now;

        /// <summary>
        /// The page runs this on every appearance, including when OptionSearchPage returns, so the
        /// item list and button state reflect the current configuration.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The null-conditional Count makes the comparison false when BatchItems is null, which
            // hides the container.
            stackItemsContainer.IsVisible = _configuration.BatchItems?.Count > 0;
            if (_receiveItemList != null)
            {
                foreach (ReceiveListItem data in _receiveItemList)
                {
                    // Short description labels recheck their line count, because layout can change
                    // while the page is hidden.
                    data.shortDesc.ShortDescLabel.checkLineCount();
                }
            }

            // In Receive or OutboundTransfer mode, a failed permission check pops back to
            // HomePage. No return follows, so the rest of the method still runs.
            if (_configuration.TransactionType == TransactionType.Receive)
            {
                if (!_utility.CanReceive())
                {
                    await _utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
            else if (_configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                if (!_utility.CanTransfer())
                {
                    await _utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
            BindBatchItemList();

            // The comparison is false for both a null and an empty list, so the transfer button
            // stays disabled until at least one batch item exists.
            RecieveButton.IsEnabled = _batchItemList?.Count > 0;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DismissToolTip();
        }

        public void DismissToolTip()
        {
            ToolTipParent.IsVisible = false;
        }

        async void OnSelectButtonClicked(object sender, EventArgs args)
        {
            // The page is disabled while the locations are checked, and every branch re-enables
            // it.
            IsEnabled = false;
            DismissToolTip();
            if (destinationLocPicker.SelectedItem == null || sourceLocPicker.SelectedItem == null)
            {
                IsEnabled = true;
                await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.LocationError, AppResources.OkButtonTitle);
            }
            else if (destinationLocPicker.SelectedItem == sourceLocPicker.SelectedItem)
            {
                IsEnabled = true;
                await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.SameLocationError, AppResources.OkButtonTitle);
            }
            else
            {
                IsEnabled = true;
                // The mode switches to CreateTransfer before OptionSearchPage opens, so it works
                // in transfer mode with both locations.
                _configuration.TransactionType = TransactionType.CreateTransfer;
                OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.TransferRequisitionLabel, destinationLocPicker.SelectedItem as Loc, sourceLocPicker.SelectedItem as Loc, false);
                await Navigation.PushAsync(optionSearchPage, true);
            }
            IsEnabled = true;
        }

        async void OnDateSelected(object sender, EventArgs args)
        {
        }

        async void OnTransferButtonClicked(object sender, EventArgs args)
        {
            DismissToolTip();

            // Without connectivity nothing is built or sent, because requisitions are only
            // submitted online.
            if (!_utility.IsConnectedToInternet())
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.InternetNotPresent,
                    AppResources.CreateTransferConnectionError, AppResources.OkButtonTitle);
                return;
            }
            // Collects one message per required UDF left empty. The messages are shown together
            // after the lines are built, and nothing is submitted.
            string emptyUDF = "";
            if (destinationLocPicker.SelectedItem == null || sourceLocPicker.SelectedItem == null)
            {
                IsEnabled = true;
                await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.LocationError, AppResources.OkButtonTitle);
            }
            else if (destinationLocPicker.SelectedItem == sourceLocPicker.SelectedItem)
            {
                IsEnabled = true;
                await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.SameLocationError, AppResources.OkButtonTitle);
            }
            else if (_configuration.TransactionType == TransactionType.CreateTransfer)
            {

                List<CreateTransferReq> restockReqs = new List<CreateTransferReq>();
                // Quoted T and Z are copied as literal characters, so the picked date at midnight
                // is sent as the date followed by T00:00:00Z.
                string inputDateFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";
                var restockReq = new CreateTransferReq
                {
                    _DestLocMnemonic = (destinationLocPicker.SelectedItem as Loc)._Mnemonic,
                    _SourceLocMnemonic = (sourceLocPicker.SelectedItem as Loc)._Mnemonic,
                    _DueDate = datePicker.Date.ToString(inputDateFormat),
                    _Note = transactionEditorNotes?.Text //add notes for edit the notes in request
                };

                //add the udfs data in Postrestock request 

                var txnUDF = new TransferUDFs();
                List<TransferUDF> listUDF = new List<TransferUDF>();
                if (_configuration.CreateTransferUdfDetails != null)
                {
                    // Only string, number, integer and multiselect UDFs are kept, compared
                    // case-insensitively. Index i into this filtered list is also the index into
                    // _udfViewList.
                    var updatedUDF = _configuration.CreateTransferUdfDetails.UDF?.Where(x => x._DataType.ToLower() == "string"
                            || x._DataType.ToLower() == "number" || x._DataType.ToLower() == "integer" || x._DataType.ToLower() == "multiselect").ToList();
                    for (int i = 0; i < updatedUDF?.Count(); i++)
                    {
                        var items = updatedUDF.ElementAt(i);
                        string itemType = items._DataType.ToLower();
                        if (new string[] { "string", "number", "integer", "multiselect" }.Contains(itemType))
                        {
                            TransferUDF mUDF = new TransferUDF { _Name = items._Name };
                            switch (itemType)
                            {
                                case "string":
                                case "number":
                                case "integer":
                                    // These types use a CustomEntry as the row's input, and its
                                    // raw Text is sent unconverted.
                                    mUDF._Value = ((CustomEntry)_udfViewList[i].Children[1]).Text;
                                    break;

                                case "multiselect":
                                    // Multiselect rows use a UDFEntry, and its selectedUdfValues
                                    // are sent as the value.
                                    if (((UDFEntry)_udfViewList[i].Children[1]).selectedUdfValues != null)
                                        mUDF._Value = ((UDFEntry)_udfViewList[i].Children[1]).selectedUdfValues;
                                    else mUDF._Value = null;
                                    break;

                                default:
                                    mUDF._Value = null;
                                    break;
                            }
                            // Empty and null values are not sent, but they are still checked
                            // against the required marker below.
                            if (mUDF._Value != null && mUDF._Value != "")
                            {
                                listUDF.Add(mUDF);
                            }
                            // A label containing "*" marks a required field. For example, an empty
                            // UDF named Lot appends " Lot " plus the IsRequired text to emptyUDF.
                            if (((Label)_udfViewList[i].Children[0]).Text.Contains("*"))
                            {
                                if (String.IsNullOrEmpty(mUDF._Value))
                                    emptyUDF = emptyUDF + " " + mUDF._Name + " " + AppResources.IsRequired;
                            }
                        }
                        // Both assignments repeat on every iteration. When no UDF passes the
                        // filter, Udfs is never assigned in this branch.
                        txnUDF.Udf = listUDF;
                        restockReq.Udfs = txnUDF;

                    }
                }
                else restockReq.Udfs = null; //else part return null value of Udfs object

                //add the txn note in the request for edited notes
                if (!string.IsNullOrEmpty(transactionEditorNotes.Text))
                {
                    restockReq._Note = transactionEditorNotes.Text; //add a editor notes
                }
                else
                {
                 restockReq._Note="";
                }

                var model = new PostLines();
                List<PostLine> list = new List<PostLine>();
                int lineCount = 0;
                // Only whole-number quantities above zero become lines. Line numbers go up by 10
                // per kept line, so quantities "3", "0", "abc", "5" give lines "10" and "20". Zero
                // is skipped silently, and only the non-numeric value is logged.
                foreach (BatchListItem item in _batchItemList)
                {
                    int parsedInt;
                    if (Int32.TryParse(item.getItemQuantity(), out parsedInt))
                    {
                        if (parsedInt > 0)
                        {
                            lineCount = lineCount + 10;
                            var line = new PostLine
                            {
                                _Qty = item.getItemQuantity(),
                                _LineNum = lineCount.ToString(),
                                _Id = item.batchItem.Item._Id,
                                Udfs = null,
                                Bins = null
                            };
                            list.Add(line);
                        }
                    }
                    else
                    {
                        App.LoggingService.Debug("Invalid qty encountered , ignoring");
                    }
                }
                // UDF validation is reported only here, after the lines are built, so missing
                // required fields block the submission.
                if (!string.IsNullOrEmpty(emptyUDF))
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, emptyUDF, AppResources.OkButtonTitle);
                    return;
                }
                // The list is never null here; the check that counts is that at least one valid
                // line exists.
                if (list != null && list.Count > 0)
                {
                    model.Line = list;
                    restockReq.Lines = model;
                    restockReqs.Add(restockReq);
                    await SubmitTransferRequest(restockReqs);
                    // After submitting, transfer requisitions and their lines are fetched again,
                    // but only while a connection is present.
                    if (DataManager.Instance.IsConnectedToIntrenet())
                    {
                        await BackgroundSyncService.Instance.GetTransferRequistions();
                        await BackgroundSyncService.Instance.GetTransferRequistionLines();
                    }

                }
                else
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.ReceiveQuantityError, AppResources.OkButtonTitle);
                }
            }
            else
            {
                // Reached when both locations are valid but the page is not in CreateTransfer
                // mode.
                await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.CreateRequisitionError, AppResources.OkButtonTitle);
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press. Control returns to the platform only
        /// when the search page needs a reload.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            if (receiveSearchPage != null)
            {
                if (receiveSearchPage.isBackReload)
                {
                    receiveSearchPage.reloadData();
                    quickScanView.IsVisible = false;
                    return base.OnBackButtonPressed();
                }
                else
                {
                    // Reached when the quick scan view's back was pressed an odd number of times.
                    // The flag resets and only the scan view closes.
                    if (isAndroidBack)
                    {
                        isAndroidBack = !isAndroidBack;
                        quickScanView.IsVisible = false;
                        return true;
                    }
                }
            }
            quickScanView.IsVisible = false;
            // The override must return synchronously, so the confirmation dialog is started
            // without awaiting it, and the press is consumed.
            HandleBackNavigation();

            return true;
        }

        async void OnBackButtonClicked(object sender, EventArgs args)
        {
            DismissToolTip();
            await HandleBackNavigation();
        }

        /// <summary>
        /// Asks before discarding edits. On confirm, a page opened from a failed transaction
        /// returns to FailedTransactionPage and keeps its batch items. Otherwise the items are
        /// cleared from configuration, the local list and the screen before popping.
        /// </summary>
        async Task HandleBackNavigation()
        {
            var action = await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseEditsWarningMessage, AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText);
            if (action)
            {
                if (_postRestockReq != null || _postTransReq != null)
                {
                    await _utility.PopToPage(Navigation, typeof(FailedTransactionPage));
                }
                else if (Navigation.NavigationStack.Count > 0)
                {
                    _configuration.BatchItems?.Clear();
                    _batchItemList.Clear();
                    stackItemListContainer.Children.Clear();
                    stackItemsContainer.IsVisible = _configuration.BatchItems?.Count > 0;
                    await Navigation.PopAsync();
                }
            }
        }

        async void OnHomeButtonClicked(object sender, EventArgs args)
        {
            DismissToolTip();
            // Confirming the warning clears the batch items the same way as back navigation, then
            // pops to HomePage.
            var action = await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseEditsHomeWarningMessage, AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText);
            if (action)
            {
                _configuration.BatchItems?.Clear();
                _batchItemList.Clear();
                stackItemListContainer.Children.Clear();
                stackItemsContainer.IsVisible = _configuration.BatchItems?.Count > 0;
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
        }

        async void OnBackButtonPressedQuickScanView(object sender, EventArgs args)
        {
            // This toggle is read by OnBackButtonPressed when no reload is pending.
            isAndroidBack = !isAndroidBack;
            // When the search page asks for a reload, it is refreshed and this page is popped.
            // Otherwise only the scan view is hidden.
            if (receiveSearchPage != null && receiveSearchPage.isBackReload)
            {
                receiveSearchPage.reloadData();
                quickScanView.IsVisible = false;
                if (Navigation.NavigationStack.Any())
                {
                    await Navigation.PopAsync();
                }

            }
            else
            {
                quickScanView.IsVisible = false;
            }
        }

        /// <summary>
        /// The button's tag and UDF type are stored before the camera permission check, so the scan
        /// is matched to this UDF. If the request is refused, the app settings are opened instead
        /// of the scanner.
        /// </summary>
        async void UDFScannerClickedEvent(object sender, EventArgs e)
        {
            var scannedImageView = (BarCodeCustomButton)sender;
            mUDFNameScan = scannedImageView.BarCodeTag;
            mUDFDataType = scannedImageView.BarCodeUDFType;
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
            {
                var result = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);

                if (result[Permission.Camera] == PermissionStatus.Granted)
                {
                    ShowQuickScan();
                }
                else
                {
                    //Permission denied from Request dialog
                    DataManager.Instance.OpenSettings(Navigation);
                }
            }
            else
            {
                ShowQuickScan();
            }
        }

        #region LocationSelections

        private void DestinationLocPicker_Tapped(object sender, EventArgs e)
        {
            DismissToolTip();
            App.LoggingService.Debug("Setting Page LocationPicker_Tapped()");
            isDestinationLoc = true;
            isSourceLoc = false;
            // Before the first source tap IsCreateTransfer is false, so this passes true. After
            // that tap it passes false.
            destinationLocPicker.OpenPicker(!IsCreateTransfer);
        }
        private void SourceLocPicker_Tapped(object sender, EventArgs e)
        {
            App.LoggingService.Debug("Setting Page LocationPicker_Tapped()");
            DismissToolTip();
            isDestinationLoc = false;
            isSourceLoc = true;
            sourceLocPicker.OpenPicker(!IsCreateTransfer);
            // Set after opening, so only the first source picker opening receives true.
            IsCreateTransfer = true;
        }

        /// <summary>
        /// Changing the destination while items are listed asks for confirmation. Yes clears all
        /// items and accepts the new location, and No restores the previous one.
        /// </summary>
        async void DestinationLocationPickerSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            var newlocationselection = (Loc)e.SelectedItem;
            if (newlocationselection != null)
            {
                TempLocation = newlocationselection; // We need this when we select location from LocationSearch popup
            }
            if (_batchItemList.Count > 0)
            {
                var action = await CustomAlertManager.Instance.DisplayAlert(AppResources.WarningProceedOperation, AppResources.ChangeLocationWarningMsg, AppResources.Yes, AppResources.No);
                if (action)
                {
                    _batchItemList.Clear();
                    _configuration.BatchItems?.Clear();
                    stackItemListContainer.Children.Clear();
                    stackItemsContainer.IsVisible = _configuration.BatchItems?.Count > 0;
                    destPreviousLocation = (Loc)destinationLocPicker.SelectedItem;
                }
                else
                {
                    // Putting the old location back undoes the selection, so the listed items stay
                    // valid for the same destination.
                    destinationLocPicker.SelectedItem = destPreviousLocation;
                }
            }
            else
            {
                // With no items to lose, the new location is accepted without asking.
                destPreviousLocation = (Loc)destinationLocPicker.SelectedItem;
            }
        }

        #endregion
    }
}
