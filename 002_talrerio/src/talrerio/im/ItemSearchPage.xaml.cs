/*
 * Lets the user search inventory items in pages of ten and choose one, or several in batch mode,
 * for the current transaction. The constructor builds the header and list, then starts the first
 * GetData load. GetData appends each page to itemListSource, which the native list view shows, and
 * the load-more footer moves the start index forward. Selecting a row opens a details page chosen
 * by configuration.TransactionType. In batch mode, checkbox taps add or remove BatchItem entries
 * in batchItemsArr. The home, settings and scanfob handlers ask before clearing
 * configuration.BatchItems and leaving the page.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Page = Xamarin.Forms.Page;
using Settings = talrerio.im.Helpers.Settings;
using Supplier = QuasaLio.BusinessLayer.Entity.DeltaEntities.Supplier;
using Button = Xamarin.Forms.Button;
namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemSearchPage : BasePage
    {

        /// <summary>
        /// Shown in the header search title and passed to every details page opened from this list.
        /// </summary>
        public string titleText;
        Image loadImage;
        Button loadButton;
        /// <summary>
        /// Offset of the next page to request; loadButton_Clicked moves it forward by range, and
        /// reloadGetData sets it back to 0.
        /// </summary>
        private int startIndex;
        /// <summary>
        /// Page size; set to 10 in the constructor and in reloadGetData.
        /// </summary>
        private int range;
        private int totalRecords;
        internal bool locationChanges;
        internal Common utility = new Common();
        /// <summary>
        /// Collects the items checked in batch mode; the CreateTransfer details page gets this same
        /// instance.
        /// </summary>
        public BatchItems batchItemsArr;
        /// <summary>
        /// Every loaded page is appended here, and the native list view's Items points at this
        /// collection.
        /// </summary>
        private ObservableCollection<DataSource> itemListSource;
        /// <summary>
        /// GetData copies isSelected from these entries onto newly loaded rows whose _Id matches,
        /// so a checked item stays checked after another page loads.
        /// </summary>
        private List<BatchItem> itemListSourceSelectedForBatch=new List<BatchItem>();
        public Item item;
        public Configuration configuration;
        private bool isBackButtonPressAndroid = false;
        /// <summary>
        /// True only while a "current batch will be cleared" confirmation is open.
        /// </summary>
        private bool isBatchPopUpShown = false;
        /// <summary>
        /// Set when the page disappears and cleared when it appears again.
        /// </summary>
        private bool backButtonPressed;
        private Loc sourceLocation;
        private Loc destinationLocation;
        /// <summary>
        /// Running row number set on each loaded row; it keeps counting across pages (first page
        /// 0–9, second page 10–19) until reloadGetData resets it.
        /// </summary>
        private int automationIndex = 0;
        public ItemSearchPage(string title = null, Loc destinationLoc = null, Loc sourceLoc = null)
        {
            itemListSource = new ObservableCollection<DataSource>();
            InitializeComponent();
            titleText = title;
            configuration = ConfigurationManager.Instance.Configuration;
            // The footer is attached before the first GetData call at the end of the constructor,
            // which updates the load button's state.
            nativeListView.Footer = GetFooterButton();
            range = 10;
            sourceLocation = sourceLoc;
            destinationLocation = destinationLoc;

            setQuickScanView(quickScanView);
            setScanfobView(scanfobView);
            scanfobView.SetScanfobEvents(OnBackButtonPressedQuickScanView, OnHomeButtonClicked, OnSettingOfScanfobButtonClicked);
            pageHeader.GetAppHeader().HeaderSetter(string.Format(
                    AppResources.SearchLabel + " ({0})",
                    titleText), OnLogoutButtonClicked, OnSettingsButtonClicked);
            // For CreateTransfer the location picker shows but is locked, with no drop-down image;
            // other transaction types can change location through Handle_SelectedIndexChanged.
            if (configuration.TransactionType == TransactionType.CreateTransfer)
            {
                pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
                SetPageHeader(pageHeader, false);
                pageHeader.GetLocationPicker().PickerEnabled = false;
                pageHeader.GetLocationPicker().DropDownImageVisible = false;
            }
            else
            {
                pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
                pageHeader.GetLocationPicker().SetIndexChangedListener(Handle_SelectedIndexChanged);
                SetPageHeader(pageHeader, true);
            }
            nativeListView.Items = itemListSource;
            batchItemsArr = new BatchItems();
            // Checkboxes appear only in batch mode, and only for the DataManager's
            // return/issue/free-issue check or for CreateTransfer. CreateTransfer also renames the
            // batch button. The button stays hidden until batchItemsArr has entries.
            if (Settings.BatchMode && DataManager.Instance.IsReturnIssueOrFreeIssueTx(configuration))
            {
                nativeListView.IsCheckbox = true;
                addToBatchButton.IsVisible = batchItemsArr.Count > 0 ? true : false;
            }
            else if (Settings.BatchMode && configuration.TransactionType == TransactionType.CreateTransfer)
            {
                nativeListView.IsCheckbox = true;
                addToBatchButton.Text = AppResources.AddToTransferReqText;
                addToBatchButton.IsVisible = batchItemsArr.Count > 0 ? true : false;
            }
            else
            {
                nativeListView.IsCheckbox = false;
                addToBatchButton.IsVisible = false;
            }
            // The first page loads without being awaited, so the constructor returns before the
            // data arrives.
            GetData(startIndex, range);
            // Recent searches are listed in reverse of their stored order.
            recentSearchesListView.ItemsSource = Enumerable.Reverse(Constants.recentSearchedItems);
            setSearchListViewheight();
            // Tapping a recent search puts its text in the search field and runs the same handler
            // as the search button.
            recentSearchesListView.ItemTapped += delegate (object sender, ItemTappedEventArgs e)
            {
                var selectedVal = e.Item as SearchedTextModel;
                searchBar.TextField.Text = selectedVal.text;
                searchBar.TextField.Unfocus();
                SearchButtonPressed(searchBar.TextField, null);
            };
        }
        /// <summary>
        /// Loads one page of range rows starting at startIndex, filtered by searchstr and by the
        /// two locations, and appends it to itemListSource. A result of fewer than 10 total records
        /// marks the list as complete and disables the load button. Otherwise "load more" stays
        /// available. The list's scroll position is saved before the update and restored after it.
        /// </summary>
        public async Task GetData(int? startIndex, int? range, string searchstr = null, bool showProgressBar = true)
        {
            loadButton.Opacity = 1;
            loadButton.IsEnabled = true;
            SetLoadButtonStatus(AppResources.LoadingText, true);
            App.LoggingService.Debug($"range {range} searchStr {searchstr}");
            DataSource dataSource = new DataSource(null, startIndex, range);
            // This local totalRecords hides the field of the same name; only the count returned
            // here drives the branches below.
            var (data, totalRecords) = await dataSource.GetInventoryDetailList(searchstr, destinationLocation, sourceLocation);
            IsEnabled = true;
            MessagingCenter.Send(this, MessageKeys.ListViewScrollState, ListViewState.Save);
            // The empty-state label replaces the list only when the query found nothing and no
            // earlier page is shown. With earlier rows present, the code falls through to the
            // fewer-than-10 branch, which marks the list complete.
            if(totalRecords == 0){
                if (itemListSource?.Count == 0)
                {
                    NoItemFoundLabel.IsVisible = true;
                    listViewParent.IsVisible = false;
                    SetLoadButtonStatus(AppResources.LoadMoreButtonText);

                    return;
                }
            }
            NoItemFoundLabel.IsVisible = false;
            listViewParent.IsVisible = true;
            // Example: a search with 7 total records appends those 7 rows, shows the no-more-data
            // text and dims the button to 0.8 opacity. With 25 total records, the first 10 rows
            // are added and the button keeps its load-more text.
            if (totalRecords < 10)
            {
                foreach(var item in data)
                {
                    item.automationIndex = automationIndex++;
                    itemListSource.Add(item);
                }
                // Restores the checked state of rows already picked for the batch by matching item
                // _Id.
                if (Settings.BatchMode)
                {
                    if(itemListSourceSelectedForBatch != null && itemListSourceSelectedForBatch.Count > 0)
                    {
                        foreach (var itm in itemListSourceSelectedForBatch)
                        {
                            foreach (var data1 in data)
                            {
                                if (itm.Item._Id == data1.itemDetails._Id)
                                {
                                    data1.itemDetails.isSelected = itm.Item.isSelected;
                                }
                            }
                        }
                    }
                }
                SetLoadButtonStatus(AppResources.NoMoreDataText);
                loadButton.Opacity = .8;
                loadButton.IsEnabled = false;
                nativeListView.Items = itemListSource;
            }
            else
            {
                foreach (var item in data)
                {
                    item.automationIndex = automationIndex++;
                    itemListSource.Add(item);
                }
                nativeListView.Items = itemListSource;
                if (Settings.BatchMode)
                {
                    if (itemListSourceSelectedForBatch != null && itemListSourceSelectedForBatch.Count > 0)
                    {
                        foreach (var itm in itemListSourceSelectedForBatch)
                        {
                            foreach (var data1 in data)
                            {
                                if (itm.Item._Id == data1.itemDetails._Id)
                                {
                                    data1.itemDetails.isSelected = itm.Item.isSelected;
                                }
                            }
                        }
                    }
                }
                SetLoadButtonStatus(AppResources.LoadMoreButtonText);
            }
            MessagingCenter.Send(this, MessageKeys.ListViewScrollState, ListViewState.Restore);
            // After the list is updated, catalog supplier information is requested from the server
            // for every row loaded so far.
            await GetCatalogInfoForSuppliersFromServer(itemListSource);
        }

        /// <summary>
        /// Hides both the quick-scan and the scanfob overlays.
        /// </summary>
        void OnBackButtonPressedQuickScanView(object sender, EventArgs args)
        {
            quickScanView.IsVisible = false;
            scanfobView.IsVisible = false;
        }

        /// <summary>
        /// Returns to HomePage. In batch mode with pending configuration.BatchItems, it first asks
        /// the user; "No" leaves the page and the batch unchanged, and "Yes" clears the batch
        /// before navigating.
        /// </summary>
        async void OnHomeButtonClicked(object sender, EventArgs args)
        {
            if (Settings.BatchMode)
            {
                if (configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                {
                    isBatchPopUpShown = true;
                    var userResponse = await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.CurrentBatchWillCleared, AppResources.Yes, AppResources.No);
                    isBatchPopUpShown = false;
                    if (userResponse == true)
                    {
                        configuration.BatchItems.Clear();
                        await utility.PopToPage(Navigation, typeof(HomePage));
                    }
                }
                else
                {
                    await utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
            else
            {
                await utility.PopToPage(Navigation, typeof(HomePage));
            }
        }

        /// <summary>
        /// Starts over: clears the shown rows, resets the row numbering and paging, and loads the
        /// first page again with the current search text.
        /// </summary>
        public async Task reloadGetData()
        {
            itemListSource.Clear();
            automationIndex= 0;
            startIndex = 0;
            range = 10;
            await GetData(startIndex, range, searchBar.Text);
        }
        /// <summary>
        /// Reloads the whole list from the first page, whatever item id is passed.
        /// </summary>
        public async Task updateLocalDbData(string itemID)
        {
            await reloadGetData();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            backButtonPressed = false;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            backButtonPressed = true;
        }
        /// <summary>
        /// Pops the current page off the navigation stack. The pop is queued on the main thread, so
        /// IsEnabled is set back to true as soon as it is queued, before the pop finishes.
        /// </summary>
        internal void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Navigation.NavigationStack.Count > 0)
                {
                    await Navigation.PopAsync();
                }
            });
            IsEnabled = true;
        }
        /// <summary>
        /// Returns to HomePage. For CreateTransfer, it always asks first and clears
        /// configuration.BatchItems on "Yes". Other types ask only in batch mode when batch items
        /// exist. The page is disabled during navigation so a second tap does nothing.
        /// </summary>
        internal async void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            if (configuration.TransactionType == TransactionType.CreateTransfer)
            {
                var userResponse = await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseEditsHomeWarningMessage, AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText);
                if (userResponse == true)
                {
                    configuration.BatchItems.Clear();
                    IsEnabled = false;
                    await utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
            else
            {
                if (Settings.BatchMode)
                {
                    if (configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                    {
                        isBatchPopUpShown = true;
                        var userResponse = await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.CurrentBatchWillCleared, AppResources.Yes, AppResources.No);
                        isBatchPopUpShown = false;
                        if (userResponse == true)
                        {
                            configuration.BatchItems.Clear();
                            IsEnabled = false;
                            await utility.PopToPage(Navigation, typeof(HomePage));
                            IsEnabled = true;
                        }
                    }
                    else
                    {
                        IsEnabled = false;
                        await utility.PopToPage(Navigation, typeof(HomePage));
                        IsEnabled = true;
                    }
                }
                else
                {
                    IsEnabled = false;
                    await utility.PopToPage(Navigation, typeof(HomePage));
                    IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Opens SettingPage, following the same confirm-and-clear rule for pending batch items as
        /// the home button.
        /// </summary>
        private async void OnSettingOfScanfobButtonClicked(object sender, EventArgs args)
        {
            if (Settings.BatchMode)
            {
                if (configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                {
                    isBatchPopUpShown = true;
                    var userResponse = await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.CurrentBatchWillCleared, AppResources.Yes, AppResources.No);
                    isBatchPopUpShown = false;
                    if (userResponse == true)
                    {
                        configuration.BatchItems.Clear();
                        IsEnabled = false;
                        await Navigation.PushAsync(new SettingPage());
                        IsEnabled = true;
                    }
                }
                else
                {
                    IsEnabled = false;
                    await Navigation.PushAsync(new SettingPage());
                    IsEnabled = true;
                }
            }
            else
            {
                IsEnabled = false;
                await Navigation.PushAsync(new SettingPage());
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the details flow for a tapped row. The unsupported-UDF check runs for Issue and
        /// Return only outside batch mode. It runs for Destock, SupplementalRestock and CycleCount
        /// in every mode, and a positive check shows an error instead of navigating.
        /// </summary>
        internal async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!Settings.BatchMode)
            {
                if (configuration.TransactionType == TransactionType.Issue || configuration.TransactionType == TransactionType.Return)
                {
                    if (DataManager.Instance.checkForUnsupportedUDF(configuration.TransactionType))
                    {
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.UnsupportedUDF, AppResources.OkButtonTitle);
                        return;
                    }
                }
            }
            if (configuration.TransactionType == TransactionType.Destock || configuration.TransactionType == TransactionType.SupplementalRestock || configuration.TransactionType == TransactionType.CycleCount) {
                if (DataManager.Instance.checkForUnsupportedUDF(configuration.TransactionType)) {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.UnsupportedUDF, AppResources.OkButtonTitle);
                    return;
                }
            }
            try
            {
                // Disabled so repeated taps can't push several pages; the branches that push a
                // page here turn it back on once the push completes.
                IsEnabled = false;
                Item item = new Item();
                var cellData = (DataSource)e.SelectedItem;
                item = cellData.itemDetails;
                switch (configuration.TransactionType)
                {
                    case TransactionType.Issue:
                        // The details page holds a reference back to this page.
                        var issueDetailsPage = new ItemDetails(item, titleText) { _itemSearchPage = this };
                        await Navigation.PushAsync(issueDetailsPage);
                        IsEnabled = true;
                        break;
                    case TransactionType.Return:
                        var returnDetailsPage = new ItemDetails(item, titleText) { _itemSearchPage = this };
                        await Navigation.PushAsync(returnDetailsPage);
                        IsEnabled = true;
                        break;
                    case TransactionType.CheckStock:
                        // CheckStock, CycleCount, Destock and SupplementalRestock all go through
                        // FetchItemInfoAndNavigate with the item id, which is not awaited here.
                        FetchItemInfoAndNavigate(item._Id);
                        break;
                    case TransactionType.CycleCount:
                        FetchItemInfoAndNavigate(item._Id);
                        break;
                    case TransactionType.Destock:
                        FetchItemInfoAndNavigate(item._Id);
                        break;
                    case TransactionType.CreateTransfer:
                        // Besides the back-reference, the transfer details page gets the same
                        // batchItemsArr instance.
                        var createTransferPage = new ItemDetails(item, titleText) { _itemSearchPage = this, batchItemsArr = batchItemsArr };
                        await Navigation.PushAsync(createTransferPage);
                        IsEnabled = true;
                        break;
                    case TransactionType.SupplementalRestock:
                        FetchItemInfoAndNavigate(item._Id);
                        break;
                    // Replenishment needs a preferred supplier. A missing one is looked up through
                    // the supplier repository by ItemID. If none is found, an error is shown and
                    // the page stays.
                    case TransactionType.FreeIssueReplenishment:
                        if (string.IsNullOrEmpty(item._PrefSupplier))
                        {
                            Supplier preferredSupplier = await DataManager.Instance.SupplierRepository.GetPrefferedSupplierAsync(item.ItemID);
                            item._PrefSupplier = preferredSupplier?.SupplierCompanyName;
                        }
                        if (!string.IsNullOrEmpty(item._PrefSupplier))
                        {
                            var replenishDetailsPage = new ReplenishDetails(item, titleText) { _itemSearchPage = this };
                            await Navigation.PushAsync(replenishDetailsPage);
                            IsEnabled = true;
                        }
                        else
                        {
                            IsEnabled = true;
                            await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.NoPreferSupplier, AppResources.OkButtonTitle);
                        }
                        break;
                    case TransactionType.Receive:
                        break;
                    case TransactionType.OutboundTransfer:
                        break;
                    case TransactionType.FailedTransactions:
                        break;
                    case TransactionType.Transfer:
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fills _PrefSupplier with the preferred supplier's company name; the item stays unchanged
        /// when the repository returns no supplier.
        /// </summary>
        private static async Task GetSupplierInfo(Item item)
        {
            Supplier prefferedSupplier = await DataManager.Instance.SupplierRepository.GetPrefferedSupplierAsync(item.ItemID);
            if (prefferedSupplier != null) item._PrefSupplier = prefferedSupplier?.SupplierCompanyName;
        }

        /// <summary>
        /// Handles a checkbox toggle in batch mode. A checked row becomes a BatchItem with quantity
        /// 1. An unchecked row has all entries with its _Id removed from batchItemsArr. The batch
        /// button is then shown only while batchItemsArr has entries.
        /// </summary>
        internal async void OnCheckBoxItemSelectedAsync(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                Item itemCheckbox = new Item();
                var cellDataCheckbox = (DataSource)e.SelectedItem;
                itemCheckbox = cellDataCheckbox.itemDetails;
                // The supplier lookup runs for every transaction type, but only
                // FreeIssueReplenishment rejects a row that still has no supplier.
                if (string.IsNullOrEmpty(itemCheckbox._PrefSupplier))
                {
                    await GetSupplierInfo(itemCheckbox);
                }
                    if (configuration.TransactionType == TransactionType.FreeIssueReplenishment)
                    {
                        if (itemCheckbox.isSelected == true)
                        {
                            // With no supplier, the row is found in the list by _Id after a 20 ms
                            // pause and unchecked. Reassigning Items inside
                            // BeginRefresh/EndRefresh redraws it. The page is then re-enabled and
                            // an error shown, and nothing is added to the batch.
                            if (string.IsNullOrEmpty(itemCheckbox._PrefSupplier))
                            {
                                await Task.Delay(20);
                                NativeListView listView = sender as NativeListView;
                                if (listView != null)
                                {
                                    listView.BeginRefresh();
                                    var dataOfList = listView.Items.Where(x => x.itemDetails._Id == itemCheckbox._Id).FirstOrDefault();
                                    dataOfList.itemDetails.isSelected = false;
                                    itemCheckbox.isSelected = false;
                                    dataOfList.itemDetails = itemCheckbox;
                                    listView.Items = listView.Items;
                                    listView.EndRefresh();
                                }
                                IsEnabled = true;
                                await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, AppResources.NoPreferSupplier, AppResources.OkButtonTitle);
                            }
                            else
                            {
                                // Free-issue batch entries start at quantity 1 with no
                                // PreferredSupplier set on the BatchItem itself.
                                var batchItem = new BatchItem
                                {
                                    Item = itemCheckbox,
                                    Qty = int.Parse("1"),
                                    PreferredSupplier = null
                                };
                                batchItemsArr.AddItem(batchItem);
                                addToBatchButton.IsVisible = batchItemsArr.Count > 0 ? true : false;
                            }
                        }
                        else
                        {
                            if (itemCheckbox != null)
                            {
                                foreach (BatchItem itm in batchItemsArr.GetBatchItems())
                                {
                                    if (itm.Item._Id == itemCheckbox._Id)
                                    {
                                        batchItemsArr.RemoveBatchItem(itm.Item._Id);
                                    }
                                }
                            }
                            addToBatchButton.IsVisible = batchItemsArr.Count > 0 ? true : false;
                        }
                    }
                    else
                    {
                        // Transaction types other than FreeIssueReplenishment add or remove batch
                        // entries with no supplier check.
                        if (itemCheckbox.isSelected == true)
                        {
                            var batchItem = new BatchItem
                            {
                                Item = itemCheckbox,
                                Qty = int.Parse("1"),
                                PreferredSupplier = null
                            };
                            batchItemsArr.AddItem(batchItem);
                            addToBatchButton.IsVisible = batchItemsArr.Count > 0 ? true : false;
                        }
                        else
                        {
                            if (itemCheckbox != null)
                            {
                                foreach (BatchItem itm in batchItemsArr.GetBatchItems())
                                {
                                    if (itm.Item._Id == itemCheckbox._Id)
                                    {
                                        batchItemsArr.RemoveBatchItem(itm.Item._Id);
                                    }
                                }
                            }
                            addToBatchButton.IsVisible = batchItemsArr.Count > 0 ? true : false;
                        }
                    }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// For each batch item with components, builds a new Components list. Each Component in it
        /// comes from the constructor that takes an existing Component, and the list is stored as
        /// defaultComponents.
        /// </summary>
        private void setDefaultComponentValuesInBundle()
        {
            foreach (BatchItem itm in batchItemsArr.GetBatchItems())
            {
                if (itm.Item.Components != null && itm.Item.Components != null)
                {
                    var compoenetnsModel = new Components();
                    List<Component> componentsList = new List<Component>();
                    foreach (Component compoennt in itm.Item.Components.Component)
                    {
                        componentsList.Add(new Component(compoennt));
                    }
                    compoenetnsModel.Component = componentsList;
                    itm.defaultComponents = compoenetnsModel;
                }
               
            }
        }
        /// <summary>
        /// Waits until the alert is dismissed and only then runs the optional callback; a null
        /// callback is skipped.
        /// </summary>
        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
                 await CustomAlertManager.Instance.DisplayAlert(title, message, buttonText);
                 if (afterHideCallback != null) afterHideCallback.Invoke();
        }

        /// <summary>
        /// Moves to the next page, e.g. startIndex 0 → 10 → 20 with range 10. A blank or whitespace
        /// search field asks for unfiltered data. GetData is not awaited.
        /// </summary>
        private void loadButton_Clicked(object sender, EventArgs e)
        {
            startIndex = startIndex + range;
            if (string.IsNullOrWhiteSpace(searchBar.Text))
            {
                GetData(startIndex, range, null, false);
            }
            else
            {
                GetData(startIndex, range, searchBar.Text, false);
            }
        }
    }
}
