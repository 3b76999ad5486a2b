/*
 * Drives the item search page's list reloads and its scan-to-transaction flow. Picking a location
 * or clearing the search text resets paging and reloads through GetData, and the search button
 * runs a filtered load. The camera button checks UDF rules and camera permission, then
 * ShowQuickScan opens either the Bluetooth scanfob or the native scanner, and both of them call
 * OnItemScanFinished. That handler looks the item up in a way chosen by transaction type, then
 * opens a details page or, in quick scan mode, posts a one-unit issue or return, or adds it to the
 * batch. After a successful quick post or batch add, the scanner is reopened for the next scan.
 * The handlers share startIndex, itemListSource, automationIndex, the locationChanges flag, the
 * back-button flags and configuration.BatchItems.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using QuasaLio;
using QuasaLio.Helpers;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Component = talrerio.im.Entity.Component;

namespace talrerio.im
{
    public partial class ItemSearchPage : BasePage
    {
        /// <summary>
        /// Raised when a location is picked. The flag is set before the search text is cleared, so
        /// the next call of OnSearchBarTextChanged returns early and resets the flag instead of
        /// starting a second reload alongside the one below.
        /// </summary>
        internal async void Handle_SelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            locationChanges = true;
            searchBar.TextField.Text = "";
            addToBatchButton.IsVisible = false;
            batchItemsArr.Clear();
            // In batch mode the batch selection that was carried across searches is dropped,
            // because a new location starts a fresh list.
            if (Settings.BatchMode && itemListSourceSelectedForBatch != null)
            {
                itemListSourceSelectedForBatch.Clear();
            }
            Loc selectedItem = e.SelectedItem as Loc;
            if (selectedItem != null)
            {
                // Free-issue locations (unless the transaction is FreeIssueReplenishment) and
                // SafetyExpress or Sentry locations are not listed on this page, so the user is
                // sent back to the home page.
                if ((selectedItem._Type == LocationType.FreeIssue && configuration.TransactionType != TransactionType.FreeIssueReplenishment)||(selectedItem._Type == LocationType.SafetyExpress || selectedItem._Type == LocationType.Sentry))
                {
                    await utility.PopToPage(Navigation, typeof(HomePage));
                }
                else 
                {
                    // Restarts paging at the first page with an empty list and no filter text. The
                    // page's input is disabled before the request is made.
                    this.startIndex = 0;
                    this.itemListSource.Clear();
                    automationIndex = 0;
                    IsEnabled = false;
                    GetData(startIndex, range,null);
                }
            }
        }

        /// <summary>
        /// Runs only for non-blank text. The trimmed text goes to recent searches, and the
        /// untrimmed text goes through ReplaceSpecialCharacters before it is used as the filter.
        /// </summary>
        public void SearchButtonPressed(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;
            hideRecentSearches();
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                addItemToRecentSearch(entry.Text.Trim());
                Common common = new Common();
                string modifiedString = common.ReplaceSpecialCharacters(entry.Text);
                this.startIndex = 0;
                // Batch selections are saved before the list is cleared, so items already checked
                // for the batch carry over into the new result list.
                if (Settings.BatchMode)
                {
                  itemListSourceSelectedForBatch = batchItemsArr.GetBatchItems();
                }
                this.itemListSource.Clear();
                automationIndex = 0;
                // The add-to-batch button stays visible only while the batch holds at least one
                // item.
                addToBatchButton.IsVisible = batchItemsArr.GetBatchItems().Count > 0 ? true : false;
                GetData(startIndex, range, modifiedString);
            }
        }

        /// <summary>
        /// Recent searches are not shown over the "no item found" label.
        /// </summary>
        public void SearchBarFocused(object sender, EventArgs e)
        {
            if (!NoItemFoundLabel.IsVisible)
            {
                showRecentSearches();
            }
        }

        public void SearchBarUnFocused(object sender, EventArgs e)
        {
            hideRecentSearches();
        }

        /// <summary>
        /// Sets the load button's text and starts or stops the spinner. The return value is true in
        /// both branches.
        /// </summary>
        bool SetLoadButtonStatus(string status, bool animStatus = false)
        {
            if (animStatus)
            {
                loadImage.IsVisible = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    var imageAnimation = new Animation();
                    // One 1700 ms cycle grows the image from 1 to 1.29 in the first half and
                    // shrinks it back to 1 in the second half, while it turns a full 360 degrees.
                    // The cycle repeats until it is aborted by the name "loaderAnimation".
                    imageAnimation.Add(0, 0.5, new Animation(v => loadImage.Scale = v, start: 1, end: 1.29));
                    imageAnimation.Add(0, 1, new Animation(v => loadImage.Rotation = v, 0, 360));
                    imageAnimation.Add(0.5, 1, new Animation(v => loadImage.Scale = v, start: 1.29, end: 1));

                    imageAnimation.Commit(this, "loaderAnimation", rate: 15, length: 1700, easing: Easing.Linear, repeat: () => true, finished: (v, c) => loadImage.Scale = 1);
                });
            }
            else
            {
				// Aborting uses the same animation name that Commit registered, so both sides must
				// keep that name in sync.
				loadImage.IsVisible = false;
                this.AbortAnimation("loaderAnimation");
            }

            loadButton.Text = status;
            return true;
        }

       internal void OnSearchBarTextChanged(object sender, TextChangedEventArgs e)
        {
            // Skips the text change caused by clearing the search bar in
            // Handle_SelectedIndexChanged, and resets the flag for later changes.
            if (locationChanges)
            {
                locationChanges = false;
                return;
            }
            // Clearing the text reloads the unfiltered list from the first page. Non-empty text
            // only shows recent searches, and filtering waits for the search button.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                this.startIndex = 0;
                if (Settings.BatchMode)
                {
                    itemListSourceSelectedForBatch = batchItemsArr.GetBatchItems();
                }
                this.itemListSource.Clear();
                automationIndex = 0;
                searchBar.TextField.Unfocus();
                addToBatchButton.IsVisible = batchItemsArr.GetBatchItems().Count > 0 ? true : false;
                GetData(startIndex, range,null);
            }
            else
            {
                if (!NoItemFoundLabel.IsVisible)
                {
                    showRecentSearches();
                }
            }
        }

		 /// <summary>
		 /// Camera button handler. Rules are checked first, then permission. If permission is still
		 /// not granted after a request, the app settings are opened instead of the scanner.
		 /// </summary>
		 async void QRCodeClickedEvent(object sender, EventArgs e)
        {
            if (configuration.TransactionType == TransactionType.Issue || configuration.TransactionType == TransactionType.Return)
            {
                // A quick scan posts an issue or return with no chance to enter UDF values, so it
                // is refused when the configured UDFs include a required one. Batch mode is exempt
                // because items are only queued there.
                if (Settings.QuickScan && !Settings.BatchMode)
                {
                UDFs udfDetails = new UDFs();
                udfDetails = configuration.TransactionType == TransactionType.Issue ? configuration.IssueUdfDetails : configuration.ReturnUdfDetails;
                if (udfDetails != null && configuration.IsUDFRequired(udfDetails.UDF))
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.NotAllowed, AppResources.ScanNotPerformed, AppResources.OkButtonTitle);
                    return;
                }
            }
            }
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (status == PermissionStatus.Granted)
            {
                ShowQuickScan();
            }
            else
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });
                if (results[Permission.Camera] == PermissionStatus.Granted)
                {
                    ShowQuickScan();
                }
                else
                {
                    DataManager.Instance.OpenSettings(this.Navigation);
                }
            }
        }

		/// <summary>
		/// Opens whichever scanner is configured. The loader is hidden first, and the UI work runs
		/// on the main thread. It is called again after each quick transaction to keep scanning
		/// going.
		/// </summary>
		void ShowQuickScan()
		{
		    AppLoaderViewModel.Instance.LoaderVisibility = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Settings.BluetoothScanfobEnabled)
                {
                    // The handler is detached before it is attached, because this method runs many
                    // times. Without that, one scan would fire OnItemScanFinished once for each
                    // earlier call.
                    scanfobView.StartScan();
                    scanfobView.OnScanSuccess -= OnItemScanFinished;
                    scanfobView.OnScanSuccess += OnItemScanFinished;
                }
                else
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // On Android the scanner is not reopened after a back press, while the app
                        // is asleep or while the batch popup is shown. The back-press flag is
                        // consumed here so that a later call can open the scanner again.
                        if (isBackButtonPressAndroid == true || App.isAppSleeps || isBatchPopUpShown == true)
                        {
                            isBackButtonPressAndroid = false;
                            return;
                        }
                    }
                    // A back press on the page blocks reopening on every platform.
                    if (backButtonPressed)
                    {
                        return;
                    }

                    var isAuthenticated = await DataManager.Instance.checkPermissions(Navigation);
                    if (isAuthenticated)
                    {
                        DependencyService.Get<IBarcodeScanner>().openNativeScanner(OnItemScanFinished,null,this,null);
                    }
                }
            });
		}

        /// <summary>
        /// Called by both scanners with the scanned identifier. It checks UDF support, shows the
        /// identifying state, looks the item up, and then validates it and dispatches by
        /// transaction type.
        /// </summary>
        public async void OnItemScanFinished(object sender, string itemId)
        {
            AudioManager.Instance.NotifyWhenScan();
            // Issue and Return are checked for unsupported UDFs only outside batch mode. Destock,
            // SupplementalRestock and CycleCount are checked below in every mode.
            if (!Settings.BatchMode)
            {
				if (configuration.TransactionType == TransactionType.Issue || configuration.TransactionType == TransactionType.Return)
				{
					var isExits = DataManager.Instance.checkForUnsupportedUDF(configuration.TransactionType);
					if (isExits)
					{
						await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.UnsupportedUDF, AppResources.OkButtonTitle);
						return;
					}
				}
            }
			if (configuration.TransactionType == TransactionType.Destock || configuration.TransactionType == TransactionType.SupplementalRestock || configuration.TransactionType == TransactionType.CycleCount)
			{
				var isExits = DataManager.Instance.checkForUnsupportedUDF(configuration.TransactionType);
				if (isExits)
				{
					await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.UnsupportedUDF, AppResources.OkButtonTitle);
					return;
				}
			}
			// Switches the overlay from the scanfob view to the quick scan view. After the short
			// delays, the views are set again to settle them before the lookup.
			scanfobView.IsVisible = false; 
			quickScanView.IsVisible = true;
			quickScanView.ItemIdentifying(itemId);
			await Task.Delay(4);
			quickScanView.IsVisible = true;
			await Task.Delay(10);
			scanfobView.IsVisible = false;
            Item item;
            // CheckStock, Destock, SupplementalRestock, CycleCount and FreeIssueReplenishment use
            // the item info lookup. CreateTransfer resolves the item against the destination and
            // source locations. Every other type uses the inventory lookup.
            switch (configuration.TransactionType)
            {
                case TransactionType.CheckStock:
                case TransactionType.Destock:
                case TransactionType.SupplementalRestock:
                case TransactionType.CycleCount:    
                case TransactionType.FreeIssueReplenishment:
                    item = await DataManager.Instance.GetItemInfo(itemId);
                    break;
                // CreateTransfer is finished entirely inside this case, with either an error
                // result or the details page. The second switch below has no case for it.
                case TransactionType.CreateTransfer:
                    item = await DataManager.Instance.GetInventoryDetailsFromCreateTransfer(itemId, destinationLocation.ID,sourceLocation.ID);
                    if (item == null)
                    {
                            // The error text depends on connectivity: online it reports the item
                            // as not found, offline it reports that the alias was not found.
                            if (utility.IsConnectedToInternet())
                            {
                                quickScanView.ProcessTransactionResult(itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemNotFoundLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                            }
                            else
                            {
                                quickScanView.ProcessTransactionResult(itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemAliasNotFoundLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                            }
                    }
                    else
                    {
                        ItemDetails itemDetails = new ItemDetails(item, titleText, null,null,false, "");
                        await Navigation.PushAsync(itemDetails);
                        quickScanView.IsVisible = false;
                    }
                    break;
                default:
                    item = await DataManager.Instance.GetInventoryDetails(itemId);
                    break;
            }
			// Receive, OutboundTransfer and CreateTransfer skip the not-found and not-in-location
			// checks. A null item or one without the default location becomes an error result for
			// every other type.
			if (item == null && configuration.TransactionType != TransactionType.Receive && configuration.TransactionType != TransactionType.OutboundTransfer && configuration.TransactionType != TransactionType.CreateTransfer)
			{
                    if (utility.IsConnectedToInternet())
                    {
                        quickScanView.ProcessTransactionResult(itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemNotFoundLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                    }
                    else
                    {
                        quickScanView.ProcessTransactionResult(itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemAliasNotFoundLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                    }
			}
			else if (utility.GetLoc(item, configuration.DefaultLocation) == null && configuration.TransactionType != TransactionType.Receive && configuration.TransactionType != TransactionType.OutboundTransfer && configuration.TransactionType != TransactionType.CreateTransfer)
			{
				quickScanView.ProcessTransactionResult(itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemNotInLocation, OnBackButtonPressedQuickScanView, 0, null, true);
			}
            else {
                // FreeIssueReplenishment is left out because its case plays its own success or
                // error sound after the catalog lookup.
                if (configuration.TransactionType != TransactionType.FreeIssueReplenishment && isBackButtonPressAndroid == false)
                {
                    AudioManager.Instance.Notify();
                }
                switch (configuration.TransactionType)
                {
                    // Failed transactions take no action when an item is scanned.
                    case TransactionType.FailedTransactions:

                        break;
                    case TransactionType.Issue:
                        // With quick scan on, the item is issued or queued at once. Otherwise the
                        // details page is opened with a back-reference to this page.
                        if (Settings.QuickScan)
                        {
                            QuickIsuueItem(item);
                        }
                        else
                        {
                            ItemDetails itemDetails = new ItemDetails(item, titleText, null,null,false, "");
                            itemDetails._itemSearchPage = this;
                            await Navigation.PushAsync(itemDetails);
                            quickScanView.IsVisible = false;
                        }
                        break;
                    case TransactionType.Return:
                        // Mirrors the Issue case: quick return, or a details page with a
                        // back-reference.
                        if (Settings.QuickScan)
                        {
                            QuickReturnItem(item);
                        }
                        else
                        {
                            ItemDetails returnItemDetails = new ItemDetails(item, titleText, null,null, false, "");
                            returnItemDetails._itemSearchPage = this;
                            await Navigation.PushAsync(returnItemDetails);
                            quickScanView.IsVisible = false;
                        }
                        break;
                    case TransactionType.CheckStock:
                        await Navigation.PushAsync(new CheckStockPage(item));
                        quickScanView.IsVisible = false;
                        break;
                    case TransactionType.CycleCount:
                        CycleCountDetailsPage cycleCountDetails = new CycleCountDetailsPage(item, titleText);
                        cycleCountDetails._itemSearchPage = this;
                        await Navigation.PushAsync(cycleCountDetails);
                        quickScanView.IsVisible = false;
                        break;
                    case TransactionType.SupplementalRestock:
                        RestockDetails restockDetails = new RestockDetails(item);
                        restockDetails._itemSearchPage = this;
                        await Navigation.PushAsync(restockDetails);
                        quickScanView.IsVisible = false;
                        break;
                    case TransactionType.Destock:
                        DestockDetailsPage destockDetailsPage = new DestockDetailsPage(item, titleText, null);
                        destockDetailsPage._itemSearchPage = this;
                        await Navigation.PushAsync(destockDetailsPage);
                        quickScanView.IsVisible = false;
                        break;
                    case TransactionType.FreeIssueReplenishment:
                        // A catalog record is needed for replenishment. If none is found, this
                        // case plays the error sound and reports the item as not found.
                        var catalogDetails = await DataManager.Instance.GetCatalogInfo(item);
                        if (catalogDetails == null)
                        {
                            AudioManager.Instance.PlayError();
							quickScanView.ProcessTransactionResult(itemId, false, AppResources.IdentificationErrorLabel, AppResources.ItemNotFoundLabel, OnBackButtonPressedQuickScanView, 0, null, true);
                            break;
                        }
                        // The scanned item's locations are copied onto the catalog record, because
                        // the replenish flow works from that record.
                        catalogDetails.Locs = item.Locs;
                            AudioManager.Instance.Notify();
                            if (Settings.QuickScan)
                            {
                                await QuickReplenish(catalogDetails);
                            }
                            else
                            {
                                // Without quick scan, replenishing needs a preferred supplier from
                                // the local database. If there is none, the overlay closes and an
                                // error is shown instead of opening the details page.
                                Supplier supplier = null;
                                supplier = await GetPreferredSupplierFromLocalDb(catalogDetails);
                                if (supplier == null)
                                {
                                    quickScanView.IsVisible = false;
                                    await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoPreferSupplier, AppResources.OkButtonTitle);
                                }
                                else
                                {
                                    ReplenishDetails replenishDetails = new ReplenishDetails(catalogDetails, titleText);
                                    replenishDetails._itemSearchPage = this;
                                    await Navigation.PushAsync(replenishDetails);
                                    quickScanView.IsVisible = false;
                                }
                            }
                        break;
                    default:
                        break;
                }
            }
		}
	 
     
		/// <summary>
		/// Queues one unit of the scanned item in configuration.BatchItems instead of posting it.
		/// It then shows the result for 2 s, refreshes the page through OnAppearing and reopens the
		/// scanner for the next scan.
		/// </summary>
		async void HandleQuickBatchModeForIssueReturn(Item item)
		{
            // A back press during the scan cancels the addition, and the flag is consumed so that
            // later scans are not blocked.
            if (isBackButtonPressAndroid == true)
            {
                isBackButtonPressAndroid = false;
                return;
            }
			BatchItem batchItem = new BatchItem();
			batchItem.Item = item;
			batchItem.Qty = 1;
			batchItem.PreferredSupplier = null;
            // Component defaults are worked out before AddItem, so the lookup inside sees only the
            // items that were queued earlier, not this new entry.
            updateBundleDefaultValues(batchItem);
            // The batch container is created on the first queued item and reused after that.
            if (configuration.BatchItems == null)
            {
				BatchItems batchItems = new BatchItems();
                batchItems.AddItem(batchItem);
                configuration.BatchItems = batchItems;
            }
            else
            {
				BatchItems batchItems = configuration.BatchItems;
                batchItems.AddItem(batchItem);

            }
			quickScanView.ProcessBatchAdditionSuccess(item._Id,1);
		
		   await Task.Delay(2000);
			quickScanView.IsVisible = false;
            OnAppearing();
            ShowQuickScan();

		}

        /// <summary>
        /// Sets bundle component data on a new batch entry. If no earlier entry has the same item
        /// _Id, the item's components are deep-copied into defaultComponents. If one does, the new
        /// entry is merged into it through updateItemComponentsByAddingNewValue.
        /// </summary>
        private void updateBundleDefaultValues(BatchItem batchItem)
        {
            // The copy is made only when the item is not in the batch yet. For example, the first
            // scan of bundle A copies its components, and a second scan finds the first entry and
            // skips the copy.
            if (configuration.BatchItems != null && configuration.BatchItems.GetBatchItems().Any())
            {
                var item = configuration.BatchItems.GetBatchItems().Where(x => x.Item._Id == batchItem.Item._Id).FirstOrDefault();
                if (item == null)
                {
                    if (batchItem.Item.Components != null && batchItem.Item.Components != null)
                    {
                        var components = new Components();
                        var component = new List<Component>();
                        foreach (var comp in batchItem.Item.Components.Component)
                        {
                            component.Add(new Component(comp));
                        }

                        components.Component = component;
                        batchItem.defaultComponents = components;
                    }
                }
            }
            else
            {
                // With no batch or an empty batch, the scanned item is new by definition, so its
                // components are copied in the same way.
                if (batchItem.Item.Components != null && batchItem.Item.Components != null)
                {
                    var components = new Components();
                    var component = new List<Component>();
                    foreach (var comp in batchItem.Item.Components.Component)
                    {
                        component.Add(new Component(comp));
                    }
                    components.Component = component;
                    batchItem.defaultComponents = components;
                }
            }
            // This check runs after the copy step. Because the new entry has not been added yet, a
            // match here is always an earlier scan of the same item, and that match has
            // components.
            if (configuration.BatchItems != null && configuration.BatchItems.GetBatchItems().Any())
            { 
                var item = configuration.BatchItems.GetBatchItems().Where(x => x.Item._Id == batchItem.Item._Id).FirstOrDefault();
                if (item != null && item.Item.Components != null && item.Item.Components != null)
                {
                    configuration.BatchItems.updateItemComponentsByAddingNewValue(batchItem, item);
                }
            }
        }

		/// <summary>
		/// Builds a one-unit issue for the default location and current location ID, with the
		/// signed-in user as recipient, and posts it. In batch mode the item is queued instead.
		/// </summary>
		void QuickIsuueItem(Item item)
		{
            bool isBundle = false;//for checking the item is bundle or not
			if (Settings.BatchMode)
			{
				HandleQuickBatchModeForIssueReturn(item);
				return;
			}
			quickScanView.ItemIssuing(item._Id, "1");
			List<IssueInv> invList = new List<IssueInv>();
			IssueInv inv = new IssueInv();
			inv._IssueTo = configuration.UserDetails._UserName;
			inv._LocMnemonic = configuration.DefaultLocation;
            inv.ItemID = item.ItemID;
			inv._Itemshortdesc = string.Empty;
			inv._Itemlongdesc = string.Empty;
			inv._Issue_Uom = string.Empty;
			inv._ItemID = item._Id;
			inv._Qty = 1.ToString();
			inv.LocID = Settings.CurrentLocationID;
            inv._Note = "";
            inv.Bins = null;
            inv.Refs = null;
           
            IssueUDFs issueUdFs = new IssueUDFs();
            List<IssueUDF> issueUdfArr = new List<IssueUDF>();

            // Every configured issue UDF is sent with an empty value, keeping its name, required
            // flag and lower-cased data type. The camera button refuses quick scan when a required
            // UDF exists, so empty values are expected here.
            if (configuration.IssueUdfDetails != null)
            {
                for (var i = 0; i < configuration.IssueUdfDetails.UDF.Count(); i++)
                {
                    var issueUDF = configuration.IssueUdfDetails.UDF.ElementAt(i);
                    bool isReq;
                    // TryParse accepts "true" in any letter case. Any other text, or null, leaves
                    // isReq false.
                    Boolean.TryParse(issueUDF._IsReq, out isReq);
                    var udf = new IssueUDF()
                    {
                        _Name = issueUDF._Name,
                        _Value = "",
                        _Required = isReq,
                        _Type = issueUDF._DataType.ToLower()

                    };
                    issueUdfArr.Add(udf);
                }
                issueUdFs.Udf = issueUdfArr;
                inv.Udfs = issueUdFs;
            }
            else {
                inv.Udfs = null;
            }

            // A bundle's components are sent with their own quantities and base UOM. isBundle
            // tells the transaction call that the item is a bundle.
            if (item != null && item.Components != null && item.Components != null)
            {
                ComponentsInv componentsInvArr = new ComponentsInv();
                var componentsInv = new List<ComponentInv>();
                foreach (var component in item.Components.Component)
                {
                    var componentInv = new ComponentInv()
                    {
                        _Id = component._Id,
                        _Qty = component._Qty,
                        _sdesc = component._sDesc,
                        _ldesc = component._IDesc,
                        _issue_uom = component._BaseUOM
                    };
                    componentsInv.Add(componentInv);
                }
                inv.Components = new ComponentsInv() { Component = componentsInv };
                isBundle = true;
            }
            invList.Add(inv);
			PostIssueItemData(invList, item, isBundle);
		}

		/// <summary>
		/// Posts the issue and reports the result. Success is detected by comparing the status text
		/// with "OK", the name of HttpStatusCode.OK.
		/// </summary>
		async void PostIssueItemData(List<IssueInv> inv, Item item,bool isBundle)
        {
            var response = await DataManager.Instance.Transaction<IssueInv>(TransactionType.Issue, configuration.CurrentCompany,configuration.Token, configuration.AppEndPoint, inv, isBundle,false);
                if (response.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
                {
                    // On success the result stays visible for 1 s. Local data is then refreshed,
                    // online devices wait 2 s more, and the scanner reopens.
                    quickScanView.ProcessTransactionResult(item._Id, true,null,null,null,1, null, true);
					await Task.Delay(1000);
					quickScanView.IsVisible = false;
                    await updateLocalDbData(item._Id);
                    if (utility.IsConnectedToInternet())
                    {
                        await Task.Delay(2000);
                    }
					ShowQuickScan();
                }
				else
				{
					// On failure only the first error detail is shown. The scanner is not reopened
					// here, and the flow continues through OnBackButtonPressedQuickScanView.
					quickScanView.ProcessTransactionResult(item._Id, false, AppResources.DialogTitleError, response.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView, 0, null,true);
				}
        }


		/// <summary>
		/// Builds a one-unit return for the default location and current location ID, recorded as
		/// returned by the signed-in user, and posts it. In batch mode the item is queued instead.
		/// Unlike an issue, no UDFs are sent.
		/// </summary>
		void QuickReturnItem(Item item)
		{
            bool isBundle = false;//for checking the item is bundle or not
			if (Settings.BatchMode)
			{
				HandleQuickBatchModeForIssueReturn(item);
				return;
			}
			quickScanView.ItemIssuing(item._Id, "1");
			List<ReturnInv> invList = new List<ReturnInv>();
			ReturnInv inv = new ReturnInv();
			inv._ReturnedBy = configuration.UserDetails._UserName;
			inv._LocMnemonic = configuration.DefaultLocation;
            inv.ItemID = item.ItemID;
			inv._ItemID = item._Id;
			inv._Itemshortdesc = string.Empty;
			inv._Itemlongdesc = string.Empty;
			inv._Issue_Uom = string.Empty;
			inv._Qty = 1.ToString();
			inv.LocID = Settings.CurrentLocationID;
			inv._Note = "";
			inv.Bins = null;
			inv.Refs = null;
			inv.Udfs = null;
            // Bundle components are copied in the same way as for an issue, and isBundle is set.
            if (item != null && item.Components != null && item.Components != null)
            {
                ComponentsInv componentsInvArr = new ComponentsInv();
                var componentsInv = new List<ComponentInv>();
                foreach (var component in item.Components.Component)
                {
                    var componentInv = new ComponentInv()
                    {
                        _Id = component._Id,
                        _Qty = component._Qty,
                        _sdesc = component._sDesc,
                        _ldesc = component._IDesc,
                        _issue_uom = component._BaseUOM
                    };
                    componentsInv.Add(componentInv);
                }
                inv.Components = new ComponentsInv() { Component = componentsInv };
                isBundle = true;
            }
			invList.Add(inv);
            PostReturnItemData(invList, item,isBundle);
		}

		/// <summary>
		/// Posts the return. Success and failure are handled as in PostIssueItemData: a result
		/// shown for 1 s, a local refresh, an extra 2 s wait when online and a reopened scanner, or
		/// the first error message.
		/// </summary>
		async void PostReturnItemData(List<ReturnInv> inv, Item item, bool isBundle)
		{
			var response = await DataManager.Instance.Transaction<ReturnInv>(TransactionType.Return, configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, inv, isBundle,false);
			if (response.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
			{
				quickScanView.ProcessTransactionResult(item._Id, true, null, null, null, 1, null, true);
				await Task.Delay(1000);
				quickScanView.IsVisible = false;
                await updateLocalDbData(item._Id);
                if (utility.IsConnectedToInternet())
                {
                    await Task.Delay(2000);
                }
				ShowQuickScan();
			}
			else
			{
                    quickScanView.ProcessTransactionResult(item._Id, false, AppResources.DialogTitleError, response.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView, 0, null, true);
			}
		}
    }
}
