/*
 * Sends the search and batch buttons, location picks and scanned item IDs to the next step, based
 * on the shared `configuration.TransactionType`. A scanned ID first goes through the
 * unsupported-UDF checks that apply to the current type. It is then looked up by an item,
 * inventory, requisition or transfer query chosen by the type. The result is either a failure
 * shown in `quickScanView` or a push to the matching details page. With `Settings.QuickScan` on, a
 * scanned item can instead become a one-unit issue record or batch entry right here. `IsEnabled`
 * is switched off around most page pushes, and several paths rewrite `configuration` state that
 * later taps and pages read.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using talrerio.im.Entity;
using talrerio.im.DM;
using talrerio.im.Utility;
using talrerio.im.Helpers;
using talrerio.im.Controls;
using talrerio.im.Listeners;
using QuasaLio;

namespace talrerio.im
{
    public partial class OptionSearchPage : BasePage, IFailedCountUpdateListener
    {
        /// <summary>
        /// Chooses the next page from `isPageReloaded` first and then from the transaction type.
        /// When `isPageReloaded` is true, the Transfer and ViewTransactions branches below are
        /// never reached. Those two types then fall to the last `else` in the first block and open
        /// an `ItemSearchPage` with `titleText`.
        /// </summary>
        async void OnSearchButtonClicked(object sender, EventArgs args)
        {
            if (isPageReloaded)
            {
                // The page stays disabled until the awaited push returns, and is re-enabled at the
                // end of this block.
                IsEnabled = false;
                if (configuration.TransactionType == TransactionType.Receive)
                {
                    // Receive and OutboundTransfer both open the requisition search page. Restock
                    // and Replenishment use fixed resource titles instead of `titleText`.
                    var receiveSearchPage = new ReceiveSearchPage(titleText);
		            await Navigation.PushAsync(receiveSearchPage, true);
                }
                else if(configuration.TransactionType == TransactionType.SupplementalRestock)
                {
                    var itemSearchPage = new ItemSearchPage(AppResources.RestockTitle);
                    await Navigation.PushAsync(itemSearchPage, true);
                }
                else if(configuration.TransactionType == TransactionType.FreeIssueReplenishment)
                {
                    var itemSearchPage = new ItemSearchPage(AppResources.ReplenishTitle);
                    await Navigation.PushAsync(itemSearchPage, true);
                }
                else if(configuration.TransactionType == TransactionType.OutboundTransfer)
                {
                    var receiveSearchPage = new ReceiveSearchPage(titleText);
		            await Navigation.PushAsync(receiveSearchPage, true);
                }
                else
                {
                    var itemSearchPage = new ItemSearchPage(titleText);
                    await Navigation.PushAsync(itemSearchPage, true);
                }
                IsEnabled = true;
            }
            else if (configuration.TransactionType == TransactionType.Transfer)
            {
                IsEnabled = false;
                // The shared transaction type is rewritten before the new `OptionSearchPage` is
                // built, so that page starts in OutboundTransfer. `destinationLocation` is passed
                // before `sourceLocation`. This method does not restore Transfer afterwards.
                configuration.TransactionType = TransactionType.OutboundTransfer;
                var optionsSearchPage = new OptionSearchPage(AppResources.TransferSearchLabel, destinationLocation, sourceLocation, true);
                await Navigation.PushAsync (optionsSearchPage, true);
                IsEnabled = true;
            }
            else if (configuration.TransactionType == TransactionType.ViewTransactions)
            {
                // When offline, it shows the alert and returns before the transaction type is
                // changed, so `configuration` is left as it was.
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected) {

                    await CustomAlertManager.Instance.DisplayAlert ("",
                        "Not available while offline", AppResources.OkButtonTitle);
                    return;
                }
                // The type becomes FailedTransactions before the push. Unlike the other branches,
                // this one does not disable the page during navigation.
                configuration.TransactionType = TransactionType.FailedTransactions;
                await Navigation.PushAsync (new FailedTransactionPage (), true);
            }
            else
            {
                // Same routing as the `isPageReloaded` block, plus a CreateTransfer case.
                IsEnabled = false;
                if (configuration.TransactionType == TransactionType.Receive)
                {
                    var receiveSearchPage = new ReceiveSearchPage(titleText);
		            await Navigation.PushAsync(receiveSearchPage, true);
                }
                else if(configuration.TransactionType == TransactionType.SupplementalRestock)
                {
                    var itemSearchPage = new ItemSearchPage(AppResources.RestockTitle);
                    await Navigation.PushAsync(itemSearchPage, true);
                }
                else if(configuration.TransactionType == TransactionType.FreeIssueReplenishment)
                {
                    var itemSearchPage = new ItemSearchPage(AppResources.ReplenishTitle);
                    await Navigation.PushAsync(itemSearchPage, true);
                }
                else if (configuration.TransactionType == TransactionType.OutboundTransfer)
                {
                    var receiveSearchPage = new ReceiveSearchPage (titleText);
                    await Navigation.PushAsync (receiveSearchPage, true);
                }
                else if (configuration.TransactionType == TransactionType.CreateTransfer)
                {
                    // Only CreateTransfer hands both locations to the item search, in the order
                    // destination then source.
                    var itemSearchPage = new ItemSearchPage (titleText, destinationLocation, sourceLocation );
                    await Navigation.PushAsync (itemSearchPage, true);
                }
                else
                {
                    var itemSearchPage = new ItemSearchPage(titleText);
                    await Navigation.PushAsync(itemSearchPage, true);
                }
                IsEnabled = true;
            }
        }

        /// <summary>
        /// The batch page exists only for Issue, Return and FreeIssueReplenishment. Taps under any
        /// other type do nothing.
        /// </summary>
        async void OnBatchButtonClicked(object sender, EventArgs args){
            if(configuration.TransactionType == TransactionType.Issue ||
					configuration.TransactionType == TransactionType.Return ||
					configuration.TransactionType == TransactionType.FreeIssueReplenishment){

                var viewBatchPage = new ViewBatchPage();
                IsEnabled = false;
                await Navigation.PushAsync(viewBatchPage, true);
                IsEnabled = true;
            }
        }

        private async void Handle_SelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Selections that are not a `Loc`, including null, are ignored.
            Loc loc = e.SelectedItem as Loc;
            if(loc != null)
            {
                quickScanView.updateLocationPicker();

                UpdateButtonStatus();

                // `&&` binds tighter than `||`, so this reads as (FreeIssue and not Replenishment)
                // or SafetyExpress or Sentry. For example, a FreeIssue location under
                // Replenishment does not pop, but a Sentry location pops under any type other than
                // Receive.
                if (loc._Type == LocationType.FreeIssue && configuration.TransactionType != TransactionType.FreeIssueReplenishment ||
                loc._Type == LocationType.SafetyExpress || loc._Type == LocationType.Sentry)
                {
                    if (configuration.TransactionType != TransactionType.Receive) {
                        if (Navigation.NavigationStack.Count > 0) {
                            // `PopAsync` is not awaited, so the batch check below runs before the
                            // pop finishes.
                            Navigation.PopAsync ();
                        }
                    }
                }

                // Only a batch list that exists and is empty re-runs `OnAppearing`. A null
                // `BatchItems` skips it.
                if (Settings.BatchMode && configuration.BatchItems != null && configuration.BatchItems.Count == 0)
                    OnAppearing();
                    
            }
        }
        
        public async void OnItemScanFinished(object sender, string itemId)
        {
			// The scan sound plays before any validation, so a rejected scan hears this first and
			// then the error sound.
			AudioManager.Instance.NotifyWhenScan();
            
			// The Issue/Return UDF check is skipped in batch mode. The Destock, Restock,
			// CycleCount and Receive/transfer checks below run in either mode. A failed check
			// returns before the scan views are switched.
			if (!Settings.BatchMode) {
				if (configuration.TransactionType == TransactionType.Issue || configuration.TransactionType == TransactionType.Return) {
					if (DataManager.Instance.checkForUnsupportedUDF (configuration.TransactionType)) {
						AudioManager.Instance.PlayError ();
						await CustomAlertManager.Instance.DisplayAlert (AppResources.MPErrorTitle, AppResources.UnsupportedUDF,
							AppResources.OkButtonTitle);
						return;
					}
				}
			}
				
            if (configuration.TransactionType == TransactionType.Destock|| configuration.TransactionType == TransactionType.SupplementalRestock||
						configuration.TransactionType == TransactionType.CycleCount){
				if (DataManager.Instance.checkForUnsupportedUDF (configuration.TransactionType)) {
					AudioManager.Instance.PlayError ();
					await CustomAlertManager.Instance.DisplayAlert (AppResources.MPErrorTitle, AppResources.UnsupportedUDF,
						AppResources.OkButtonTitle);
					return;
				}
            }

            if (configuration.TransactionType == TransactionType.Receive|| configuration.TransactionType == TransactionType.OutboundTransfer || configuration.TransactionType == TransactionType.CreateTransfer)
			{
                if (DataManager.Instance.checkForUnsupportedUDF (configuration.TransactionType))
                {
                    AudioManager.Instance.PlayError ();
                    await CustomAlertManager.Instance.DisplayAlert (AppResources.MPErrorTitle, AppResources.UnsupportedUDF,
                        AppResources.OkButtonTitle);
                    return;
                }
            }
						
            // Visibility is set again after each short delay. This leaves the quick-scan view
            // shown and the scan fob view hidden while the lookup below runs.
            scanfobView.IsVisible = false;
            quickScanView.IsVisible = true;

            quickScanView.ItemIdentifying (itemId);
            Item itemDetails = null;
			await Task.Delay (4);
			quickScanView.IsVisible = true;
            await Task.Delay(10);
            scanfobView.IsVisible = false;
            // Picks the lookup. Item-info types use `GetItemInfo`, and Issue, Return and any other
            // type not listed use `GetInventoryDetails`. Receive, OutboundTransfer and
            // CreateTransfer handle their own results inside the switch. They are excluded from
            // the null and location checks after it, though they still reach the `Notify` call at
            // 293 when the back flag is clear.
            switch (configuration.TransactionType) {
			case TransactionType.CheckStock:
			case TransactionType.Destock:
			case TransactionType.SupplementalRestock:
			case TransactionType.CycleCount:
			case TransactionType.FreeIssueReplenishment:
                itemDetails = await DataManager.Instance.GetItemInfo (itemId);
				break;
			case TransactionType.Receive:
				Requisition requisition = await DataManager.Instance.GetRequisitionData (itemId);
				// A null requisition is reported in the quick-scan view. A requisition with no
				// line list gets the "no open items" alert instead.
				if (requisition == null) {	
					quickScanView.ProcessTransactionResult (itemId, false, AppResources.IdentificationErrorLabel, AppResources.CouldNotFoundRequisitionLabel, OnBackButtonPressedQuickScanView, 0, null, true);
				} else if (requisition.Lines.Line != null) {
					if (requisition._RequisitionType == Constants.RESTOCK_REQ) {
						// A restock requisition is open when any line's `_OpenQty` is neither null
						// nor the exact string "0". For example, "0" is closed and "2" is open,
						// and since this is a string compare, "0.0" also counts as open.
						if (requisition.Lines.Line.Where (x => x._OpenQty != null && x._OpenQty != "0").Any ()) {
							IsEnabled = false;
							await Navigation.PushAsync (new ReceivePage (requisition,null,null), true);
							quickScanView.IsVisible = false;
							IsEnabled = true;
						} else {
							quickScanView.IsVisible = false;
							await CustomAlertManager.Instance.DisplayAlert (AppResources.DialogTitleError, AppResources.NoOpenItemsToReceive,
								AppResources.OkButtonTitle);
						}
					} else {
						// A line counts when either open quantity is non-null and not "0", and the
						// parsed receive and transfer quantities also differ by more than
						// `EPSILON`, with null read as "0". For example, receive "5" with transfer
						// "5" fails the second filter, while receive "5" with a null transfer
						// passes. `float.Parse` throws on text it cannot read as a number in the
						// current culture.
						if (requisition.Lines.Line.Where (x => x._OpenReceiveQty != null && x._OpenReceiveQty != "0" || x._OpenTransferQty != null && x._OpenTransferQty != "0").Where (x => (Math.Abs ((float.Parse (x._OpenReceiveQty ?? "0") - float.Parse (x._OpenTransferQty ?? "0"))) > EPSILON)).Any ()) {
							IsEnabled = false;
							await Navigation.PushAsync (new ReceivePage (requisition,null,null), true);
							quickScanView.IsVisible = false;
							IsEnabled = true;
						} else {
							quickScanView.IsVisible = false;
							await CustomAlertManager.Instance.DisplayAlert (AppResources.DialogTitleError, AppResources.NoOpenItemsToReceive,
								AppResources.OkButtonTitle);
						}
					}
				} else {
					quickScanView.IsVisible = false;
					await CustomAlertManager.Instance.DisplayAlert (AppResources.DialogTitleError, AppResources.NoOpenItemsToReceive,
						AppResources.OkButtonTitle);
				}
				break;
            case TransactionType.OutboundTransfer:
                Requisition outboundRequisition = await DataManager.Instance.GetRequisitionDataForOutBound (itemId);
                if (outboundRequisition == null) {	
                    quickScanView.ProcessTransactionResult (itemId, false, AppResources.IdentificationErrorLabel, AppResources.CouldNotFoundRequisitionLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                } else if (outboundRequisition.Lines.Line != null) {
                    // A transfer line is open when `_OpenTransferQty` is non-null, not "0" and
                    // does not start with "0.00". For example, "0.000" is closed, while "0.5" and
                    // "0.0" are open.
                    if (outboundRequisition.Lines.Line.Where (x => x._OpenTransferQty != null && x._OpenTransferQty != "0" && !x._OpenTransferQty.StartsWith("0.00")).Any ()) {						
                        IsEnabled = false;
                        await Navigation.PushAsync (new ReceivePage (outboundRequisition,null,null), true);
                        quickScanView.IsVisible = false;
                        IsEnabled = true;
                    } else {
                        quickScanView.IsVisible = false;
                        await CustomAlertManager.Instance.DisplayAlert (AppResources.DialogTitleError, AppResources.NoOpenItemsToTransfer,
                            AppResources.OkButtonTitle);
                    }

                } else {
                    quickScanView.IsVisible = false;
                    await CustomAlertManager.Instance.DisplayAlert (AppResources.DialogTitleError, AppResources.NoOpenItemsToTransfer,
                        AppResources.OkButtonTitle);
                }
               
                break;                
            case TransactionType.CreateTransfer:
                // This lookup takes the scanned ID plus both location IDs, so
                // `destinationLocation` and `sourceLocation` must be set in CreateTransfer mode.
                itemDetails = await DataManager.Instance.GetInventoryDetailsFromCreateTransfer (itemId,destinationLocation.ID,sourceLocation.ID );

                if (itemDetails == null) {
                    // The failure message depends on connectivity: "item not found" when online
                    // and "alias not found" when offline. The same split is used at 276.
                    if (utility.IsConnectedToInternet ()) {
                        quickScanView.ProcessTransactionResult (itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemNotFoundLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                    } else {
                        quickScanView.ProcessTransactionResult (itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemAliasNotFoundLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                    }
                } else {
                    ItemDetails itemDetailsPage = new ItemDetails (itemDetails,titleText);
                    await Navigation.PushAsync (itemDetailsPage, true);
                    quickScanView.IsVisible = false;
                }
                
                break;
            default:
                itemDetails = await DataManager.Instance.GetInventoryDetails (itemId);
                break;
            }
            
            // Only the types whose results have not already been handled reach this generic
            // not-found report.
            if (itemDetails == null && configuration.TransactionType != TransactionType.Receive && configuration.TransactionType != TransactionType.OutboundTransfer && configuration.TransactionType != TransactionType.CreateTransfer) {
                if (utility.IsConnectedToInternet ()) {
                    quickScanView.ProcessTransactionResult (itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemNotFoundLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                } else {
                    quickScanView.ProcessTransactionResult (itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemAliasNotFoundLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                }
                return;
            }
				
            // Rejects an item that has no location entry matching `configuration.DefaultLocation`,
            // according to `utility.GetLoc`. This runs only after the null check above has passed
            // for these types.
            if (utility.GetLoc(itemDetails, configuration.DefaultLocation) == null && configuration.TransactionType != TransactionType.Receive && configuration.TransactionType != TransactionType.OutboundTransfer && configuration.TransactionType != TransactionType.CreateTransfer ) {
                quickScanView.ProcessTransactionResult (itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemNotInLocation, OnBackButtonPressedQuickScanView, 0, null, true);
                return;
            }

            // Replenishment plays its own `Notify` at 345, after its catalog lookup succeeds. The
            // other types stay silent here when the Android back flag is set.
            if (configuration.TransactionType != TransactionType.FreeIssueReplenishment)
            {
                if (!isBackButtonPressAndroid)
                {
                    AudioManager.Instance.Notify();
                }
            }

            switch (configuration.TransactionType) {
            // FailedTransactions does nothing after a successful lookup.
            case TransactionType.FailedTransactions:
                break;
            case TransactionType.Issue:
                // With quick scan on, Issue and Return act at once with a quantity of one instead
                // of opening the item details page.
                if (Settings.QuickScan) {
                    QuickIsuueItem(itemDetails);
                } else {
                    await Navigation.PushAsync(new ItemDetails(itemDetails, titleText, null, null, false, "", ""), true);
                    quickScanView.IsVisible = false;
                }
                break;
            case TransactionType.Return:
                if (Settings.QuickScan)
                {
                    QuickReturnItem(itemDetails);
                }
                else
                {
                    await Navigation.PushAsync(new ItemDetails(itemDetails, titleText, null, null, false, "", ""), true);
                    quickScanView.IsVisible = false;
                }
                break;
            case TransactionType.CheckStock:
                await Navigation.PushAsync(new CheckStockPage(itemDetails));
                quickScanView.IsVisible = false;
                break;
            case TransactionType.CycleCount:
                await Navigation.PushAsync(new CycleCountDetailsPage(itemDetails, titleText), true);
                quickScanView.IsVisible = false;
                break;
            case TransactionType.SupplementalRestock:
                await Navigation.PushAsync(new RestockDetails(itemDetails));
                quickScanView.IsVisible = false;
                break;
            case TransactionType.Destock:
                await Navigation.PushAsync(new DestockDetailsPage(itemDetails, titleText), true);
                quickScanView.IsVisible = false;
                break;
            case TransactionType.FreeIssueReplenishment:
                // Replenishment needs the catalog record as well as the inventory lookup. A
                // missing catalog entry plays the error sound and stops the flow.
                Item freeIssueItemCatalog = await DataManager.Instance.GetCatalogInfo(itemDetails);
                
                if (freeIssueItemCatalog == null)
                {
                    AudioManager.Instance.PlayError();
                    quickScanView.ProcessTransactionResult (itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemNotFoundLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                    return;
                }
                // The catalog item takes on the location list from the inventory result, and that
                // list is what the quick or detailed replenish path receives.
                freeIssueItemCatalog.Locs = itemDetails.Locs;
                AudioManager.Instance.Notify();
                if (Settings.QuickScan)
                {
                    await QuickReplenish(freeIssueItemCatalog);
                }
                else
                {
                    Supplier preferSupplierDetails = null;
                    
                    // The supplier lookup runs whether or not the item already names its
                    // preferred supplier. If preferSupplierDetails is still null afterwards, the
                    // alert below stops the flow.
                    preferSupplierDetails = await GetPrefferedSupplier(itemDetails);
                    
                    if (preferSupplierDetails == null)
                    {
                        quickScanView.IsVisible = false;
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoPreferSupplier,
                            AppResources.OkButtonTitle);
                        return;
                    }

                    // The details page gets the catalog item, not `itemDetails`.
                    await Navigation.PushAsync(new ReplenishDetails(freeIssueItemCatalog, titleText), true);
                    quickScanView.IsVisible = false;
                }
                break;
            }
        }

        /// <summary>
        /// `async void`, so `QuickIsuueItem` returns before the two-second wait ends. A pending
        /// Android back press is used up here: the flag is cleared and this scan is not added.
        /// </summary>
        private async void HandleQuickBatchModeForIssueReturn(Item itemDetails){
            if (isBackButtonPressAndroid)
            {
                isBackButtonPressAndroid = false;
                return;
            }
            BatchItems batchItems;
            BatchItem batchItem = new BatchItem() {Item = itemDetails, Qty = 1,
                PreferredSupplier = null};
            
            // This must run before the item is added to the batch. It looks for an existing entry
            // with the same ID, and adding first would make it find the new item itself.
            updateBundleDefaultValues(batchItem);
            
            // The shared batch list is created on the first quick scan and reused afterwards. Each
            // scan adds a new one-unit entry.
            if (configuration.BatchItems == null) {
                batchItems = new BatchItems ();
                batchItems.AddItem (batchItem);
                configuration.BatchItems = batchItems;
            } else {
                batchItems = configuration.BatchItems;
                batchItems.AddItem (batchItem);
            }
									
            quickScanView.ProcessBatchAdditionSuccess(itemDetails._Id, 1);
				
            // The success result stays visible for two seconds before the page resets through
            // `OnAppearing` and shows the scanner again.
            await Task.Delay (2000); //2s
            quickScanView.IsVisible = false;
            OnAppearing();
            ShowQuickScan();
            return;

        }

        /// <summary>
        /// The first part gives a new item its `defaultComponents` as copies made with the
        /// `Component` copy constructor. It does this only when the batch is null or empty, or
        /// holds no entry with this item ID. The second part runs when an entry with the same ID
        /// already exists and merges the new values into it. For example, the first scan of item A
        /// gets default components, and a second scan of A gets none but calls
        /// `updateItemComponentsByAddingNewValue`.
        /// </summary>
        private void updateBundleDefaultValues(BatchItem batchItem)
        {
            //insert only first time
            if (configuration.BatchItems != null && configuration.BatchItems.GetBatchItems().Any())
            {
                // Entries are matched by `Item._Id`, so different item objects with the same ID
                // are treated as the same batch item.
                var bItem = configuration.BatchItems.GetBatchItems().Where(x => x.Item._Id == batchItem.Item._Id).FirstOrDefault();
                if (bItem == null)
                {
                    if(batchItem.Item.Components != null && batchItem.Item.Components != null )
                    {
                        Components components = new Components();
                        List<Component> componets = new List<Component>();
                        foreach (Component component in batchItem.Item.Components.Component)
                        {
                            componets.Add(new Component(component));
                        }
                        components.Component = componets;

                        batchItem.defaultComponents = components;
                    }
                }
            }
            else
            {
                if (batchItem.Item.Components != null && batchItem.Item.Components != null)
                {
                    Components components = new Components();
                    List<Component> componets = new List<Component>();
                    foreach (Component component in batchItem.Item.Components.Component)
                    {
                        componets.Add(new Component(component));
                    }
                    components.Component = componets;

                    batchItem.defaultComponents = components;
                }
                    
            }
                
            //UpdateValues
            if (configuration.BatchItems != null && configuration.BatchItems.GetBatchItems().Any())
            {
                // This lookup again uses `_Id` only, and the first match wins when several entries
                // share an ID.
                var bItem = configuration.BatchItems.GetBatchItems().Where(x => x.Item._Id == batchItem.Item._Id).FirstOrDefault();
                if (bItem != null)
                {
                    if(bItem.Item.Components != null && bItem.Item.Components != null)
                    {
                        configuration.BatchItems.updateItemComponentsByAddingNewValue(batchItem, bItem);
                    }
                }
                    
            }
        }

        /// <summary>
        /// In batch mode, the scan is handed to the batch handler, which returns before any issue
        /// is posted. Otherwise, it builds one issue record for a quantity of "1" and posts it
        /// right away.
        /// </summary>
        private void QuickIsuueItem(Item itemDetails)
        {
            bool hasComponent = false;
            if (Settings.BatchMode) {
                HandleQuickBatchModeForIssueReturn(itemDetails);
                return;
            }
            
            // The quick-scan view shows the issuing state with quantity "1" before the record is
            // built.
            quickScanView.ItemIssuing(itemDetails._Id, "1");
            List<IssueInv> IssueInv = new List<IssueInv>();
            // The issue goes to the logged-in user at the default location and current location
            // ID. Descriptions and UOM are left empty.
            IssueInv issueInv = new IssueInv()
            {
                _IssueTo = configuration.UserDetails._UserName,
                _LocMnemonic = configuration.DefaultLocation,
                ItemID = itemDetails.ItemID,
                _ItemID = itemDetails._Id,
                _Itemshortdesc = string.Empty,
                _Itemlongdesc = string.Empty,
                _Issue_Uom = string.Empty,
                _Qty = 1.ToString(),
                LocID = Settings.CurrentLocationID,
                _Note = "",
                Bins = null,
                Refs = null
            };
			                
            IssueUDFs udfLst = new IssueUDFs();
            List<IssueUDF> udfs = new List<IssueUDF>();
            // Each configured issue UDF is copied with an empty value. When
            // `configuration.IssueUdfDetails` is null, the record carries no UDF block at all.
            if (configuration.IssueUdfDetails != null)
            {
                for (int i = 0; i < configuration.IssueUdfDetails.UDF.Count();i++)
                {
                    UDF udf = configuration.IssueUdfDetails.UDF.ElementAt(i);
                    bool isReqVal;
                    // An `_IsReq` that does not parse as a boolean leaves `isReqVal` false, so the
                    // field is sent as not required.
                    Boolean.TryParse(udf._IsReq, out isReqVal);
                    IssueUDF issuUdf = new IssueUDF()
                    {
                        _Name = udf._Name,
                        _Value = "",
                        _Required = isReqVal,
                        _Type = udf._DataType.ToLower()
                    };
                    udfs.Add(issuUdf);
                }
                udfLst.Udf = udfs;
                issueInv.Udfs = udfLst;
            }
            else
            {
                issueInv.Udfs = null;
            }
            if (itemDetails != null)
            {
                // Each component is mapped field by field into the issue record's component list.
                // `hasComponent` tells `PostIssueItemData` whether that list was filled.
                if (itemDetails.Components != null && itemDetails.Components != null)
                {
                    ComponentsInv components = new ComponentsInv();
                    List<ComponentInv> componets = new List<ComponentInv>();
                    foreach (Component component in itemDetails.Components.Component)
                    {
                        ComponentInv newComponent = new ComponentInv()
                        {
                            _Id = component._Id,
                            _Qty = component._Qty,
                            _sdesc = component._sDesc,
                            _ldesc = component._IDesc,
                            _issue_uom = component._BaseUOM
                        };
                        componets.Add(newComponent);
                    }
                    issueInv.Components = new ComponentsInv() { Component = componets };
                    hasComponent = true;
                }
            }
            
            IssueInv.Add(issueInv);
            // The list always holds just this one record.
            PostIssueItemData(IssueInv, itemDetails, hasComponent);
        }
        
    }
}
