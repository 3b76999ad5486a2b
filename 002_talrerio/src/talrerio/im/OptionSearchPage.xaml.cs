/*
 * Drives the option/search screen that opens Issue, Return, Transfer, Restock, Replenish and
 * transaction-history flows. The constructor reads the shared configuration's TransactionType
 * together with Settings.QuickScan and Settings.BatchMode to build the header and body captions,
 * the icons and the batch badge, and it starts a background data fetch when online. OnAppearing
 * refreshes the pickers, the batch count and the failed-transaction count. It can also reset
 * TransactionType from the page title, because the quick button switches that value before pushing
 * the transfer or recent-transaction pages. The back, logout and settings handlers ask for
 * confirmation before clearing a non-empty batch. The quick button either starts a scan after a
 * UDF check and a camera permission check, or navigates onward.
 */
using System.Threading.Tasks;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Controls;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Xamarin.Essentials;
using talrerio.im.DM;
using talrerio.im.Listeners;
using QuasaLio;
using QuasaLio.BusinessLayer;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using RecentTransactions = QuasaLio.BusinessLayer.RecentTransactions;

namespace talrerio.im
{
    /// ----------------------------------------------------------------------------------------- 
    /// <summary>
	/// OptionSearchPage is the respective business view class for Option and Search page window panes of Issue, Return and Transfer Ineveterate.
	/// </summary>
	/// ----------------------------------------------------------------------------------------- 
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OptionSearchPage : BasePage,  IFailedCountUpdateListener
    {

        #region Instance Variables
        /// <summary>
        /// Caption passed in by the caller, used in the header and label spans. OnAppearing
        /// compares it with resource labels to decide which TransactionType to restore, and it is
        /// forwarded to RecentTransactions.
        /// </summary>
        string titleText;
        public float EPSILON { get; private set; }
        /// <summary>
        /// Shared configuration taken from ConfigurationManager.Instance, so the TransactionType
        /// and BatchItems changes made here are seen by every page that reads it.
        /// </summary>
        public Configuration configuration;
        Common utility = new Common();
        /// <summary>
        /// Set to true just before this page pops back to HomePage.
        /// </summary>
        bool isBackButtonPressAndroid;
        /// <summary>
        /// True only while the lose-batch confirmation raised by HandleBackPress is on screen.
        /// </summary>
        bool isBatchPopUpShown;
        /// <summary>
        /// When true, the quick button always takes the scan path, even for Transfer and
        /// ViewTransactions. A reloaded Transfer page also gets different captions.
        /// </summary>
        bool isPageReloaded;
        Loc sourceLocation;
        Loc destinationLocation;
        #endregion

        /// <summary>
		/// Default Constructor of the class
		/// </summary>
		public OptionSearchPage()
        {
            // Only builds the XAML; configuration, header handlers and captions are not set up
            // here, unlike the parameterized constructor.
            InitializeComponent();
        }

        /// <summary>
        /// Every parameter is optional, but a call with no arguments binds to the parameterless
        /// constructor rather than this one.
        /// </summary>
        public OptionSearchPage(string title = null, Loc destinationLoc = null, Loc sourceLoc = null, bool pageReloaded = false)
        {
            titleText = title;
            isPageReloaded = pageReloaded;
            destinationLocation = destinationLoc;
            sourceLocation = sourceLoc;
            // Assigned before any branch below, because every caption decision reads
            // configuration.TransactionType.
            configuration = ConfigurationManager.Instance.Configuration;
            InitializeComponent();
            // Registers the XAML scan views with the base page and routes the scanfob view's back,
            // home and settings buttons to this page's handlers.
            setQuickScanView(quickScanView);
            setScanfobView(scanfobView);
            scanfobView.SetScanfobEvents(OnBackButtonPressedQuickScanView, OnHomeButtonClicked, OnSettingsButtonClicked);
            // The location picker gets its popup and selection handler before SetPageHeader. The
            // CreateTransfer branch later calls SetPageHeader again with false and locks the
            // picker.
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            pageHeader.GetLocationPicker().SetIndexChangedListener(Handle_SelectedIndexChanged);
            SetPageHeader(pageHeader, true);
            // Hidden by default; only the ViewTransactions body branch makes the failed-count
            // frame visible.
            FailedTransactionCountFrame.IsVisible = false;
            // Framing the search option messages as per the final text to be displayed.
            FormattedString appHeaderMessage = new FormattedString();
            #region Formatting the tool bar text
            // Setting the header messages as per transaction type
            if ((configuration.TransactionType == TransactionType.Issue || configuration.TransactionType == TransactionType.Return) && Settings.QuickScan && !Settings.BatchMode)
            {
                // Only the first matching branch runs. Issue or Return with quick scan on and
                // batch mode off starts the header with QuickLabel, and a non-reloaded Transfer
                // adds no header span here.
                pageHeader.GetAppHeader().HeaderSetter(titleText, OnLogoutButtonClicked, OnSettingsButtonClicked);
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = AppResources.QuickLabel
                });
            }
            // Setting the header messages as per transaction type
            else if (configuration.TransactionType == TransactionType.Transfer && !isPageReloaded)
            {
                pageHeader.GetAppHeader().HeaderSetter(titleText, OnLogoutButtonClicked, OnSettingsButtonClicked);
            }
            else if (configuration.TransactionType == TransactionType.Transfer && isPageReloaded)
            {
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = AppResources.ScanToLabel
                });
                pageHeader.GetAppHeader().HeaderSetter(titleText, OnLogoutButtonClicked, OnSettingsButtonClicked);
            }
            else if (configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = AppResources.ScanToLabel
                });
                pageHeader.GetAppHeader().HeaderSetter(AppResources.TransferSearchLabel, OnLogoutButtonClicked, OnSettingsButtonClicked);

            }
            else if(configuration.TransactionType == TransactionType.ViewTransactions)
            {
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = AppResources.RecentTransactionsButton
                });
                pageHeader.GetAppHeader().HeaderSetter(AppResources.TransactionsButton, OnLogoutButtonClicked, OnSettingsButtonClicked);
            }
            else if (configuration.TransactionType == TransactionType.CreateTransfer)
            {
                pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
                SetPageHeader(pageHeader, false);
                pageHeader.GetLocationPicker().PickerEnabled = false;
                pageHeader.GetLocationPicker().DropDownImageVisible = false;
                pageHeader.GetAppHeader().HeaderSetter(titleText, OnLogoutButtonClicked, OnSettingsButtonClicked);
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = AppResources.ScanToLabel
                });
            }
            else if (!(configuration.TransactionType == TransactionType.CreateTransfer))
            {
                // Reached for every type not matched above, since CreateTransfer is already
                // handled. For example, Issue with QuickScan off gets titleText in the header and
                // ScanToLabel as the first span.
                pageHeader.GetAppHeader().HeaderSetter(titleText, OnLogoutButtonClicked, OnSettingsButtonClicked);
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = AppResources.ScanToLabel
                });
            }


            // Setting the body messages as per transaction type
            FormattedString bodyMessage = new FormattedString();
            // The body chain is separate from the header chain, so its header spans are appended
            // after those added above. For SupplementalRestock, the header reads ScanToLabel plus
            // a bold 22-point RestockTitle, and the body reads SearchToLabel plus the same bold
            // title.
            if (configuration.TransactionType == TransactionType.SupplementalRestock)
            {
                bodyMessage.Spans.Add(new Span
                {
                    Text = AppResources.SearchToLabel,
                });
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = " " + AppResources.RestockTitle,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 22
                });
                bodyMessage.Spans.Add(new Span
                {
                    Text = " " + AppResources.RestockTitle,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 22
                });
            }
            else if (configuration.TransactionType == TransactionType.FreeIssueReplenishment)
            {
                bodyMessage.Spans.Add(new Span
                {
                    Text = AppResources.SearchToLabel
                });
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = " " + AppResources.ReplenishTitle,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 22
                });
                bodyMessage.Spans.Add(new Span
                {
                    Text = " " + AppResources.ReplenishTitle,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 22
                });
            }
            else if (configuration.TransactionType == TransactionType.Transfer && !isPageReloaded)
            {
                // Both icon labels get the same glyph and the IconFont1 style from the application
                // resources.
                quickIconLabel.Text = "\ue007";
                quickIconLabel.Style = (Style)Application.Current.Resources["IconFont1"];
                searchIconLabel.Text = "\ue007";
                searchIconLabel.Style = (Style)Application.Current.Resources["IconFont1"];
                // The ?? "" keeps the span text non-null if the resource lookup returns null.
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = AppResources.TransferRequisitionLabel ?? "",
                    FontAttributes = FontAttributes.None,
                    FontSize = 22
                });
                // Unlike the other branches, the non-reloaded Transfer spans keep
                // FontAttributes.None instead of bold.
                bodyMessage.Spans.Add(new Span
                {
                    Text = " "+AppResources.TransferSearchLabel,
                    FontAttributes = FontAttributes.None,
                    FontSize = 22
                });
            }
            else if (configuration.TransactionType == TransactionType.OutboundTransfer || configuration.TransactionType == TransactionType.CreateTransfer)
            {
                // OutboundTransfer and CreateTransfer share captions: ScanToLabel from the header
                // chain, then a bold TransferButton span on both labels.
                bodyMessage.Spans.Add(new Span
                {
                    Text = AppResources.SearchToLabel,
                });
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = " " + AppResources.TransferButton,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 22
                });
                bodyMessage.Spans.Add(new Span
                {
                    Text = " " + AppResources.TransferButton,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 22
                });
            }
            else if (configuration.TransactionType == TransactionType.ViewTransactions)
            {
                // Registers this page with DataManager so that OnFailedCountUpdate keeps the count
                // label current while this page is the listener.
                DataManager.Instance.SetFailedTransactionCountUpdateListener(this);
                FailedTransactionCountFrame.IsVisible = true;
                // The history view hides both icons and shows FailedTransactionsButton plus the
                // stored failed count instead of a search caption.
                quickIconLabel.IsVisible = false;
                searchIconLabel.IsVisible = false;
                bodyMessage.Spans.Add(new Span
                {
                    Text = AppResources.FailedTransactionsButton
                });
                // Initial value; OnAppearing and OnFailedCountUpdate overwrite it later.
                failedTransactionCountLabel.Text = configuration.FailedTransactionsCount.ToString();
            }
            else
            {
                // Fallback for the remaining types, including a reloaded Transfer: SearchToLabel
                // followed by a bold " " + titleText, with the same bold title appended to the
                // header.
                bodyMessage.Spans.Add(new Span
                {
                    Text = AppResources.SearchToLabel,
                });
                appHeaderMessage.Spans.Add(new Span
                {
                    Text = " " + titleText,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 22
                });
                bodyMessage.Spans.Add(new Span
                {
                    Text = " " + titleText,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 22
                });
            }
            // The batch badge shows only in batch mode and only for Return, Issue and
            // FreeIssueReplenishment. OnAppearing sets its count and opacity.
            if(Settings.BatchMode)
            {
                if (configuration.TransactionType == TransactionType.Return || configuration.TransactionType == TransactionType.Issue || configuration.TransactionType == TransactionType.FreeIssueReplenishment)
                {
                    batchMode.IsVisible = true;
                }
                else
                {
                    batchMode.IsVisible = false;
                }
            }
            else
            {
                batchMode.IsVisible = false;
            }

            // Assigned only after both chains finish, so each label receives its full span list at
            // once.
            quickLabel.FormattedText = appHeaderMessage;
            searchLabel.FormattedText = bodyMessage;

            #endregion
            // Check Internet is enabled or not and then perform the respective operations
            if (DataManager.Instance.IsConnectedToIntrenet())
            {
                // Marks the sync as manual before fetching. The task is not awaited, since a
                // constructor cannot await, so construction completes while the fetch continues.
                configuration.deltaSyncType = Constants.DeltaSyncType.Manual;
                GetDeltaFetch();
            }
           

        }
        /// <summary>
        /// Chooses the fetch by type. Receive awaits the restock fetch and then the transfer fetch,
        /// OutboundTransfer fetches transfers only, and every other type fetches inventory.
        /// </summary>
        private async Task GetDeltaFetch()
        {
            if (configuration.TransactionType == TransactionType.Receive)
            {
                await GetRestockRequistionsDeltaFetch();
                await GetTransferRequistionsDeltaFetch();
            }
            else if (configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                await GetTransferRequistionsDeltaFetch();
            }
            else
            {
                await GetInventoryData();
            }
        }

        /// <summary>
        /// Thin awaitable wrapper around the BackgroundSyncService singleton's inventory fetch.
        /// </summary>
        private async Task GetInventoryData()
        {
            await BackgroundSyncService.Instance.GetInventoryData();
        }
        /// <summary>
        /// Thin awaitable wrapper around the restock requisition fetch.
        /// </summary>
        private async Task GetRestockRequistionsDeltaFetch()
        {
            await BackgroundSyncService.Instance.GetRestockReqData();
        }

        /// <summary>
        /// Thin awaitable wrapper around the transfer requisition fetch.
        /// </summary>
        private async Task GetTransferRequistionsDeltaFetch()
        {
            await BackgroundSyncService.Instance.GetTransferReqData();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        protected override void OnAppearing()
        {
            // Runs on every appearance, including a return from a pushed page, so location changes
            // made elsewhere reach the header and quick-scan pickers.
            pageHeader.GetLocationPicker().UpdatePickerContent();
            if (quickScanView != null)
            {
                quickScanView.updateLocationPicker();
            }
            base.OnAppearing();

            // Batch badge state: with 3 batch items it shows "3" with the button enabled at full
            // opacity. A null or empty batch shows "0" with the button disabled at half opacity.
            if (Settings.BatchMode)
            {
                if (configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                {
                    batchCount.Text = configuration.BatchItems.Count.ToString();
                    batchButton.IsEnabled = true;
                    batchMode.Opacity = 1;
                }
                else
                {
                    batchMode.Opacity = 0.5;
                    batchCount.Text = "0";
                    batchButton.IsEnabled = false;
                }
            }
            // OnQuickButtonClicked switches TransactionType to CreateTransfer or
            // RecentTransactions before pushing. On return, a title equal to TransferButton or
            // TransactionsButton puts the type back. Any other title leaves TransactionType
            // unchanged.
            if(!string.IsNullOrEmpty(titleText) && titleText.Equals(AppResources.TransferButton))
            {
                configuration.TransactionType = TransactionType.Transfer;
            }
            if (!string.IsNullOrEmpty(titleText) && titleText.Equals(AppResources.TransactionsButton))
            {
                configuration.TransactionType = TransactionType.ViewTransactions;
            }
            if (configuration.TransactionType == TransactionType.ViewTransactions)
            {
                // Refreshed here because the count can change while another page is in front.
                failedTransactionCountLabel.Text = configuration.FailedTransactionsCount.ToString();
            }
            UpdateButtonStatus();
        }

        /// <summary>
        /// Listener callback registered in the ViewTransactions branch; it writes the reported
        /// count straight to the label.
        /// </summary>
        public void OnFailedCountUpdate(int count)
        {
            failedTransactionCountLabel.Text = count.ToString();
        }

        #region Header Button
        /// <summary>
        /// Perform the operations for logout button on click
        /// </summary>
        private async void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            // Logout follows the same flow as the hardware back button.
            await HandleBackPress();
        }

        protected override bool OnBackButtonPressed()
        {
            // The task is not awaited. Returning true at once tells the platform the back press is
            // handled, and navigation happens when HandleBackPress completes.
            HandleBackPress();
            return true;
        }

        private async Task HandleBackPress()
        {
            if (Settings.BatchMode)
            {
                // The confirmation appears only in batch mode with at least one batch item, and
                // never for CreateTransfer. A CreateTransfer back press falls to the else branch
                // and keeps its batch items.
                if (configuration.BatchItems != null && configuration.BatchItems.Count > 0 && configuration.TransactionType != TransactionType.CreateTransfer)
                {
                    isBatchPopUpShown = true;
                    var result = await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.CurrentBatchWillCleared, AppResources.Yes, AppResources.No);
                    isBatchPopUpShown = false;
                    // Declining leaves the page and the batch untouched; accepting clears the
                    // batch before returning to HomePage.
                    if (result == true)
                    {
                        isBackButtonPressAndroid = true;
                        configuration.BatchItems.Clear();
                        await utility.PopToPage(Navigation, typeof(HomePage));
                    }
                }
                else
                {
                    // Transfer-related and history types step back one page instead of jumping to
                    // HomePage. They fall through to PopToPage only when the navigation stack is
                    // empty.
                    if (configuration.TransactionType == TransactionType.OutboundTransfer || configuration.TransactionType == TransactionType.Transfer || configuration.TransactionType == TransactionType.CreateTransfer || configuration.TransactionType == TransactionType.ViewTransactions)
                    {
                        if (Navigation.NavigationStack.Count > 0)
                        {
                            await Navigation.PopAsync();
                            return;
                        }
                    }
                    isBackButtonPressAndroid = true;
                    await utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
            else
            {
                // Same routing without batch mode, so no confirmation is ever shown here.
                if (configuration.TransactionType == TransactionType.OutboundTransfer || configuration.TransactionType == TransactionType.Transfer || configuration.TransactionType == TransactionType.CreateTransfer || configuration.TransactionType == TransactionType.ViewTransactions)
                {
                    if (Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopAsync();
                        return;
                    }
                }
                isBackButtonPressAndroid = true;
                await utility.PopToPage(Navigation, typeof(HomePage));

            }
        }

        /// <summary>
		/// Perform the operations for type of User Settings button on click
		/// </summary>
		private async void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            // CreateTransfer always asks before opening settings, whatever the batch mode. The
            // null-conditional Clear tolerates a missing batch list, and cancelling leaves the
            // page as it is.
            if (configuration.TransactionType == TransactionType.CreateTransfer)
            {
                var result = await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseEditsSettingsWarningMessage, AppResources.LoseEditsWarningAcceptText, AppResources.LoseEditsWarningCancelText);
                if (result == true)
                {
                    configuration.BatchItems?.Clear();
                    // The page stays disabled for the duration of the push, so repeated taps
                    // cannot push several SettingPage instances.
                    IsEnabled = false;
                    await Navigation.PushAsync(new SettingPage(), true);
                    IsEnabled = true;
                }
                return;
            }

            // With batch mode on and a non-empty batch, opening settings needs confirmation and
            // clears the batch. An empty batch, or batch mode off, opens settings directly.
            if (Settings.BatchMode)
            {
                if (configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                {
                    var result = await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.CurrentBatchWillCleared, AppResources.Yes, AppResources.No);
                    if (result == true)
                    {
                        configuration.BatchItems.Clear();
                        IsEnabled = false;
                        await Navigation.PushAsync(new SettingPage(), true);
                        IsEnabled = true;
                    }
                }
                else
                {
                    IsEnabled = false;
                    await Navigation.PushAsync(new SettingPage(), true);
                    IsEnabled = true;
                }
            }
            else
            {
                IsEnabled = false;
                await Navigation.PushAsync(new SettingPage(), true);
                IsEnabled = true;
            }
        }
        #endregion

        /// <summary>
        ///	Perform the operations for button QuickButtonClicked 
        /// </summary>
        private async void OnQuickButtonClicked(object sender, EventArgs args)
        {
            // A reloaded page goes straight to scanning for every type, skipping the Transfer and
            // ViewTransactions navigation below.
            if (isPageReloaded)
            {
                if (configuration.TransactionType == TransactionType.Issue || configuration.TransactionType == TransactionType.Return)
                {
                    // Quick scan is refused for Issue or Return when the matching UDF details
                    // exist and IsUDFRequired reports them as required. This check runs only with
                    // quick scan on and batch mode off.
                    if (Settings.QuickScan && !Settings.BatchMode)
                    {
                        UDFs optionUDF = new UDFs();
                        optionUDF = configuration.TransactionType == TransactionType.Issue ? configuration.IssueUdfDetails : configuration.ReturnUdfDetails;
                        if (optionUDF != null && configuration.IsUDFRequired(optionUDF.UDF))
                        {
                            await CustomAlertManager.Instance.DisplayAlert(AppResources.NotAllowed, AppResources.ScanNotPerformed, AppResources.OkButtonTitle);
                            return;
                        }
                    }
                }

                //QUICK SCAN and Normal Scan
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                // If the camera is already granted, the scanner opens at once. Otherwise
                // permission is requested, and a denial sends the user to the app settings instead
                // of scanning.
                if (status == PermissionStatus.Granted)
                {
                    ShowQuickScan();
                    return;
                }
                else
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                    if (results[Permission.Camera] == PermissionStatus.Granted)
                    {
                        ShowQuickScan();
                    }
                    else
                    {
                        DataManager.Instance.OpenSettings(Navigation);
                        return;
                    }
                }
            }
            else if (configuration.TransactionType == TransactionType.Transfer)
            {
                // TransactionType is set to CreateTransfer before TransferRequisition is pushed.
                // OnAppearing restores Transfer afterwards when titleText equals TransferButton.
                IsEnabled = false;
                configuration.TransactionType = TransactionType.CreateTransfer;
                var transferRequisition = new TransferRequisition(null, null);
                await Navigation.PushAsync(transferRequisition, true);
                IsEnabled = true;

            }
            else if(configuration.TransactionType == TransactionType.ViewTransactions)
            {
                IsEnabled = false;
                // Same pattern for history: the type becomes RecentTransactions while that page is
                // shown, and OnAppearing restores ViewTransactions when titleText equals
                // TransactionsButton.
                configuration.TransactionType = TransactionType.RecentTransactions;
                var transferRequisition = new RecentTransactions(titleText);
                await Navigation.PushAsync(transferRequisition, true);
                IsEnabled = true;
            }
            else
            {
                // Every other non-reloaded type repeats the reloaded path: the UDF check for
                // quick-scan Issue or Return, then the camera permission flow before
                // ShowQuickScan.
                if (configuration.TransactionType == TransactionType.Issue || configuration.TransactionType == TransactionType.Return)
                {
                    if (Settings.QuickScan && !Settings.BatchMode)
                    {
                        UDFs optionUDF = new UDFs();
                        optionUDF = configuration.TransactionType == TransactionType.Issue ? configuration.IssueUdfDetails : configuration.ReturnUdfDetails;
                        if (optionUDF != null && configuration.IsUDFRequired(optionUDF.UDF))
                        {
                            await CustomAlertManager.Instance.DisplayAlert(AppResources.NotAllowed, AppResources.ScanNotPerformed, AppResources.OkButtonTitle);
                            return;
                        }
                    }
                }

                //QUICK SCAN and Normal Scan
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                if (status == PermissionStatus.Granted)
                {
                    ShowQuickScan();
                    return;
                }
                else
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                    if (results[Permission.Camera] == PermissionStatus.Granted)
                    {
                        ShowQuickScan();
                    }
                    else
                    {
                        DataManager.Instance.OpenSettings(Navigation);
                        return;
                    }
                }
            }
        }
    }
}
