/*
 * Lists the transactions stored as failed and lets the user delete one or reopen it on the screen
 * for its transaction type, prefilled with the stored offline data. UpdateListView loads the
 * records from DataManager, keeps them in _failedTransDetailList and builds a display row for
 * each, linked to its record by FailedTransactionId. Selecting a row runs HandleTransaction, which
 * picks a handler by the parsed type. That handler fetches the current item or requisition data
 * from the server, converts the offline details and pushes the next page. The handlers share state
 * through the configuration singleton: TransactionType, BatchItems and
 * currentFailedTransactionWithDetail are all set before each push so the pushed page can read
 * them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using i18n = talrerio.im.Helpers.Settings;
using System.Net;
using System.Threading.Tasks;
using talrerio.im.Helpers;
using System.Collections.ObjectModel;
using talrerio.im.Controls;
using System.Collections.Generic;
using talrerio.im.Entity;
using talrerio.im.DM;
using Request = talrerio.im.Helpers.Settings;
using QuasaLio.Logger;
using talrerio.im.Db_Entity;
using talrerio.im.Utility;
using System.Text;
using SQLite;
using SQLiteNetExtensions.Extensions;
using QuasaLio;
using QuasaLio.BusinessLayer.Entity;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FailedTransactionPage : BasePage
    {
        /// <summary>
        /// Display rows bound to the ListView, rebuilt on every refresh; each row points back to
        /// its record in _failedTransDetailList through FailedTransactionId.
        /// </summary>
        ObservableCollection<FailedTransactionListItem> failedTransactions { get; set; }
        /// <summary>
        /// Backing records as loaded from DataManager; the delete and selection handlers resolve
        /// rows against this list by FailedTransaction.id, so it must stay in step with
        /// failedTransactions.
        /// </summary>
        public List<FailedTransactionWithDetails> _failedTransDetailList { get; set; }
        /// <summary>
        /// Shared configuration from ConfigurationManager; the handlers below write
        /// TransactionType, BatchItems and currentFailedTransactionWithDetail into it for the pages
        /// they push.
        /// </summary>
        public Configuration configuration;
        Common utility = new Common();
        /// <summary>
        /// Turns the stored offline transaction details into the request objects that the detail
        /// pages accept for prefilling.
        /// </summary>
        DAL2SALConverter _dal2SalConverter = new DAL2SALConverter();

        public FailedTransactionPage()
        {
            InitializeComponent();
            configuration = ConfigurationManager.Instance.Configuration;
            // Wires the header's logout and settings buttons to this page's handlers; the third
            // handler slot is left null.
            pageHeader.GetAppHeader().HeaderSetter(AppResources.FailedTransactionsTitle,
                                                   OnLogoutButtonClicked,
                                                   OnSettingsButtonClicked,
                                                   null);
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            SetPageHeader(pageHeader, true);
            // Puts the app in failed-transactions mode; handlers switch this to the replayed type
            // just before navigating and restore it when conversion fails.
            configuration.TransactionType = TransactionType.FailedTransactions;
            // UpdateListView is async void, so the constructor returns before the list is filled;
            // OnAppearing calls it again, so the first display can load twice.
            UpdateListView();
            // Clears the record marked as being replayed, so no earlier selection is carried into
            // the pages opened from here.
            configuration.currentFailedTransactionWithDetail = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every reappearance, so the list reflects records changed while other
            // pages were on top.
            UpdateListView();
            configuration.currentFailedTransactionWithDetail = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Awaits the stored records, builds one row per record and binds them; callers cannot
        /// await it because it returns void.
        /// </summary>
        private async void UpdateListView()
        {
            _failedTransDetailList = await DataManager.Instance.GetFailedTransactionsWithDetails();

            // A fresh collection is built on every call and bound to the ListView only at the end,
            // replacing the previous source.
            failedTransactions = new ObservableCollection<FailedTransactionListItem>();

            if (_failedTransDetailList != null && _failedTransDetailList.Count > 0)
            {
                // The deletion guide text differs between iOS and other platforms.
                titleLabel.Text = Device.RuntimePlatform == "iOS" ? AppResources.FailedTransactionDeleteGuide : AppResources.FailedTransactionDeleteGuideAndroid; ;

                foreach (FailedTransactionWithDetails failedTransDetail in _failedTransDetailList)
                {

                    // Matches the record's LocationID against the synced locations; when that list
                    // is null or has no match, loc is null and the row shows only the location
                    // label, since concatenating null adds nothing.
                    Loc loc = configuration.SyncedLocationList?.FirstOrDefault(x => x.ID == failedTransDetail.FailedTransaction.LocationID);

                    FailedTransactionListItem failedTransactionListItem = new FailedTransactionListItem();

                    failedTransactionListItem.FailedTransactionId = failedTransDetail.FailedTransaction.id;
                    failedTransactionListItem.Location = AppResources.LocationLabel + loc?.DisplayName;
                    // Shows the raw transaction_type string; batch transactions get the batch
                    // suffix appended.
                    failedTransactionListItem.TransactionType = AppResources.TypeLabel + failedTransDetail.OfflineTransaction.transaction_type;

                    if (failedTransDetail.OfflineTransaction.is_batch)
                    {
                        failedTransactionListItem.TransactionType = failedTransactionListItem.TransactionType + " " + AppResources.BatchSuffix;
                    }

                    // Format gives year, full month name, two-digit day and 24-hour time; the
                    // month name follows the current culture.
                    failedTransactionListItem.DateText = AppResources.DateLabel + failedTransDetail.FailedTransaction.datetime.ToString("yyyy MMMM dd HH:mm:ss");

                    // Joins the reasons one per line, each prefixed "-> "; two reasons A and B
                    // give "-> A", a newline, "-> B", because TrimEnd drops the trailing newline
                    // characters. When fail_reasons is null the message stays unset.
                    if (failedTransDetail.FailedTransaction.fail_reasons != null)
                    {
                        var errorMessage = new StringBuilder();
                        foreach (var failReason in failedTransDetail.FailedTransaction.fail_reasons)
                        {
                            errorMessage.AppendLine("-> " + failReason.error_message);
                        }

                        failedTransactionListItem.Message = errorMessage.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                    }

                    failedTransactions.Add(failedTransactionListItem);
                }
            }
            else
            {
                failedTransactions.Clear();
                // No records, or a null result, shows the no-failed-transactions text instead of
                // the guide.
                titleLabel.Text = AppResources.NoFailedTrans;
            }

            // Numbers rows 0, 1, 2, … in list order through the Xamarin.Forms.Internals ForEach
            // extension.
            int automationIndex = 0;
            failedTransactions?.ForEach(failedTransaction =>
                failedTransaction.AutomationIndex = automationIndex++
            );

            failedTransactionListview.ItemsSource = failedTransactions;
        }

        /// <summary>
        /// Only pops this page off the navigation stack.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }

        async void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            // Disables the page so repeated taps can't push several settings pages; PushAsync
            // completes once the push is done, so the page is re-enabled while settings is
            // showing.
            IsEnabled = false;
            SettingPage settingsPage = new SettingPage();
            await Navigation.PushAsync(settingsPage, true);
            IsEnabled = true;
        }

        /// <summary>
        /// Context-menu delete: the MenuItem's CommandParameter is the row. The record is removed
        /// from storage first, then from both lists, so an exception from the removal leaves both
        /// lists unchanged.
        /// </summary>
        async void deletebtn_Clicked(object sender, EventArgs e)
        {
            var item = (MenuItem)sender;
            var failedTransaction = item.CommandParameter as FailedTransactionListItem;
            FailedTransactionWithDetails failedTransactionWithDetails = GetFailedTransactionDetailsWithId(_failedTransDetailList, failedTransaction.FailedTransactionId);
            await DataManager.Instance.RemoveFailedTransactionWithDetails(failedTransactionWithDetails);
            _failedTransDetailList.Remove(failedTransactionWithDetails);
            failedTransactions.Remove(failedTransaction);
            // When the last row is gone, the title switches to the no-failed-transactions text.
            if (failedTransactions == null || (failedTransactions != null && failedTransactions.Count == 0))
            {
                titleLabel.Text = AppResources.NoFailedTrans;
            }
        }

        /// <summary>
        /// Selection handler; clearing SelectedItem at the end raises this event again with null,
        /// which the guard below ignores, and lets the same row be tapped again.
        /// </summary>
        void OnItemClicked(object sender, SelectedItemChangedEventArgs e)
        {


            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }

            // Resolves the tapped row to its stored record by id.
            FailedTransactionListItem failedTransactionListItem = e.SelectedItem as FailedTransactionListItem;

            FailedTransactionWithDetails failedTransactionWithDetails = GetFailedTransactionDetailsWithId(_failedTransDetailList, failedTransactionListItem.FailedTransactionId);

            TransactionType transactionType;
            // The stored type string is parsed by enum name; a value that does not parse is logged
            // and nothing opens.
            if (!Enum.TryParse(failedTransactionWithDetails.OfflineTransaction.transaction_type, out transactionType))
            {
                App.LoggingService.Debug($"Failed to parse transaction type");
                return;
            }

            // HandleTransaction is async void and not awaited, so the selection is cleared while
            // loading is still running.
            HandleTransaction(transactionType, failedTransactionWithDetails);
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Requires a connection, then shows the loader and routes by type: Issue and Return share
        /// one handler, Destock, SupplementalRestock and CycleCount another, and Receive and
        /// OutboundTransfer a third. FreeIssueReplenishment has its own handler. Each handler hides
        /// the loader on its own paths.
        /// </summary>
        async void HandleTransaction(TransactionType transactionType, FailedTransactionWithDetails failedTransactionWithDetails)
        {
            if (!utility.IsConnectedToInternet())
            {
                await CustomAlertManager.Instance.DisplayAlert("", "Not available while offline", AppResources.OkButtonTitle);
                return;
            }

            // The loader is shown before any fetch; hiding it is left to the handler that runs.
            AppLoaderViewModel.Instance.LoaderVisibility = true;
            AppLoaderViewModel.Instance.LoadingLabelText = "Loading Transaction data...";

            switch (transactionType)
            {
                case TransactionType.Issue:
                    await HandleIssueReturnAndNavigate(transactionType, failedTransactionWithDetails);
                    break;
                case TransactionType.Return:
                    await HandleIssueReturnAndNavigate(transactionType, failedTransactionWithDetails);
                    break;
                case TransactionType.Destock:
                    await HandleCycleCountAndNavigate(failedTransactionWithDetails, transactionType);
                    break;
                case TransactionType.SupplementalRestock:
                    await HandleCycleCountAndNavigate(failedTransactionWithDetails, transactionType);
                    break;
                case TransactionType.CycleCount:
                    await HandleCycleCountAndNavigate(failedTransactionWithDetails, transactionType);
                    break;
                case TransactionType.Receive:
                    await HandleReceiveAndNavigate(failedTransactionWithDetails);
                    break;
                case TransactionType.OutboundTransfer:
                    await HandleReceiveAndNavigate(failedTransactionWithDetails);
                    break;
                case TransactionType.FreeIssueReplenishment:
                    await HandleFreeIssueAndNavigate(failedTransactionWithDetails, transactionType);
                    break;
            }
        }

        /// <summary>
        /// Replays a free-issue replenishment from the first TransactionDetail's offline lines. For
        /// each line it fetches item info with bin data, then catalog data using the company
        /// mnemonic from that result, and merges the two. Batch transactions collect every item
        /// into configuration.BatchItems, and other transactions keep the last item fetched. Any
        /// failed fetch shows an alert and stops the whole replay, leaving already collected batch
        /// items in configuration.
        /// </summary>
        private async Task HandleFreeIssueAndNavigate(FailedTransactionWithDetails failedTransactionWithDetails, TransactionType transactionType)
        {
            List<TransactionDetail> transactionDetailList = failedTransactionWithDetails.OfflineTransaction.transactionDetail;
            if (transactionDetailList != null && transactionDetailList.Count >= 1)
            {
                // Only the first detail's lines drive the item fetches; the whole detail list is
                // still passed to the converter further down.
                TransactionDetail transDetail = transactionDetailList[0];
                // Holds the last item fetched successfully; the single-item navigation uses it.
                Item item = null;
                foreach (OfflineLine offlineLine in transDetail.offline_Lines)
                {
                    ItemInfoRequestItem itemInfo = new ItemInfoRequestItem()
                    {
                        GetBinInfo = true,
                        Id = offlineLine.buyer_item_id,
                    };

                    var itemInfoRequests = new List<ItemInfoRequestItem>();
                    itemInfoRequests.Add(itemInfo);

                    // Request is an alias of Settings, so the token and endpoint come from there
                    // rather than from configuration.
                    var respDetail = await DataManager.Instance.GetItemInfoDetails(configuration.CurrentCompany, Request.Token, Request.AppEndPoint, itemInfoRequests, configuration.DefaultLocation, true, false);
                    if (respDetail != null && respDetail.ResponseMessage.Error == null)
                    {
                        if (respDetail.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()) && respDetail.ResponseMessage.Body != null && respDetail.ResponseMessage.Body.Items != null && respDetail.ResponseMessage.Body.Items.Item.Any())
                        {
                            // The catalog request reuses the buyer item id and takes the company
                            // mnemonic from the first item-info result.
                            var catlogRequest = new CatlogRequestItem { Id = offlineLine.buyer_item_id, GetBinInfo = false, CompanyMnemonic = respDetail.ResponseMessage.Body.Items.Item.FirstOrDefault()?._CompanyMnemonic };

                            var catlogResponseDetail = await DataManager.Instance.GetCatalogDetails(configuration.CurrentCompany, Request.Token, Request.AppEndPoint, new List<CatlogRequestItem> { catlogRequest }, true);
                            if (catlogResponseDetail != null && catlogResponseDetail.ResponseMessage.Error == null)
                            {
                                if (catlogResponseDetail.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()) && catlogResponseDetail.ResponseMessage.Body != null && catlogResponseDetail.ResponseMessage.Body.Items != null && catlogResponseDetail.ResponseMessage.Body.Items.Item.Any())
                                {
                                    App.LoggingService.Debug("HandleFreeIssueAndNavigate Catalog info recived successfully");
                                    // The merge runs both ways: locations go onto the catalog
                                    // item, then the item-info item receives the catalog suppliers
                                    // and becomes the result.
                                    catlogResponseDetail.ResponseMessage.Body.Items.Item[0].Locs = respDetail.ResponseMessage.Body.Items.Item[0].Locs;
                                    item = respDetail?.ResponseMessage?.Body?.Items?.Item?.FirstOrDefault();
                                    item.Suppliers = catlogResponseDetail?.ResponseMessage?.Body?.Items?.Item?.FirstOrDefault()?.Suppliers;
                                    configuration.TransactionType = transactionType;

                                    if (failedTransactionWithDetails.OfflineTransaction.is_batch)
                                    {
                                        // GetPreferredSupplier reads the suppliers attached just
                                        // above, so that assignment must come first.
                                        BatchItem batchItem = new BatchItem()
                                        {
                                            Item = item,
                                            Qty = offlineLine.qty,
                                            PreferredSupplier = utility.GetPreferredSupplier(item)
                                        };

                                        // BatchItems is created on first use, otherwise appended
                                        // to; this method never clears it, so any entries already
                                        // there count in the batch check below.
                                        if (configuration.BatchItems == null)
                                        {
                                            var batchItems = new BatchItems();
                                            batchItems.AddItem(batchItem);
                                            configuration.BatchItems = batchItems;
                                        }
                                        else
                                        {
                                            var batchItems = configuration.BatchItems;
                                            batchItems.AddItem(batchItem);
                                        }

                                        // Moves on to the next offline line once the item is
                                        // queued.
                                        continue;
                                    }
                                    else
                                    {
                                        // Non-batch path: keeps the fetched item and moves on to
                                        // the next line.
                                        App.LoggingService.Debug("HandleFreeIssueAndNavigate transactionDetailList.Count is less than 1: " + transactionDetailList.Count);
                                        continue;
                                    }
                                }
                            }

                            // Reached when the catalog response is null, carries an error, is not
                            // OK or has no items. Hides the loader, alerts with the item id and
                            // abandons the replay.
                            App.LoggingService.Debug("HandleFreeIssueAndNavigate respDetail is null or not ok");
                            AppLoaderViewModel.Instance.LoaderVisibility = false;
                            App.LoggingService.Debug("Could not retrieve information for" + itemInfo.Id);
                            await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoInfoAlert + itemInfo.Id, AppResources.OkButtonTitle);
                            return;
                        }
                    }

                    // Reached when the item-info response is null, carries an error, is not OK or
                    // has no items; the outcome is the same as the catalog failure.
                    App.LoggingService.Debug("HandleFreeIssueAndNavigate infoResponse is null or not ok");
                    AppLoaderViewModel.Instance.LoaderVisibility = false;
                    App.LoggingService.Debug("Could not retrieve information for" + itemInfo.Id);
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoInfoAlert + itemInfo.Id, AppResources.OkButtonTitle);
                    return;
                }
                // Every line was fetched, so the loader is hidden and the full detail list is
                // converted.
                AppLoaderViewModel.Instance.LoaderVisibility = false;
                configuration.TransactionType = transactionType;
                var offlineFreeIssueInvs = _dal2SalConverter.DAL2SALReplenishInv(transactionDetailList);
                if (offlineFreeIssueInvs != null)
                {
                    // A non-empty batch opens the batch page with the replenish data in its third
                    // slot; otherwise a fetched item opens the single-item page. With no offline
                    // lines neither applies and nothing opens. The record is marked as being
                    // replayed just before each push.
                    if (configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                    {
                        configuration.currentFailedTransactionWithDetail = failedTransactionWithDetails;
                        await Navigation.PushAsync(new ViewBatchPage(null, null, offlineFreeIssueInvs, null));
                    }
                    else if (item != null)
                    {
                        configuration.currentFailedTransactionWithDetail = failedTransactionWithDetails;
                        await Navigation.PushAsync(new ReplenishDetails(item, AppResources.IssueRepLabel, offlineFreeIssueInvs));
                    }
                }
                else
                {
                    App.LoggingService.Debug("Failed to convert: DAL2SAL Free Issue Inv ");
                    // After a failed conversion the page returns to failed-transactions mode,
                    // since nothing was opened.
                    configuration.TransactionType = TransactionType.FailedTransactions;
                }
            }
            else
            {
                // With no details the loader is hidden and nothing opens.
                App.LoggingService.Debug("HandleFreeIssueAndNavigate: transactionDetailList is null");
                AppLoaderViewModel.Instance.LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Replays an issue or return, one item lookup per TransactionDetail by item_name, using
        /// the token and endpoint from configuration. Batch transactions queue every item with no
        /// preferred supplier. Others keep the last item. The first failed lookup alerts and
        /// returns, and a successful run converts the whole list and opens the page for the first
        /// converted entry.
        /// </summary>
        private async Task HandleIssueReturnAndNavigate(TransactionType transactionType, FailedTransactionWithDetails failedTransactionWithDetails)
        {

            List<TransactionDetail> transactionDetailList = failedTransactionWithDetails.OfflineTransaction.transactionDetail;
            if (transactionDetailList != null)
            {
                if (transactionDetailList.Count > 0)
                {
                    Item item = null;
                    foreach (var transDetail in transactionDetailList)
                    {
                        configuration.TransactionType = transactionType;
                        var respDetail = await DataManager.Instance.GetItemDetail(configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, configuration.DefaultLocation, transDetail.item_name, false, false);
                        // Unlike the other handlers, a missing Status also counts as failure here.
                        if (respDetail != null && respDetail.ResponseMessage.Error == null && respDetail.ResponseMessage.Status != null)
                        {
                            if (respDetail.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()) && respDetail.ResponseMessage.Body != null &&
                                respDetail.ResponseMessage.Body.Items != null && respDetail.ResponseMessage.Body.Items.Item.Any())
                            {
                                // After the loop this holds the item of the last detail.
                                item = respDetail.ResponseMessage.Body.Items.Item[0];
                                configuration.TransactionType = transactionType;
                                if (failedTransactionWithDetails.OfflineTransaction.is_batch)
                                {
                                    BatchItem batchItem = new BatchItem()
                                    {
                                        Item = respDetail.ResponseMessage.Body.Items.Item[0],
                                        Qty = transDetail.qty,
                                        PreferredSupplier = null
                                    };

                                    if (configuration.BatchItems == null)
                                    {
                                        var batchItems = new BatchItems();
                                        batchItems.AddItem(batchItem);
                                        configuration.BatchItems = batchItems;
                                    }
                                    else
                                    {
                                        var batchItems = configuration.BatchItems;
                                        batchItems.AddItem(batchItem);
                                    }

                                    // Moves on to the next detail once the item is queued.
                                    continue;
                                }
                                else
                                {
                                    // Non-batch path: keeps the fetched item and moves on to the
                                    // next detail.
                                    continue;
                                }

                            }
                        }

                        // Reached on a null response, an error, a missing or non-OK status, or no
                        // items; the remaining details are not fetched.
                        App.LoggingService.Debug("Could not retrieve information for" + transDetail.item_name);
                        AppLoaderViewModel.Instance.LoaderVisibility = false;
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoInfoAlert + transDetail.item_name, AppResources.OkButtonTitle);
                        return;
                    }

                    AppLoaderViewModel.Instance.LoaderVisibility = false;
                    configuration.TransactionType = transactionType;
                    // Only Issue and Return route here, so the else branch is Return.
                    if (transactionType == TransactionType.Issue)
                    {
                        List<IssueInv> offlineIssueInvs = _dal2SalConverter.DAL2SALIssueInv(transactionDetailList);
                        if (offlineIssueInvs != null)
                        {
                            if (configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                            {
                                configuration.currentFailedTransactionWithDetail = failedTransactionWithDetails;
                                // Only the first converted IssueInv is passed on; issues take the
                                // batch page's first slot and returns take its second.
                                await Navigation.PushAsync(new ViewBatchPage(offlineIssueInvs[0], null, null, null));
                            }
                            else if (item != null)
                            {
                                configuration.currentFailedTransactionWithDetail = failedTransactionWithDetails;
                                // The single-item page receives the issue entry in its third slot
                                // and null in its fourth, the slot returns use.
                                await Navigation.PushAsync(new ItemDetails(item, AppResources.IssueLabel, offlineIssueInvs[0], null));
                            }
                        }
                        else
                        {
                            App.LoggingService.Debug("Failed to convert: DAL2SALIssueInv ");
                            // Conversion failed, so nothing opens and the page returns to
                            // failed-transactions mode.
                            configuration.TransactionType = TransactionType.FailedTransactions;
                        }
                    }
                    else
                    {
                        List<ReturnInv> offlineReturnInvs = _dal2SalConverter.DAL2SALReturnInv(transactionDetailList);
                        if (offlineReturnInvs != null)
                        {
                            if (configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                            {
                                configuration.currentFailedTransactionWithDetail = failedTransactionWithDetails;
                                await Navigation.PushAsync(new ViewBatchPage(null, offlineReturnInvs[0], null, null));
                            }
                            else if (item != null)
                            {
                                configuration.currentFailedTransactionWithDetail = failedTransactionWithDetails;
                                await Navigation.PushAsync(new ItemDetails(item, AppResources.ReturnLabel, null, offlineReturnInvs[0]));
                            }
                        }
                        else
                        {
                            App.LoggingService.Debug("Failed to convert: DAL2SALReturnInv ");
                            configuration.TransactionType = TransactionType.FailedTransactions;
                        }
                    }
                }
            }
            // Also covers a null or empty detail list, where no other step ran.
            AppLoaderViewModel.Instance.LoaderVisibility = false;
        }

        /// <summary>
        /// Linear search for the first record whose FailedTransaction.id matches; returns null when
        /// the list is null or nothing matches.
        /// </summary>
        private FailedTransactionWithDetails GetFailedTransactionDetailsWithId(List<FailedTransactionWithDetails> failedTransactionDetailsList, int failedTransactionId)
        {
            if (failedTransactionDetailsList != null)
            {
                foreach (FailedTransactionWithDetails failedTransactionWithDetails in failedTransactionDetailsList)
                {
                    if (failedTransactionWithDetails.FailedTransaction.id == failedTransactionId)
                    {
                        return failedTransactionWithDetails;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replays cycle count, destock or supplemental restock. Every detail becomes a
        /// CycleCountInv carrying item ids, map, quantity, location, bin and its UDF name/value
        /// pairs. Only the first detail's item is fetched, as the header item for the detail page,
        /// which receives the full list. All three types use the same CycleCountInv shape.
        /// </summary>
        private async Task HandleCycleCountAndNavigate(FailedTransactionWithDetails failedTransactionWithDetails, TransactionType transactionType)
        {
            var transactionDetailList = failedTransactionWithDetails.OfflineTransaction.transactionDetail;
            if (transactionDetailList != null && transactionDetailList.Count > 0)
            {
                List<CycleCountInv> cycleCountInvs = new List<CycleCountInv>();
                foreach (var transactionDetail in transactionDetailList)
                {
                    CycleCountInv cycleCountInv = new CycleCountInv();
                    // _ItemID takes the item name and ItemID the separate ItemID field.
                    cycleCountInv._ItemID = transactionDetail.item_name;
                    cycleCountInv.ItemID = transactionDetail.ItemID;
                    cycleCountInv._Map = transactionDetail.map;
                    cycleCountInv._Qty = transactionDetail.qty;
                    cycleCountInv.LocID = transactionDetail.LocationID;
                    cycleCountInv.BinID = transactionDetail.BinID;

                    // A null UDF list leaves Udfs unset rather than empty.
                    if (transactionDetail.udfs != null)
                    {
                        List<DestockUDF> udfs = new List<DestockUDF>();
                        foreach (OfflineUdf desUDF in transactionDetail.udfs)
                        {
                            DestockUDF udf = new DestockUDF();
                            udf._Name = desUDF.name;
                            udf._Value = desUDF.value;
                            udfs.Add(udf);
                        }

                        cycleCountInv.Udfs = new DestockUDFs { Udf = udfs };
                    }

                    cycleCountInvs.Add(cycleCountInv);
                }

                // One lookup, for the first detail's item, serves the whole list.
                var firstTransactionDetail = transactionDetailList[0];

                var itemInfo = new ItemInfoRequestItem()
                {
                    GetBinInfo = true,
                    Id = firstTransactionDetail.item_name
                };

                List<ItemInfoRequestItem> itemInfoRequests = new List<ItemInfoRequestItem>();
                itemInfoRequests.Add(itemInfo);
                var respDetail = await DataManager.Instance.GetItemInfoDetails(configuration.CurrentCompany, Request.Token, Request.AppEndPoint, itemInfoRequests, configuration.DefaultLocation, false, false);
                // The loader is hidden right after the fetch, before the result is checked.
                AppLoaderViewModel.Instance.LoaderVisibility = false;

                if (respDetail != null)
                {
                    // Success requires the OK status text and at least one returned item.
                    if (respDetail.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                    {
                        if (respDetail.ResponseMessage.Body.Items != null && respDetail.ResponseMessage.Body.Items != null && respDetail.ResponseMessage.Body.Items.Item.Any())
                        {
                            Item item = respDetail.ResponseMessage.Body.Items.Item[0];
                            configuration.TransactionType = transactionType;
                            // Set before the push so the detail page can find the record being
                            // replayed.
                            configuration.currentFailedTransactionWithDetail = failedTransactionWithDetails;

                            switch (transactionType)
                            {
                                case TransactionType.CycleCount:
                                    await Navigation.PushAsync(new CycleCountDetailsPage(item, AppResources.CycleCountTitle, cycleCountInvs), true);
                                    break;
                                case TransactionType.Destock:
                                    await Navigation.PushAsync(new DestockDetailsPage(item, AppResources.DestockTitle, cycleCountInvs), true);
                                    break;
                                case TransactionType.SupplementalRestock:
                                    await Navigation.PushAsync(new RestockDetails(item, AppResources.RestockTitle, cycleCountInvs), true);
                                    break;
                                default:
                                    break;
                            }

                            // Returning here skips the failure alert below; the default case
                            // cannot occur from HandleTransaction, which routes only these three
                            // types.
                            return;
                        }
                    }
                }

                // Every failed check above ends here, with an alert naming the first detail's
                // item.
                App.LoggingService.Debug("HandleCycleCountAndNavigate: Failed to get data from db");
                AppLoaderViewModel.Instance.LoaderVisibility = false;
                App.LoggingService.Debug("Could not retrieve information for" + itemInfo.Id);
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoInfoAlert + itemInfo.Id, AppResources.OkButtonTitle);
            }
            else
            {
                // No details: only the loader is hidden.
                AppLoaderViewModel.Instance.LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Replays a receive or outbound transfer, which must have exactly one detail. Its req_num
        /// and req_type select the requisition. The requisition is fetched and validated, the
        /// detail converted to the matching post request, and the receive page opened with the
        /// server requisition and the offline request.
        /// </summary>
        private async Task HandleReceiveAndNavigate(FailedTransactionWithDetails failedTransactionWithDetails)
        {
            var transactionDetailList = failedTransactionWithDetails.OfflineTransaction.transactionDetail;
            if (transactionDetailList != null && transactionDetailList.Count == 1)
            {
                String reqNumber = transactionDetailList[0].req_num;
                String reqType = transactionDetailList[0].req_type;

                // Shows the loader again with the same text HandleTransaction already set.
                AppLoaderViewModel.Instance.LoaderVisibility = true;
                AppLoaderViewModel.Instance.LoadingLabelText = "Loading Transaction data...";
                var response = await DataManager.Instance.GetRequisitionDetails(configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, configuration.DefaultLocation, reqType, reqNumber);
                AppLoaderViewModel.Instance.LoaderVisibility = false;

                // When the response fails MPValidation's check, the user is alerted with the
                // requisition number and nothing opens.
                if (!await MPValidation.IsValidResponse(response, ""))
                {
                    App.LoggingService.Debug("Cant get requisiton detalils : " + reqNumber);
                    AppLoaderViewModel.Instance.LoaderVisibility = false;
                    App.LoggingService.Debug("Could not retrieve information for" + reqNumber);
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoInfoAlert + reqNumber, AppResources.OkButtonTitle);
                    return;
                }

                // The next page's mode comes from req_type, not from the stored transaction type:
                // a restock req becomes Receive, an outbound transfer OutboundTransfer and a plain
                // transfer Receive.
                if (reqType.Equals(Constants.RESTOCK_REQ))
                {
                    List<PostRestockReq> offlineRestockReqs = _dal2SalConverter.DAL2SALPostRestockReq(transactionDetailList);
                    if (offlineRestockReqs != null && offlineRestockReqs.Count > 0)
                    {
                        if (response.ResponseMessage.Body.RestockReqs != null && response.ResponseMessage.Body.RestockReqs.RestockReq.Any())
                        {
                            configuration.TransactionType = TransactionType.Receive;
                            configuration.currentFailedTransactionWithDetail = failedTransactionWithDetails;
                            // Restock requests go in the receive page's second slot; transfers go
                            // in the third.
                            await Navigation.PushAsync(new ReceivePage(response.ResponseMessage.Body.RestockReqs.RestockReq[0], offlineRestockReqs[0], null));
                        }
                    }
                }
                else if (reqType.Equals(Constants.OUTBOUND_TRANSFER_REQ))
                {
                    List<PostTransferReq> offlineTransferReq = _dal2SalConverter.DAL2SALPostTransferReq(transactionDetailList);
                    if (offlineTransferReq != null && offlineTransferReq.Count > 0)
                    {
                        if (response.ResponseMessage.Body.TransferReqs != null && response.ResponseMessage.Body.TransferReqs.TransferReq.Any())
                        {
                            configuration.TransactionType = TransactionType.OutboundTransfer;
                            configuration.currentFailedTransactionWithDetail = failedTransactionWithDetails;
                            await Navigation.PushAsync(new ReceivePage(response.ResponseMessage.Body.TransferReqs.TransferReq[0], null, offlineTransferReq[0]));
                        }
                    }
                }
                else if (reqType.Equals(Constants.TRANSFER_REQ))
                {
                    List<PostTransferReq> offlineTransferReq = _dal2SalConverter.DAL2SALPostTransferReq(transactionDetailList);
                    if (offlineTransferReq != null && offlineTransferReq.Count > 0)
                    {
                        if (response.ResponseMessage.Body.TransferReqs != null && response.ResponseMessage.Body.TransferReqs.TransferReq.Any())
                        {
                            configuration.TransactionType = TransactionType.Receive;
                            configuration.currentFailedTransactionWithDetail = failedTransactionWithDetails;
                            await Navigation.PushAsync(new ReceivePage(response.ResponseMessage.Body.TransferReqs.TransferReq[0], null, offlineTransferReq[0]));
                        }
                    }
                }
                else
                {
                    // An unrecognised requisition type alerts with the requisition number.
                    AppLoaderViewModel.Instance.LoaderVisibility = false;
                    App.LoggingService.Debug("Could not retrieve information for" + reqNumber);
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoInfoAlert + reqNumber, AppResources.OkButtonTitle);
                }

                // Logged on every path that passes validation, whether or not a page was opened.
                App.LoggingService.Debug("Unable to get transaction details for req num: " + reqNumber);
            }
            else
            {
                // Covers a null list, an empty list and a list with more than one detail.
                App.LoggingService.Debug("Requisition transaction cant have multiple trans details");
                AppLoaderViewModel.Instance.LoaderVisibility = false;
            }
        }
    }
}
