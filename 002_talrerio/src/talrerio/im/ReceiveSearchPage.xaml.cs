/*
 * Lists the requisitions of the current location that can be received or sent on an outbound
 * transfer, and opens a ReceivePage for one that still has open quantity. GetData shows a loader
 * and calls GetRequisitions, whose fetch methods append server results to the shared
 * _requisitionsList; GetData then numbers the rows through reqRowCount and binds the list to
 * userList. Callers that reload must first clear or replace the list and reset reqRowCount, or the
 * new rows are added after the old ones and numbering carries on. A requisition can be tapped in
 * the list or identified by scanning, either with a Bluetooth scanfob or the native camera
 * scanner, and both paths end in OnItemScanFinished. The search text narrows the bound list by
 * requisition number without fetching again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using QuasaLio;
using QuasaLio.Helpers;
using QuasaLio.Logger;
using Plugin.Multilingual;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiveSearchPage : BasePage
    {
        /// <summary>
        /// Offset raised by the load more button; each tap adds DefaultIndex plus 10.
        /// </summary>
        int Index;
        /// <summary>
        /// Next AutomationIndex to hand out; it keeps counting across GetData calls until a caller
        /// sets it back to 0.
        /// </summary>
        int reqRowCount;
        public string titleText;
        /// <summary>
        /// Shared buffer that every fetch method appends to and that userList shows, either in full
        /// or through a search filter.
        /// </summary>
        ObservableCollection<Requisition> _requisitionsList = new ObservableCollection<Requisition>();
        Common utility = new Common();
        Image loadImage;
        Button loadButton;
        /// <summary>
        /// Tolerance used when comparing a line's open receive and open transfer quantities; a
        /// difference must be strictly greater than this for the line to count as open.
        /// </summary>
        public float EPSILON { get; private set; }
        Configuration _configuration;
        /// <summary>
        /// When true, the next reloadData call fetches the list again; reloadData sets it back to
        /// false.
        /// </summary>
        public bool isBackReload = false;
        /// <summary>
        /// Sets up the scan overlays and header for the configured transaction type, then starts
        /// the first load.
        /// </summary>
        public ReceiveSearchPage(string title = null)
        {
            InitializeComponent();
            titleText = title;
            _configuration = ConfigurationManager.Instance.Configuration;
            setQuickScanView(quickScanView);
            setScanfobView(scanfobView);
            // The quick scan back handler is passed here so the scanfob view can hide both
            // overlays.
            scanfobView.SetScanfobEvents(OnBackButtonPressedQuickScanView, OnSettingsButtonClicked, OnSettingOfScanfobButtonClicked);
            if (_configuration.TransactionType == TransactionType.Receive)
            {
                // Receive and OutboundTransfer get different header titles; any other transaction
                // type gets no HeaderSetter call at all.
                pageHeader.GetAppHeader().HeaderSetter(AppResources.SearchLabel + AppResources.Requisitions, OnLogoutButtonClicked, OnSettingsButtonClicked, null, true, false, true);
            }
            else if (_configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                pageHeader.GetAppHeader().HeaderSetter(AppResources.TransferSearchLabel, OnLogoutButtonClicked, OnSettingsButtonClicked, null, true, false, true);
            }
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            SetPageHeader(pageHeader, true);
            // Changing the location in the header reloads the list through
            // HandleSelectedIndexChanged.
            pageHeader.GetLocationPicker().SetIndexChangedListener(HandleSelectedIndexChanged);
            // Clears the selection as soon as it is made so that no row stays highlighted.
            userList.ItemSelected += (sender, e) => { ((ListView)sender).SelectedItem = null; };

            // The constructor cannot await, so the page is built first and the requisitions arrive
            // afterwards.
            GetData();
        }

        // Reload the data when transaction succeeds
        public async void reloadData()
        {
            if (isBackReload)
            {
                isBackReload = !isBackReload;
                // A new collection replaces the old one instead of clearing it, and reqRowCount is
                // reset so the numbering starts again at 0.
                _requisitionsList = new ObservableCollection<Requisition>();
                reqRowCount = 0;
                await GetData();    // Call the existing method to fetch and display data
                // GetData binds the full list, so any search text still in the box is applied
                // again to keep the view filtered the way the user left it.
                if (!string.IsNullOrEmpty(searchBar.Text))
                {
                    string updatedSearchText = new talrerio.im.Utility.Common().ReplaceSpecialCharacters(searchBar.Text);
                    userList.ItemsSource = _requisitionsList?.Where(x => x._ReqNum.Contains(updatedSearchText));
                }
            }
        }

        /// <summary>
        /// Fetches the requisitions into _requisitionsList, then either shows the empty label or
        /// numbers the rows and binds them. For example, three new items with reqRowCount at 0 get
        /// AutomationIndex 0, 1 and 2, and reqRowCount is left at 3.
        /// </summary>
        public async Task GetData()
        {
            AppLoaderViewModel.Instance.LoaderVisibility = true;
            AppLoaderViewModel.Instance.LoadingLabelText = AppResources.GettingRequisitions;
            await GetRequisitions();
            // An empty list, for example when the user may view neither restock nor transfer
            // requisitions, hides the list and shows the no items label.
            if (_requisitionsList.Count < 1)
            {
                NoItemFoundLabel.IsVisible = true;
                userList.IsVisible = false;
            }
            else
            {
                NoItemFoundLabel.IsVisible = false;
                userList.IsVisible = true;
                _requisitionsList?.ForEach(req =>
                {
                    req.AutomationIndex = reqRowCount++;
                });
                userList.ItemsSource = _requisitionsList;
            }
            // The loader is hidden only after the fetch has finished, whether or not any rows came
            // back.
            AppLoaderViewModel.Instance.LoaderVisibility = false;
        }

        // Fetch the receive or transfer requisition list. 
        private async Task GetRequisitions()
        {
            // When the user may view both kinds, the restock requisitions are fetched and appended
            // first, so they come before the transfer requisitions in the list. Transaction types
            // other than these two load nothing.
            if (_configuration.TransactionType == TransactionType.Receive)  // Receive transaction
            {
                if (utility.CanViewRestockRequisitions() && utility.CanViewTransferRequisitions())
                {
                    await GetRestockRequisitions();
                    await GetTransferRequisitions();
                }
                else if (utility.CanViewTransferRequisitions())
                {
                    await GetTransferRequisitions();
                }
                else if (utility.CanViewRestockRequisitions())
                {
                    await GetRestockRequisitions();
                }
            }
            else if (_configuration.TransactionType == TransactionType.OutboundTransfer)    // Outbound Transfer Transaction
            {
                await GetOutBoundTransferRequisitions();
            }
        }

        // Fetch outbound transfer requisition list
        private async Task GetOutBoundTransferRequisitions()
        {

            // Rows are added only when MPValidation accepts the response, the status text equals
            // "OK", and the body contains a transfer list; in every other case nothing is appended
            // and no error is raised here.
            ResponseDetails transferResponse = await DataManager.Instance.GetRequisitionDetails(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, _configuration.DefaultLocation, Constants.OUTBOUND_TRANSFER_REQ, null);
            if (await MPValidation.IsValidResponse(transferResponse))
            {
                if (transferResponse != null)
                {
                    if (transferResponse.ResponseMessage.Status._Text.Equals(System.Net.HttpStatusCode.OK.ToString()))
                    {
                        if (transferResponse.ResponseMessage.Body.TransferReqs != null && transferResponse.ResponseMessage.Body.TransferReqs.TransferReq != null)
                        {
                            foreach (Requisition i in transferResponse.ResponseMessage.Body.TransferReqs.TransferReq)
                            {
                                // Marks each row as an outbound transfer and builds its
                                // destination text, for example "Destination: Main Store" from a
                                // _DestLocName of "Main Store".
                                i.isOutboundTransferReq = true;
                                i.DestinationLoc = String.Format("Destination: {0}", i._DestLocName);
                                i.DestinationLocName = i._DestLocName;
                                _requisitionsList.Add(i);
                            }
                        }
                    }
                }
            }
        }

        // Fetch transfer requisition list
        private async Task GetTransferRequisitions()
        {

            // Same request as the outbound fetch but for transfer requisitions; the rows are
            // marked as receive transactions and labelled as transfer requisitions.
            ResponseDetails transferResponse = await DataManager.Instance.GetRequisitionDetails(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, _configuration.DefaultLocation, Constants.TRANSFER_REQ, null);
            if (await MPValidation.IsValidResponse(transferResponse))
            {
                if (transferResponse != null)
                {
                    if (transferResponse.ResponseMessage.Status._Text.Equals(System.Net.HttpStatusCode.OK.ToString()))
                    {
                        if (transferResponse.ResponseMessage.Body.TransferReqs != null && transferResponse.ResponseMessage.Body.TransferReqs.TransferReq != null)
                        {
                            foreach (Requisition i in transferResponse.ResponseMessage.Body.TransferReqs.TransferReq)
                            {
                                i.isRecieveTransaction = true;
                                i.RequisitionName = AppResources.TransferRequisitionLabel;
                                _requisitionsList.Add(i);
                            }
                        }
                    }
                }
            }
        }

        // Fetch restock requisition list
        private async Task GetRestockRequisitions()
        {
            ResponseDetails restockResponse = await DataManager.Instance.GetRequisitionDetails(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, _configuration.DefaultLocation, Constants.RESTOCK_REQ, null);
            // Unlike the two transfer fetches, this one passes its own fallback error message to
            // the response check.
            if (await MPValidation.IsValidResponse(restockResponse, AppResources.MPSomethingWrongMessage))
            {
                if (restockResponse != null)
                {
                    if (restockResponse.ResponseMessage.Status._Text.Equals(System.Net.HttpStatusCode.OK.ToString()))
                    {
                        if (restockResponse.ResponseMessage.Body.RestockReqs != null && restockResponse.ResponseMessage.Body.RestockReqs.RestockReq != null)
                        {
                            foreach (Requisition i in restockResponse.ResponseMessage.Body.RestockReqs.RestockReq)
                            {
                                i.isRecieveTransaction = true;
                                i.RequisitionName = AppResources.RestockRequisitionLabel;
                                _requisitionsList.Add(i);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each time the page appears, the header picker is lined up with the configured default
        /// location.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindLocationDetails();
        }

        async void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            // The page is disabled while the navigation runs so that repeated taps cannot start a
            // second navigation before the first has finished.
            IsEnabled = false;
            if (Navigation.NavigationStack.Count > 0)
            {
                // Pops only the top page; nothing happens when the navigation stack is empty.
                await Navigation.PopAsync();
            }
            IsEnabled = true;
        }

        async void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            // Returns to HomePage rather than opening settings.
            await utility.PopToPage(Navigation, typeof(HomePage));
            IsEnabled = true;
        }

        async void OnSettingOfScanfobButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            await Navigation.PushAsync(new SettingPage(), true);
            IsEnabled = true;
        }

        //Increment Index and query data from server
        void loadButtonClicked(object sender, EventArgs e)
        {
            // For example, with DefaultIndex 0 the first tap moves Index to 10 and the second to
            // 20. GetData is called without clearing the list, so new rows are appended after the
            // existing ones and numbered from the current reqRowCount.
            Index += Convert.ToInt32(_configuration.DefaultIndex) + 10;
            GetData();
        }


        /// <summary>
        /// Clears the search text and reloads the list for the newly chosen location.
        /// </summary>
        private async void HandleSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            //Clear search input value here!
            searchBar.TextField.Text = "";

            Loc ContentView = e.SelectedItem as Loc;
            if (ContentView != null)
            {
                //Selected a restricted location
                if (_configuration.TransactionType == TransactionType.OutboundTransfer) //out bound transfer
                {
                    // For an outbound transfer, choosing a FreeIssue, SafetyExpress or Sentry
                    // location returns to HomePage without loading anything.
                    if (ContentView._Type == LocationType.FreeIssue || ContentView._Type == LocationType.SafetyExpress || ContentView._Type == LocationType.Sentry)
                    {
                        await utility.PopToPage(Navigation, typeof(HomePage));
                    }
                    else
                    {
                        MPLoader.ShowLoader(AppResources.GettingRequisitions);
                        // The list is cleared and the counter reset before the reload, because
                        // GetData appends to the current list and keeps numbering from
                        // reqRowCount.
                        _requisitionsList.Clear();
                        reqRowCount = 0;
                        await GetData();
                        MPLoader.HideLoader();
                    }
                }
                else
                {
                    MPLoader.ShowLoader(AppResources.GettingRequisitions);
                    _requisitionsList.Clear();
                    reqRowCount = 0;
                    await GetData();
                    MPLoader.HideLoader();
                }
            }
        }

        private void BindLocationDetails()
        {
            if (_configuration.LocationList != null)
            {
                // FindIndex returns -1 when the default location's mnemonic is not in the list; in
                // that case the picker keeps its current selection.
                int selectedIndex = _configuration.LocationList.FindIndex(x => x._Mnemonic == _configuration.DefaultLocation);
                if (selectedIndex >= 0)
                {
                    pageHeader.GetLocationPicker().setSelectedIndex(selectedIndex);
                }

            }
        }

        public void SearchButtonPressed(System.Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Shows and loops the loader animation next to the load button when animStatus is true, or
        /// hides it and stops the animation otherwise, then sets the button text. It needs
        /// GetFooterButton to have created loadImage and loadButton first.
        /// </summary>
        private async Task<Boolean> SetLoadButtonStatus(String status, Boolean animStatus)
        {
            if (animStatus)
            {
                loadImage.IsVisible = true;
                // The animation is created and committed on the main thread because it changes a
                // visual element.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Animation loaderAnimation = new Animation();

                    //All the animation frames goes here
                    loaderAnimation.Add(0, 0.5, new Animation(v => loadImage.Scale = v, 1, 1.29));
                    // Within each 1700 ms cycle the image grows from 1 to 1.29 during the first
                    // half, shrinks back during the second half, and turns a full 360 degrees over
                    // the whole cycle.
                    loaderAnimation.Add(0, 1, new Animation(v => loadImage.Rotation = v, 0, 360));
                    loaderAnimation.Add(0.5, 1, new Animation(v => loadImage.Scale = v, 1.29, 1));

                    // The repeat callback always returns true, so the animation loops until
                    // AbortAnimation is called with the same name; each time a cycle finishes, the
                    // scale is set back to 1.
                    loaderAnimation.Commit(this, "loaderAnimation", 15, 1700, Easing.Linear, (v_one, v_two) => loadImage.Scale = 1, () => true);
                });
            }
            else
            {
                loadImage.IsVisible = false;
                this.AbortAnimation("loaderAnimation");
            }
            loadButton.Text = status;
            // Waits 20 ms before reporting success.
            await Task.Delay(20);
            return true;
        }

        /// <summary>
        /// An empty search box binds the full list again. Otherwise the text is passed through
        /// ReplaceSpecialCharacters and the list shows rows whose _ReqNum contains the result;
        /// string Contains compares case-sensitively, and _ReqNum itself is not transformed.
        /// </summary>
        private void OnValueChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                userList.ItemsSource = _requisitionsList;
            }
            else
            {
                string updatedSearchText = new Common().ReplaceSpecialCharacters(e.NewTextValue);
                userList.ItemsSource = _requisitionsList?.Where(x => x._ReqNum.Contains(updatedSearchText));
            }
        }


        /// <summary>
        /// Builds the "Tap to load more" footer with its loader image and keeps both controls in
        /// fields so that SetLoadButtonStatus can change them later.
        /// </summary>
        StackLayout GetFooterButton()
        {

            loadButton = new Button
            {
                Text = "Tap to load more",
                BackgroundColor = Color.Transparent,
                TextColor = Color.FromHex("#575757"),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center
            };
            loadButton.Clicked += loadButtonClicked;

            loadImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 25,
                WidthRequest = 25,
                Source = ImageSource.FromFile("loader.png"),
                StyleId = "loadImage"
            };

            StackLayout btnWithIndicator = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 15),
                Children = { loadImage, loadButton }
            };

            return btnWithIndicator;
        }

        /// <summary>
        /// Opens a ReceivePage for the tapped requisition only when the transaction's UDF check
        /// passes and at least one line is still open. What counts as open depends on the
        /// transaction and requisition type.
        /// </summary>
        async void RestockRequisitionItemTapped(object sender, ItemTappedEventArgs e)
        {
            Requisition req = e.Item as Requisition;

            //Checking for unsupported UDF
            if (_configuration.TransactionType == TransactionType.Receive)
            {
                // Receive uses a check that also depends on the requisition type, while outbound
                // transfer checks only the transaction type; either failure shows an alert and
                // stops here.
                if (DataManager.Instance.checkForUnsupportedUDFForReceive(_configuration.TransactionType, req._RequisitionType))
                 {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.UnsupportedUDF, AppResources.OkButtonTitle);
                    return;
                } 
            }
            else if (_configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                if (DataManager.Instance.checkForUnsupportedUDF(_configuration.TransactionType))
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.UnsupportedUDF, AppResources.OkButtonTitle);
                    return;
                }
            }

            if (_configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                if (req.Lines.Line != null)
                {
                    //Allow out bound transfer if any of the items has Open Transfer qty
                    if (req.Lines.Line.Where(x => x._OpenTransferQty != null && x._OpenTransferQty != "0" && !x._OpenTransferQty.StartsWith("0.00")).Any())
                    {
                        IsEnabled = false;
                        ReceivePage _receivePage = new ReceivePage(req);
                        // The new page keeps a reference to this page so that it can reach back to
                        // it, for example through isBackReload and reloadData.
                        _receivePage.receiveSearchPage = this;
                        await Navigation.PushAsync(_receivePage, true);
                        IsEnabled = true;
                    }
                    else
                    {
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoOpenItemsToTransfer, AppResources.OkButtonTitle);
                    }
                }
                else
                {
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoOpenItemsToTransfer, AppResources.OkButtonTitle);
                }
            }
            else if (req.Lines.Line != null)
            {
                // For restock requisitions a line is open when _OpenQty is neither null nor the
                // exact string "0"; a value such as "0.0" still counts as open.
                if (req._RequisitionType == Constants.RESTOCK_REQ)
                {
                    // Allow receive if any of the items has Open Quantity
                    if (req.Lines.Line.Where(x => x._OpenQty != null && x._OpenQty != "0").Any())
                    {
                        IsEnabled = false;
                        ReceivePage _receivePage = new ReceivePage(req);
                        _receivePage.receiveSearchPage = this;
                        await Navigation.PushAsync(_receivePage, true);
                        IsEnabled = true;
                    }
                    else
                    {
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoOpenItemsToReceive, AppResources.OkButtonTitle);
                    }
                }
                else
                {
                    // Allow receive /transfer when any of the items has -- 
                    // Check EPSILON to avoid closed items in upstream(Visions) to show in Receive page 

                    if (req.Lines.Line.Where(x => x._OpenReceiveQty != null && x._OpenReceiveQty != "0" || x._OpenTransferQty != null && x._OpenTransferQty != "0")
                                          .Where(x => Math.Abs(float.Parse(x._OpenReceiveQty ?? "0") - float.Parse(x._OpenTransferQty ?? "0")) > EPSILON).Any())
                    {
                        IsEnabled = false;
                        ReceivePage _receivePage = new ReceivePage(req);
                        _receivePage.receiveSearchPage = this;
                        await Navigation.PushAsync(_receivePage, true);
                        IsEnabled = true;
                    }
                    else
                    {
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoOpenItemsToReceive, AppResources.OkButtonTitle);
                    }
                }
            }
            else
            {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoOpenItemsToReceive, AppResources.OkButtonTitle);
            }
        }

        /// <summary>
        /// Checks camera permission and asks for it if needed. When the request is refused, the
        /// app's settings are opened instead of the scanner. The check runs even when a Bluetooth
        /// scanfob will end up being used.
        /// </summary>
        async void QRCodeClickedEvent(object sender, EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (status == PermissionStatus.Granted)
            {
                ShowQuickScan();
            }
            else
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                if (results[Permission.Camera] == PermissionStatus.Granted)
                {
                    ShowQuickScan();
                    return;
                }
                DataManager.Instance.OpenSettings(Navigation);
            }
        }

        async void ShowQuickScan()
        {
            // With a Bluetooth scanfob enabled, scanning goes through scanfobView; otherwise the
            // native camera scanner is opened once checkPermissions succeeds.
            if (Settings.BluetoothScanfobEnabled)
            {
                scanfobView.StartScan();
                // The handler is removed before it is added so that repeated scans never leave
                // more than one subscription, which would handle each scan several times.
                scanfobView.OnScanSuccess -= OnItemScanFinished;
                scanfobView.OnScanSuccess += OnItemScanFinished;
            }
            else if (await DataManager.Instance.checkPermissions(Navigation))
            {
                DependencyService.Get<IBarcodeScanner>().openNativeScanner(OnItemScanFinished,null, null, this);
            }
        }

        /// <summary>
        /// Handles a scanned requisition ID from either scanner. It shows the identifying overlay,
        /// looks the requisition up for the current transaction type, and either opens a
        /// ReceivePage or reports why it cannot.
        /// </summary>
        public async void OnItemScanFinished(object sender, string itemId)
        {
            AudioManager.Instance.NotifyWhenScan();
            //Checking for unsupported UDF
            if (_configuration.TransactionType == TransactionType.Receive || _configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                // Unlike the tap path, both transaction types use the same UDF check here, which
                // does not depend on the requisition type; failure plays the error sound and
                // stops.
                if (DataManager.Instance.checkForUnsupportedUDF(_configuration.TransactionType))
                {
                    AudioManager.Instance.PlayError();
                    await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, AppResources.UnsupportedUDF, AppResources.OkButtonTitle);
                    return;
                }
            }
            
            // Hides the scanfob view and shows the quick scan view with the scanned ID while the
            // lookup runs; the short delays let the overlays switch before the request starts.
            scanfobView.IsVisible = false;
            quickScanView.IsVisible = true;
            quickScanView.ItemIdentifying(itemId);

            await Task.Delay(4);
            
            quickScanView.IsVisible = true;
            await Task.Delay(10);
            scanfobView.IsVisible = false;
            switch (_configuration.TransactionType)
            {
                case TransactionType.Receive:
                    var result_req = await DataManager.Instance.GetRequisitionData(itemId);
                    if (result_req == null)
                    {
                        // An unknown ID keeps the quick scan overlay showing an identification
                        // error, and its back action hides both overlays.
                        quickScanView.ProcessTransactionResult(itemId, false, AppResources.IdentificationErrorLabel, AppResources.CouldNotFoundRequisitionLabel, OnBackButtonPressedQuickScanView);
                    }
                    else if (result_req.Lines.Line != null)
                    {
                        if (result_req._RequisitionType == Constants.RESTOCK_REQ)
                        {
                            // Uses the same open quantity rule for restock requisitions as the tap
                            // path.
                            if (result_req.Lines.Line.Where(x => x._OpenQty != null && x._OpenQty != "0").Any())
                            {
                                IsEnabled = false;
                                ReceivePage _receivePage = new ReceivePage(result_req);
                                _receivePage.receiveSearchPage = this;
                                
                                await Navigation.PushAsync(_receivePage, true);
                                // The overlay is hidden only after the push, so it stays visible
                                // until the ReceivePage is on screen.
                                quickScanView.IsVisible = false;
                                IsEnabled = true;
                            }
                            else
                            {
                                quickScanView.IsVisible = false;
                                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoOpenItemsToReceive, AppResources.OkButtonTitle);
                            }
                        }
                        else
                        {
                            // Allow receive /transfer when any of the items has -- 
                            // Check EPSILON to avoid closed items in upstream(Visions) to show in Receive page 
                            if (result_req.Lines.Line.Where(x => x._OpenReceiveQty != null && x._OpenReceiveQty != "0" || x._OpenTransferQty != null && x._OpenTransferQty != "0")
                                          .Where(x => Math.Abs(float.Parse(x._OpenReceiveQty ?? "0") - float.Parse(x._OpenTransferQty ?? "0")) > EPSILON).Any())
                            {
                                IsEnabled = false;
                                ReceivePage _receivePage = new ReceivePage(result_req);
                                _receivePage.receiveSearchPage = this;
                                await Navigation.PushAsync(_receivePage, true);
                                quickScanView.IsVisible = false;
                                IsEnabled = true;
                            }
                            else
                            {
                                quickScanView.IsVisible = false;
                                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoOpenItemsToReceive, AppResources.OkButtonTitle);
                            }
                        }
                    }
                    else
                    {
                        quickScanView.IsVisible = false;
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoOpenItemsToReceive, AppResources.OkButtonTitle);
                    }
                    break;

                case TransactionType.OutboundTransfer:
                    var result_out = await DataManager.Instance.GetRequisitionDataForOutBound(itemId);
                    if (result_out == null)
                    {
                        quickScanView.ProcessTransactionResult(itemId, false, AppResources.IdentificationErrorLabel, AppResources.CouldNotFoundRequisitionLabel, OnBackButtonPressedQuickScanView);
                    }
                    else if (result_out.Lines.Line != null)
                    {
                        // This scan path treats only null and "0" as closed transfer quantities,
                        // so "0.00" counts as open here, while the tap path treats it as closed.
                        if (result_out.Lines.Line.Where(x => x._OpenTransferQty != null && x._OpenTransferQty != "0").Any())
                        {
                            IsEnabled = false;
                            ReceivePage _receivePage = new ReceivePage(result_out);
                            _receivePage.receiveSearchPage = this;
                            await Navigation.PushAsync(_receivePage, true);
                            quickScanView.IsVisible = false;
                            IsEnabled = true;
                        }
                        else
                        {
                            quickScanView.IsVisible = false;
                            await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoOpenItemsToTransfer, AppResources.OkButtonTitle);
                        }
                    }
                    else
                    {
                        quickScanView.IsVisible = false;
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NoOpenItemsToTransfer, AppResources.OkButtonTitle);
                    }
                    break;
                // Other transaction types get no lookup, and the quick scan view stays visible.
                default:
                    break;
            }
        }


        /// <summary>
        /// Hides both scan overlays. It is used as the back action of the scanfob view and of a
        /// failed lookup.
        /// </summary>
        private void OnBackButtonPressedQuickScanView(System.Object sender, System.EventArgs args)
        {
            quickScanView.IsVisible = false;
            scanfobView.IsVisible = false;
        }
    }
}
