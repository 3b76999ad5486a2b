/*
 * Runs the page's quick-scan actions: returning a scanned item, replenishing a free-issue
 * location, and reopening the scanner. A scanned item becomes a one-unit ReturnInv or
 * ReplenishInventory request, which is posted through DataManager.Instance.Transaction. The
 * response drives quickScanView, which shows the issuing state, then success or the first server
 * error message. In batch mode, replenish items are queued in configuration.BatchItems and returns
 * go to the batch handler instead of being posted. After an issue or return succeeds, the view
 * closes after two seconds and ShowQuickScan starts the next scan, using the Bluetooth scanfob or
 * the camera scanner once camera permission is confirmed.
 */
using System;

using Xamarin.Forms;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using FFImageLoading;
using FFImageLoading.Forms;
using QuasaLio.Helpers;
using talrerio.im.Entity;
using talrerio.im.Utility;
using talrerio.im.Controls;
using talrerio.im.Listeners;
using objects = talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.DM;
using QuasaLio;
using Plugin.Permissions;
using Plugin.SimpleAudioPlayer;

namespace talrerio.im
{
	public partial class OptionSearchPage : BasePage,IFailedCountUpdateListener
	{
        /// <summary>
        /// Builds a single-unit return for the scanned item at the configured default location and
        /// posts it. In batch mode it hands the item to HandleQuickBatchModeForIssueReturn and
        /// returns before building anything.
        /// </summary>
        private void QuickReturnItem(Item item)
        {
            bool isBundle = false;
            if (Settings.BatchMode)
            {
                HandleQuickBatchModeForIssueReturn(item);
                return;
            }

            // Shows the issuing state for one unit first, so the view is already visible while
            // PostReturnItemData waits for the server.
            quickScanView.ItemIssuing(item._Id, "1");

            List<objects.ReturnInv> invs = new List<objects.ReturnInv>();
            // Descriptions and issue unit are left empty and bins, refs and udfs are null. Only
            // the item identifiers, user, location and the quantity "1" are filled in.
            objects.ReturnInv inv = new objects.ReturnInv
            {
                _ReturnedBy = this.configuration.UserDetails._UserName,
                _LocMnemonic = this.configuration.DefaultLocation,
                _ItemID = item._Id,
                _Itemshortdesc = string.Empty,
                _Itemlongdesc = string.Empty,
                _Issue_Uom = string.Empty,
                ItemID = item.ItemID,
                _Qty = 1.ToString(),
                _Note = string.Empty,
                LocID = Settings.CurrentLocationID,
                Bins = null,
                Refs = null,
                Udfs = null
            };

            // When the item carries components, each one is copied into a ComponentInv with its
            // quantity, descriptions and base unit. The return is then flagged as a bundle, and
            // that flag is passed on to Transaction.
            if (item != null && item.Components != null && item.Components != null)
            {
                objects.ComponentsInv components = new objects.ComponentsInv();
                List<ComponentInv> componentsInvCollection = new List<ComponentInv>();
                foreach (objects.Component component in item.Components.Component)
                {
                    ComponentInv componentInv = new ComponentInv
                    {
                        _Id = component._Id,
                        _Qty = component._Qty,
                        _sdesc = component._sDesc,
                        _ldesc = component._IDesc,
                        _issue_uom = component._BaseUOM
                    };

                    componentsInvCollection.Add(componentInv);
                }

                inv.Components = new objects.ComponentsInv { Component = componentsInvCollection };
                isBundle = true;
            }

            invs.Add(inv);
            // PostReturnItemData is async void, so this call returns before the response arrives;
            // the outcome is shown only through quickScanView.
            PostReturnItemData(invs, item, isBundle);
        }

        /// <summary>
        /// Replenishes one unit of the item. The supplier is looked up only when item._PrefSupplier
        /// is empty. A null supplier hides the scan view and shows an error alert. Batch mode
        /// queues the item; otherwise a free-issue replenishment is posted.
        /// </summary>
        private async Task QuickReplenish(objects.Item item)
        {
            Supplier preferredSupplier = null;
            if (string.IsNullOrEmpty(item._PrefSupplier))
            {
                preferredSupplier = await GetPrefferedSupplier(item);
            }

            if (preferredSupplier == null)
            {
                this.quickScanView.IsVisible = false;
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoPreferSupplier, AppResources.OkButtonTitle);
            }
            else if (Settings.BatchMode)
            {
                App.LoggingService.Debug("Adding to batch");
                // Add the batch item to the batch items here...
                BatchItem batchItem = new BatchItem
                {
                    Item = item,
                    Qty = 1,
                    PreferredSupplier = preferredSupplier
                };

                // configuration.BatchItems is created on the first queued item and reused after
                // that, so successive quick scans pile up in one batch until it is cleared, for
                // example by the home button.
                BatchItems batchItems;
                if (this.configuration.BatchItems != null)
                {
                    batchItems = this.configuration.BatchItems;
                    batchItems.AddItem(batchItem);
                }
                else
                {
                    batchItems = new BatchItems();
                    batchItems.AddItem(batchItem);
                    this.configuration.BatchItems = batchItems;
                }
                this.quickScanView.ProcessBatchAdditionSuccess(item._Id, 1);
                // The success state stays on screen for two seconds before the view is hidden.
                // OnAppearing then refreshes the page and ShowQuickScan starts the next scan.
                await Task.Delay(2000);
                this.quickScanView.IsVisible = false;

                OnAppearing();
                ShowQuickScan();

            }
            else
            {
                // Builds a single line with line number "10" and quantity "1". Price, currency and
                // supplier item id come from the preferred supplier; the buyer item id comes from
                // the scanned item.
                objects.ReplenishLines replenishLines = new objects.ReplenishLines()
                {
                    Line = new List<objects.ReplenishLine>() {
                        new objects.ReplenishLine()
                    }
                };

                replenishLines.Line[0]._Currency = preferredSupplier._Currency;
                replenishLines.Line[0]._LineNum = "10";
                replenishLines.Line[0]._UnitPrice = preferredSupplier._Price;
                replenishLines.Line[0]._SupplierItemId = preferredSupplier._Id;
                replenishLines.Line[0]._BuyerItemId = item._Id;
                replenishLines.Line[0]._Qty = "1";
                replenishLines.Line[0].Udfs = null;

                objects.ReplenishInventory replenishInventory = new objects.ReplenishInventory()
                {
                    _LocMnemonic = this.configuration.DefaultLocation,
                    Lines = replenishLines,
                    _Note = AppResources.QuickFreeIssueNote
                };

                await this.PostFreeIssueData(replenishInventory, item._Id);
            }
        }

        /// <summary>
        /// Wraps the request in a one-element list, shows the issuing state and posts it as
        /// FreeIssueReplenishment without the bundle flag. The response is then mapped onto
        /// quickScanView. On success, this path hides the view but does not reopen the scanner.
        /// </summary>
        private async Task PostFreeIssueData(objects.ReplenishInventory inv, string itemId)
		{
			List<objects.ReplenishInventory> replenishInventory = new List<objects.ReplenishInventory>
			{
				inv
			};

			this.quickScanView.IsVisible = true;
			this.quickScanView.ItemIssuing(itemId, "1");
            ResponseDetails responseDetails = await DataManager.Instance.Transaction(TransactionType.FreeIssueReplenishment, configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, replenishInventory, false,false);

            // A null response is reported as a general free-issue error. The back-button callback
            // lets the user close the view.
            if (responseDetails == null)
			{
				// Error case
				this.quickScanView.ProcessTransactionResult(itemId, false, AppResources.OperationErrorTitle, AppResources.FreeIssueGeneralError, this.OnBackButtonPressedQuickScanView);
			}
			else if (responseDetails.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
			{
				// Success means the status text equals the enum name "OK", so the server must send
				// exactly that text. The trailing 1 is the quantity shown.
				this.quickScanView.ProcessTransactionResult(itemId, true,null,null,null,1);

                await Task.Delay(2000);
                this.quickScanView.IsVisible = false;
            }
			else
			{
				// Any other status shows the message of the first error detail in the response.
				this.quickScanView.ProcessTransactionResult(itemId, false, AppResources.OperationErrorTitle, responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, this.OnBackButtonPressedQuickScanView);
			}
		}

		/// <summary>
		/// Same response handling as PostReturnItemData, but for TransactionType.Issue. A null
		/// response is shown as a network error. On success the view hides after two seconds and
		/// the scanner reopens for the next item.
		/// </summary>
		private async void PostIssueItemData(List<objects.IssueInv> inv, objects.Item item, bool isBundle)
		{
            ResponseDetails responseDetails = await DataManager.Instance.Transaction(TransactionType.Issue, configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, inv, isBundle,false);

            if (responseDetails == null)
			{
				this.quickScanView.ProcessTransactionResult(item._Id, false, AppResources.DialogTitleError, AppResources.NetworkError, this.OnBackButtonPressedQuickScanView);
			}
			else if (responseDetails.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
			{
				this.quickScanView.ProcessTransactionResult(item._Id, true, null, null, null, 1);

                await Task.Delay(2000);
                this.quickScanView.IsVisible = false;
                ShowQuickScan();
            }
			else
			{
				this.quickScanView.ProcessTransactionResult(item._Id, false, AppResources.DialogTitleError, responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, this.OnBackButtonPressedQuickScanView);
			}
		}

		/// <summary>
		/// Posts the return list, passing isBundle on. On failure the view stays open with the
		/// error until back is pressed, so no new scan starts.
		/// </summary>
		private async void PostReturnItemData(List<objects.ReturnInv> inv, objects.Item item, bool isBundle)
		{
            ResponseDetails responseDetails = await DataManager.Instance.Transaction(TransactionType.Return, configuration.CurrentCompany, configuration.Token, configuration.AppEndPoint, inv, isBundle, false);

            if (responseDetails == null)
			{
				this.quickScanView.ProcessTransactionResult(item._Id, false, AppResources.DialogTitleError, AppResources.NetworkError, this.OnBackButtonPressedQuickScanView);
			}
			else if (responseDetails.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
			{
				this.quickScanView.ProcessTransactionResult(item._Id, true, null, null, null, 1);

                await Task.Delay(2000);
                this.quickScanView.IsVisible = false;
                ShowQuickScan();
            }
			else
			{
				this.quickScanView.ProcessTransactionResult(item._Id, false, AppResources.DialogTitleError, responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, this.OnBackButtonPressedQuickScanView);
			}
		}

		/// <summary>
		/// Closes both the quick scan view and the scanfob view without starting another scan.
		/// </summary>
		private void OnBackButtonPressedQuickScanView(object sender, EventArgs args)
		{
			this.quickScanView.IsVisible = false;
			this.scanfobView.IsVisible = false;
		}

        /// <summary>
        /// With a Bluetooth scanfob, the handler is removed before it is added again, so repeated
        /// calls leave a single OnItemScanFinished subscription. Otherwise the native camera
        /// scanner opens once checkPermissions returns true.
        /// </summary>
        private async void ShowQuickScan()
        {
            if (Settings.BluetoothScanfobEnabled)
            {
                scanfobView.StartScan();
                //remove callback old
                scanfobView.OnScanSuccess -= OnItemScanFinished;
                // add callback New
                scanfobView.OnScanSuccess += OnItemScanFinished;
            }
            else
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android, a back press, app sleep or an open batch popup stops the camera
                    // from reopening. The back-press flag is reset here.
                    if (isBackButtonPressAndroid || App.isAppSleeps || isBatchPopUpShown)
                    {
                        isBackButtonPressAndroid = false;
                        return;
                    }
                }

                if (await checkPermissions())
                {
                    DependencyService.Get<IBarcodeScanner>().openNativeScanner(OnItemScanFinished, this, null, null);
                }
            }
        }


		/// <summary>
		/// In batch mode with queued items, this asks for confirmation and clears the batch before
		/// popping to HomePage. Declining keeps the user on this page with the batch intact. With
		/// no items, or outside batch mode, it pops directly.
		/// </summary>
		private async void OnHomeButtonClicked(object sender, EventArgs args)
		{
			if(Settings.BatchMode)
			{
				if (this.configuration.BatchItems != null && this.configuration.BatchItems.Count > 0)
				{
					bool isOkay = await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle,AppResources.CurrentBatchWillCleared, AppResources.Yes, AppResources.No);

					if (isOkay)
					{
						this.configuration.BatchItems.Clear();
						await utility.PopToPage(this.Navigation, typeof(HomePage));
					}
				}
				else
					await utility.PopToPage(this.Navigation, typeof(HomePage));
			}
			else
				await utility.PopToPage(this.Navigation, typeof(HomePage));
		}

        /// <summary>
        /// Closes the current modal without animation and opens the scanner again through
        /// ShowQuickScan.
        /// </summary>
        private void onSwitchCameraClick(object sender,EventArgs itemId)
        {
            this.Navigation.PopModalAsync(false);
            ShowQuickScan();
        }


        /// <summary>
        /// Returns false when the camera status is Denied (after opening settings), when a
        /// rationale should be shown, or when the request is denied (after closing any modal).
        /// Granted returns true; any other outcome, and any exception, also reaches the final
        /// return true.
        /// </summary>
        public async Task<bool> checkPermissions()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                {
                    DataManager.Instance.OpenSettings(Navigation);
                    return false;
                }

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Camera))
                    {
                        return false;
                    }
                    // Reads the camera entry of the request result to get the status the user
                    // chose.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                    status = results[Plugin.Permissions.Abstractions.Permission.Camera];
                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                    {
                        handleCancelButtonPressed();
                        return false;
                    }
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Accepting the dialog hands off to the platform ICheckPermission service; cancelling
        /// closes any open modal.
        /// </summary>
        public async void OpenSettings()
        {
            var action = await Application.Current.MainPage.DisplayAlert("Camera permission disabled","To re-enable, go to settings and give access to camera", "Settings", "Cancel");
            if (action)
            {
                DependencyService.Get<ICheckPermission>().CheckCameraPermissions();
            }
            else
            {
                handleCancelButtonPressed();
            }
        }

        private void handleCancelButtonPressed()
        {
            // The pop is dispatched to the main thread, and happens only when the modal stack is
            // not empty, so calling this with no modal open does nothing.
            Device.BeginInvokeOnMainThread(async  () => {
                if (Navigation.ModalStack.Count > 0)
                {
                    await Navigation.PopModalAsync();
                }
            });

        }

        /// <summary>
        /// Acts only for transfer transactions: it reads the location selected in the header picker
        /// and applies its button rules. With no selection, the buttons keep their current state.
        /// </summary>
        private void UpdateButtonStatus()
        {
            if (configuration.TransactionType == TransactionType.Transfer)
            {
                Loc selectedLoc = (Loc)pageHeader.GetLocationPicker().GetSelectedItem();
                if (selectedLoc != null)
                {
                    updateButtonsAsPerLocation(selectedLoc);
                }
            }
        }

        /// <summary>
        /// Free-issue locations allow only the quick button, and only with create rights for
        /// transfer requisitions. SafetyExpress and Sentry disable both buttons. Any other type
        /// enables quick on create rights and search on outbound view rights.
        /// </summary>
        private void updateButtonsAsPerLocation(Loc location)
        {
            if (location._Type == LocationType.FreeIssue)
            {
                SetButtonStatus(quickButton, quickButtonFrame, utility.CanCreateTransferRequisitions());
                searchButton.IsEnabled = false;
                searchButtonFrame.Opacity = 0.5;
            }
            else if (location._Type == LocationType.SafetyExpress || location._Type == LocationType.Sentry)
            {
                quickButton.IsEnabled = searchButton.IsEnabled = false;
                quickButtonFrame.Opacity = searchButtonFrame.Opacity = 0.5;
            }
            else
            {
                SetButtonStatus(quickButton, quickButtonFrame, utility.CanCreateTransferRequisitions());
                SetButtonStatus(searchButton, searchButtonFrame, utility.CanViewOutBoundTransferRequisitions());
            }
        }

        /// <summary>
        /// A disabled button has its frame dimmed to 0.5 opacity, and an enabled one is shown at
        /// full opacity, so the two always change together.
        /// </summary>
        private void SetButtonStatus(Button button, Frame frame, bool permission)
        {
            if (permission)
            {
                button.IsEnabled = true;
                frame.Opacity = 1;
            }
            else
            {
                button.IsEnabled = false;
                frame.Opacity = 0.5;
            }
        }
    }
}
