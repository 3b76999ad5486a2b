using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Request;
using talrerio.im.Utility;
using QuasaLio;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net;
using talrerio.im.Controls;

namespace talrerio.im {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplenishDetails : BasePage {
        private string _titleText;
        private Configuration _configuration;
        private Item _itemDetails;
        private MoreDetails _moreDetails;
        private MoreDetailsView _moreDetailsView;
        private Supplier _preferredSupplier;
        private ReplenishInventory _replenishInventory;
        public string ItemId { get; set; }
        public string ItemShortDesc { get; set; }
        public string ItemLongDesc { get; set; }
        private string Preferred;
        public string PreferredSupplier {
            get => Preferred;
            set {
                Preferred = value;
                // Raising the change notification updates any bound labels when the value is set
                // after binding.
                OnPropertyChanged("PreferredSupplier");
            }
        }
        private string purchaseMin;
        public string PurchaseMin {
            get => purchaseMin;
            set {
                purchaseMin = value;
                OnPropertyChanged("PurchaseMin");
            }
        }
        private string purchaseMult;
        public string PurchaseMult {
            get => purchaseMult;
            set {
                purchaseMult = value;
                OnPropertyChanged("PurchaseMult");
            }
        }
        private string purchaseUom;
        public string PurchaseUom {
            get => purchaseUom;
            set {
                purchaseUom = value;
                OnPropertyChanged("PurchaseUom");
            }
        }
        private int min;
        public int Min {
            get => min;
            set {
                min = value;
                OnPropertyChanged("Min");
            }
        }
        private int max;
        public int Max {
            get => max;
            set {
                max = value;
                OnPropertyChanged("Max");
            }
        }
        Common _utility = new Common();

        public ItemSearchPage _itemSearchPage;

        public ReplenishDetails(Item item, string titleText, ReplenishInventory replenishInventory = null) {
            InitializeComponent();

            setQuickScanView(quickScanView);

            _itemDetails = item;
            _titleText = titleText;
            _replenishInventory = replenishInventory;
            
            pageHeader.GetAppHeader().HeaderSetter( AppResources.ReplenishDetails, OnBackButtonClicked, OnHomeButtonClicked);
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            SetPageHeader(pageHeader, false);
            pageHeader.GetLocationPicker().PickerEnabled = false;
            _configuration = ConfigurationManager.Instance.Configuration;

            BindItemDetails(item);

            BindFailedTransactionDetails();
            UpdateBatchModeUi();

            // The binding context is set last, after the item fields have been filled in.
            BindingContext = this;
        }

        protected override async void OnAppearing() {
            base.OnAppearing();

            // The free-issue permission is checked again on every appearance, and the user is sent
            // home when it is not granted.
            if (!_utility.CanFreeIssue()) {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }

            if(ShortDesc != null) {
                ShortDesc.ShortDescLabel.checkLineCount();
            }

            if(LongDesc != null) {
                LongDesc.LongDescLabel.checkLineCount();
            }
        }

        async void OnBackButtonClicked(object sender, EventArgs args) {
            if(await CustomAlertManager.Instance.DisplayAlert( AppResources.LoseEditsWarningTitle,
                                                               AppResources.LoseEditsWarningMessage,
                                                               AppResources.LoseEditsWarningAcceptText,
                                                               AppResources.LoseEditsWarningCancelText)) {
                await HandleBackNavigation();
            }
        }

        async void OnHomeButtonClicked(object sender, EventArgs args) {
            // In batch mode with pending items, leaving for home clears the batch, so the user is
            // warned with a batch-specific message.
            if((Settings.BatchMode) && _configuration.BatchItems != null &&
                _configuration.BatchItems.Count > 0) {
                if(await CustomAlertManager.Instance.DisplayAlert( AppResources.DialogTitleWarning,
                                                                   AppResources.LoseBatchItemDialogMsg,
                                                                   AppResources.LoseEditsWarningAcceptText,
                                                                   AppResources.LoseEditsWarningCancelText)) {
                    // The batch is cleared before navigating, so it is already empty when the home
                    // page appears.
                    _configuration.BatchItems.Clear();
                    await _utility.PopToPage(Navigation, typeof(HomePage));
                }
            } else {
                if(await CustomAlertManager.Instance.DisplayAlert( AppResources.LoseEditsWarningTitle,
                                                                   AppResources.LoseEditsHomeWarningMessage,
                                                                   AppResources.LoseEditsWarningAcceptText,
                                                                   AppResources.LoseEditsWarningCancelText)) {
                    await _utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
        }

        void OnDetailsButtonClicked(object sender, EventArgs e) {
            detailsButton.BackgroundColor = Color.FromHex( "#2F82B2");
            moreDetailsButton.BackgroundColor = Color.FromHex( "#323A45");

            detailsView.IsVisible = true;
            _moreDetailsView.IsVisible = false;
        }

        void OnMoreDetailsButtonClicked(object sender, EventArgs e) {
            detailsButton.BackgroundColor = Color.FromHex( "#323A45");
            moreDetailsButton.BackgroundColor = Color.FromHex( "#2F82B2");

            detailsView.IsVisible = false;
            _moreDetailsView.IsVisible = true;
            // The description labels are measured again when this view becomes visible.
            _moreDetailsView.longDescHyperlinkExpandable.LongDescLabel.checkLineCount();
            _moreDetailsView.shortDesc.ShortDescLabel.checkLineCount();
        }

        async void OnReplenishBtnPressed(object sender, EventArgs args) {
            var res = await PerformChecks();
            if(res == false) {
                return;
            }
            if(Settings.BatchMode) {
                App.LoggingService.Debug("Adding to batch");
                var batchItem = new BatchItem {
                    Item = _itemDetails,
                    Qty = int.TryParse(entryQty.Text, out int qty) ? qty : 0,
                    PreferredSupplier = _preferredSupplier
                };
                // The batch list is created on first use and stored on the shared configuration,
                // so it outlives this page.
                if(_configuration.BatchItems == null) {
                    var batchItems = new BatchItems();
                    batchItems.AddItem(batchItem);
                    _configuration.BatchItems = batchItems;
                } else {
                    _configuration.BatchItems.AddItem(batchItem);
                }
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleSuccess, AppResources.AddToBatchSuccessMessage, AppResources.OkButtonTitle);
                if(Navigation.NavigationStack.Count > 0) {
                    await Navigation.PopAsync();
                }
                return;
            }
            App.LoggingService.Debug("Proceeding with replenish");
            await PostFreeIssueData(new ReplenishInventory {
                _LocMnemonic = _configuration.DefaultLocation,
                Lines = new ReplenishLines {
                    Line = new List<ReplenishLine> {
                        new ReplenishLine {
                            _Currency = _preferredSupplier._Currency,
                            _LineNum = "10",
                            _UnitPrice = _preferredSupplier._Price,
                            _SupplierItemId = _preferredSupplier._Id,
                            _BuyerItemId = _itemDetails._Id,
                            _Qty = entryQty.Text,
                            Udfs = null
                        }
                    }
                }
            });
        }

        private async Task PostFreeIssueData(ReplenishInventory inv) {
            List<ReplenishInventory> invList = new List<ReplenishInventory>();
            invList.Add(inv);
            quickScanView.IsVisible = true;
            // The progress view is shown before the await, so it stays up while the transaction is
            // in flight.
            quickScanView.ItemIssuing(ItemId, entryQty.Text);
            var t = await DataManager.Instance.Transaction(TransactionType.FreeIssueReplenishment,
                            _configuration.CurrentCompany, _configuration.Token,
                            _configuration.AppEndPoint, invList,
                            false, false);

            if(t == null) {
                quickScanView.ProcessTransactionResult(ItemId, false, AppResources.OperationErrorTitle,
                    AppResources.FreeIssueGeneralError, OnBackButtonPressedQuickScanView);
                return;
            }
            // Success is recognised only when the status text equals the name of
            // HttpStatusCode.OK, which is "OK".
            if(t.ResponseMessage.Status != null) {
                if(t.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString()) {
                    quickScanView.ProcessTransactionResult(ItemId, true);
                    // The stored failed transaction is removed only after a successful send, so a
                    // failed retry keeps it for a later attempt.
                    await DeleteFailedTransaction();
                    // This flag makes a later back press from the quick-scan view reload the
                    // search page.
                    isBackReload = true;
                    // Keeps the success result visible for two seconds before the view hides and
                    // the page navigates back.
                    await Task.Delay(2000);
                    quickScanView.IsVisible = false;
                    if(_itemSearchPage != null) {
                        _itemSearchPage.reloadGetData();
                    }
                    await HandleBackNavigation();
                    return;
                }
            }

            // Only the first error detail is shown. With no status OK and no error detail, the
            // user is sent to the home page.
            if(t.ResponseMessage.Error.ErrorDetails != null && t.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0) {
                quickScanView.ProcessTransactionResult(ItemId, false, AppResources.OperationErrorTitle, t.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView);
            } else {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
        }

        private async Task<bool> PerformChecks() {
            string Quantity = entryQty.Text;
            var error = new StringBuilder();
            var warning = new StringBuilder();
            var errorCount = 0;
            var warningCount = 0;

            int i_entryQty = 0;
            if(string.IsNullOrEmpty(Quantity)) {
                error.AppendLine(AppResources.ErrorQtyIsRequired);
                errorCount++;
            } else if(!int.TryParse(Quantity, out i_entryQty) || i_entryQty <= 0) {
                error.AppendLine(AppResources.ErrorPositiveIntegersAllowed);
                errorCount++;
            } else if(!string.IsNullOrEmpty(PurchaseMin) && !string.IsNullOrEmpty(PurchaseMult)) {
                // The minimum is parsed as a float, so a fractional minimum such as "2.5" still
                // applies: a quantity of 2 is rejected and 3 is accepted. An unparsable minimum
                // skips this check without raising an error.
                bool purchaseMinValid = float.TryParse(PurchaseMin, out float purchaseMinFloat);
                if(purchaseMinValid && purchaseMinFloat > i_entryQty) {
                    error.AppendLine(AppResources.ErrorQtyBelowPurchaseMin);
                    errorCount++;
                }
            } else {
                error.AppendLine(AppResources.ErrorSupplierDetails);
                errorCount++;
            }

            var purchaseMultValidInt = int.TryParse(PurchaseMult, out int purchaseMultInt);
            // The multiple check runs even when an earlier error was found. If parsing failed,
            // i_entryQty stays 0 and 0 % n is 0, so no second error is added. A multiple of 0 is
            // skipped to avoid a division by zero. For example, with a multiple of 6, a quantity
            // of 10 leaves 4 and is rejected, while 12 passes.
            if(!string.IsNullOrEmpty(PurchaseMult) && purchaseMultValidInt && purchaseMultInt != 0 && i_entryQty % purchaseMultInt != 0) {
                error.AppendLine(AppResources.ErrorPurchaseMultiple);
                errorCount++;
            }

            // Max and Min are only warnings, and the user can accept them and proceed. The else-if
            // means a quantity is checked against only one bound.
            if(i_entryQty > Max) {
                warning.AppendLine(AppResources.WarningQtyExceedsMax);
                warningCount++;
            } else if(i_entryQty < Min) {
                warning.AppendLine(AppResources.WarningQtyBelowMin);
                warningCount++;
            }

            // Errors stop the operation before any warning is shown. The dialog title changes
            // between the singular and plural form depending on the count.
            if(errorCount == 1) {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, error.ToString(), AppResources.OkButtonTitle);
                return false;
            } else if(errorCount > 1) {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleErrors, error.ToString(), AppResources.OkButtonTitle);
                return false;
            }

            // The proceed prompt is appended after the warning lines, so it appears last. It is
            // shown only when at least one warning was counted.
            warning.AppendLine(AppResources.WarningProceedOperation);

            if(warningCount == 1) {
                return await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleWarning, warning.ToString(),
                                                        AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText);
            } else if(warningCount > 1) {
                return await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleWarnings, warning.ToString(),
                                                        AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText);
            }

            return true;
        }

        private async void BindItemDetails(Item item) {
            _itemDetails = item;

            InternetStateManager.Instance.CheckInternetConnection();

            // The placeholder keeps ItemId non-null for the quick-scan calls.
            ItemId = ( item._Id != null) ? item._Id : "Item ID N/A";
            // This replaces the header title set earlier with the item id, or with a not-available
            // text when the id is null.
            pageHeader.GetAppHeader().HeaderSetter( item._Id != null ? item._Id : AppResources.ItemNotAvailable, OnBackButtonClicked, OnHomeButtonClicked);
            // The thumbnail is loaded only while the network is reachable; otherwise a local
            // placeholder image is shown.
            if(CrossConnectivity.Current.IsReachable) {
                itemImage.Source = ( item._ImageThumb != null) ? item._ImageThumb : ImageSource.FromFile("no_img_found.png");
            } else {
                itemImage.Source = ImageSource.FromFile("no_img_found.png");
            }
            ItemShortDesc = (item._ShortDesc != null) ? item._ShortDesc : AppResources.ItemShortDescriptionNotAvailable;
            ShortDesc.ShortDescLabel.ItemShortDescView = item._ShortDesc;
            ShortDesc.ShortDescLabel.Text = ((item._ShortDesc != null) ? item._ShortDesc : AppResources.ItemShortDescriptionNotAvailable);
            ItemLongDesc = (item._LongDesc != null) ? item._LongDesc : AppResources.ItemLongDescriptionNotAvailable;
            LongDesc.LongDescLabel.ItemLongDescView = item._LongDesc;
            LongDesc.LongDescLabel.Text = (item._LongDesc != null) ? item._LongDesc : AppResources.ItemLongDescriptionNotAvailable;
            if(CrossConnectivity.Current.IsReachable) {
                int supplierCount = 0;
                if(item._CatalogInfo.Suppliers != null) {
                    supplierCount = item._CatalogInfo.Suppliers.Supplier == null ? 0 : item._CatalogInfo.Suppliers.Supplier.Count;
                }
                // An AllowAll value of "1", or at least one supplier, fetches catalog details.
                // Otherwise the catalog assignment page is pushed on top of this one.
                if(item._CatalogInfo.AllowAll == "1" || supplierCount > 0) {
                    await FetchCatalogInfoAndNavigate(item._Id, item);
                } else {
                    await Navigation.PushAsync( new CatalogAssignmentDetails(item._Id));
                }
            } else {
                var itemSupplierCondition = PredicateBuilder.True<Supplier>();
                itemSupplierCondition = itemSupplierCondition.And(i => i._DisplayPageIndex == 0);
                var allSuppliers = await DataManager.Instance.GetEntitiesByParams<Supplier>(true, itemSupplierCondition);
            }

            binNotAssignedMsg.IsVisible = false;
            ignoreItemMsg.IsVisible = false;
            binNotAssignedDesc.IsVisible = false;
            // In the transfer flow the bin-not-assigned description is shown whatever the item's
            // bin value is. Otherwise it depends on whether the item has a bin.
            if((_replenishInventory != null) && (_replenishInventory.Onhands != null) &&
                                ( talrerio.im.Helpers.Settings.AllowReplenishItemLocationFromTransfers)) {
                binNotAssignedDesc.Text = AppResources.BinNotAssignedDesc;
                ignoreItemMsg.Text = AppResources.IgnoreItemMsg;
                binNotAssignedDesc.IsVisible = true;
                ignoreItemMsg.IsVisible = true;
            } else if(string.IsNullOrEmpty(_itemDetails._Bin)) {
                // With location replenishment allowed, a missing bin is only described and the
                // item can still be replenished. Otherwise a plain not-assigned message is shown.
                if(talrerio.im.Helpers.Settings.AllowReplenishItemLocation) {
                    binNotAssignedDesc.Text = AppResources.BinNotAssignedDesc;
                    ignoreItemMsg.Text = AppResources.IgnoreItemMsg;
                    binNotAssignedDesc.IsVisible = true;
                    ignoreItemMsg.IsVisible = true;
                } else {
                    binNotAssignedMsg.IsVisible = true;
                }
            }

            if(_moreDetailsView != null) {
                _moreDetailsView.IsVisible = false;
            }
        }

        private async Task<bool> FetchCatalogInfoAndNavigate(string itemId, Item item) {
            var catalogRequest = new CatalogRequest();
            catalogRequest.setItemID(itemId);
            var response = await catalogRequest.getCatalogRequestResponse( ConfigurationManager.Instance.Configuration.Token, ConfigurationManager.Instance.Configuration.AppEndPoint);

            if(response != null && response.Item != null) {
                // The JSON round trip re-reads the response item into the CatalogItems shape.
                string json = JsonConvert.SerializeObject(response.Item);
                var catalogItem = JsonConvert.DeserializeObject<CatalogItems>(json);

                item._CatalogInfo.Suppliers.Supplier = catalogItem._CatalogInfo.Suppliers.Supplier;
                item._CatalogInfo.PreferredSupplier = catalogItem._CatalogInfo.PreferredSupplier;
                // The purchase minimum and multiple are always taken from the first supplier in
                // the list.
                item._PurchaseMin = catalogItem._CatalogInfo.Suppliers.Supplier[0]._PurchaseMin;
                item._PurchaseMult = catalogItem._CatalogInfo.Suppliers.Supplier[0]._PurchaseMult;
                return true;
            } else {
                // When the server returns no item, the supplier details come from the local
                // database instead.
                return await FetchSuppliersInfoFromLocalDB(itemId, item);
            }
        }

        private async Task<bool> FetchSuppliersInfoFromLocalDB(string itemId, Item item) {
            var itemCondition = PredicateBuilder.True<Item>();
            itemCondition = itemCondition.And(i => i._Id == itemId);


            Item itemDetails = (await DataManager.Instance.GetEntitiesByParams<Item>(false, itemCondition)).SingleOrDefault();


            item._CatalogInfo.Suppliers.Supplier = itemDetails._CatalogInfo.Suppliers.Supplier;

            item._CatalogInfo.PreferredSupplier = itemDetails._CatalogInfo.PreferredSupplier;

            item._PurchaseMin = itemDetails._CatalogInfo.Suppliers.Supplier[0]._PurchaseMin;
            item._PurchaseMult = itemDetails._CatalogInfo.Suppliers.Supplier[0]._PurchaseMult;

            return true;

        }

        /// <summary>
        /// When retrying a failed replenishment, the quantity field is prefilled from the first
        /// line. Any other transaction type, or missing lines, leaves the field empty.
        /// </summary>
        private void BindFailedTransactionDetails() {
            if(_configuration.TransactionType != TransactionType.FreeIssueReplenishment ||
                  _replenishInventory == null || _replenishInventory.Lines == null ||
                  _replenishInventory.Lines.Line == null || _replenishInventory.Lines.Line.Count <= 0) {
                return;
            }
            var line = _replenishInventory.Lines.Line[0];
            entryQty.Text = line._Qty;
        }

        private void UpdateBatchModeUi() {
            if(Settings.BatchMode) {
                btnReplenish.Text = AppResources.AddToBatchText;
            } else {
                btnReplenish.Text = AppResources.ReplenishTitle;
            }
        }
        async void OnBackButtonPressedQuickScanView(object sender, EventArgs args) {
            quickScanView.IsVisible = false;
            if(isBackReload && _itemSearchPage != null) {
                _itemSearchPage.reloadGetData();
            }
            await HandleBackNavigation();
        }

        /// <summary>
        /// A page opened with a failed transaction returns to FailedTransactionPage. Otherwise it
        /// pops one page, but only if the stack is not empty.
        /// </summary>
        async Task HandleBackNavigation() {
            if(_replenishInventory != null) {
                await _utility.PopToPage(Navigation, typeof(FailedTransactionPage));
            } else {
                if(Navigation.NavigationStack.Count > 0) {
                    await Navigation.PopAsync();
                }
            }
        }

        async Task DeleteFailedTransaction() {
            // A stored failed transaction is deleted only when this page was opened to retry one.
            if(_configuration.currentFailedTransactionWithDetail != null && _replenishInventory != null) {
                await DataManager.Instance.RemoveFailedTransactionWithDetails( _configuration.currentFailedTransactionWithDetail);
                _configuration.currentFailedTransactionWithDetail = null;
            }
        }

        public bool isBackReload = false;
        public override void OnInternetConnected() {
            base.OnInternetConnected();
            if(_moreDetailsView != null) {
                _moreDetailsView.isInternetConnected = true;
            }
        }

        public override void OnInternetDisconnected() {
            base.OnInternetDisconnected();
            if(_moreDetailsView != null) {
                _moreDetailsView.isInternetConnected = false;
            }
        }
    }
}
