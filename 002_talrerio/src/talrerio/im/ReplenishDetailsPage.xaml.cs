/*
 * Shows one item's replenishment details and sends a quantity to order, either as a free-issue
 * replenishment transaction or as an entry in the shared batch list. The constructor builds the
 * view in code, fills it from the item and, when given a failed transaction, pre-fills its
 * quantity. Pressing the replenish button runs PerformChecks, which stops on any error and asks
 * the user to confirm warnings. It then either adds a BatchItem to the configuration or posts
 * through DataManager. The QuickScanView overlay reports the outcome, and HandleBackNavigation
 * returns to FailedTransactionPage or to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using QuasaLio;
using Newtonsoft.Json;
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
        /// <summary>
        /// Set only when the page reopens a failed transaction. It makes back navigation return to
        /// FailedTransactionPage, lets a successful post delete the stored failed transaction, and
        /// supplies the quantity to pre-fill.
        /// </summary>
        private ReplenishInventory _replenishInventory;
        /// <summary>
        /// These three auto-properties raise no change notification, so the bound labels show
        /// whatever they hold when BindingContext is set at the end of the constructor.
        /// </summary>
        public string ItemId { get; set; }
        public string ItemShortDesc { get; set; }
        public string ItemLongDesc { get; set; }
        private string Preferred;
        /// <summary>
        /// Each notifying property below is bound by name from a LabelValueField row, so the string
        /// passed to OnPropertyChanged must match the property name or the row will not refresh.
        /// </summary>
        public string PreferredSupplier {
            get => Preferred;
            set {
                Preferred = value;
                OnPropertyChanged("PreferredSupplier");
            }
        }
        private string purchaseMin;
        /// <summary>
        /// Kept as text. PerformChecks parses it as a float for the minimum check, while
        /// PurchaseMult is parsed as an int for the multiple check.
        /// </summary>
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
        /// <summary>
        /// Min and Max only ever raise warnings in PerformChecks, never errors; both start at 0.
        /// </summary>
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
        /// <summary>
        /// Supplies the CanFreeIssue permission check and PopToPage, which unwinds the navigation
        /// stack to a page type.
        /// </summary>
        Common _utility = new Common();

        /// <summary>
        /// Set from outside; when non-null it is told to reload its data after a successful post.
        /// </summary>
        public ItemSearchPage _itemSearchPage;

        /// <summary>
        /// InitializeComponent must run first because every control used below (pageHeader,
        /// quickScanView, entryQty, btnReplenish) is created there. BindingContext is assigned
        /// last, so the bindings pick up the values set by the earlier steps.
        /// </summary>
        public ReplenishDetails(Item item, string titleText, ReplenishInventory replenishInventory = null) {
            InitializeComponent();

            setQuickScanView(quickScanView);

            _itemDetails = item;
            _titleText = titleText;
            _replenishInventory = replenishInventory;
            
            pageHeader.GetAppHeader().HeaderSetter( AppResources.ReplenishDetails, OnBackButtonClicked, OnHomeButtonClicked);
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            SetPageHeader(pageHeader, false);
            // The location picker is wired to its popup but locked, so the location cannot be
            // changed from this page.
            pageHeader.GetLocationPicker().PickerEnabled = false;
            // This is the shared singleton configuration, so batch items and the current
            // failed-transaction record written through it outlive this page.
            _configuration = ConfigurationManager.Instance.Configuration;

            InitializeRequiredItems(item);

            // Runs after InitializeComponent so entryQty exists to receive the pre-filled
            // quantity.
            BindFailedTransactionDetails();
            UpdateBatchModeUi();

            BindingContext = this;
        }

        protected override async void OnAppearing() {
            base.OnAppearing();

            // A user who cannot free-issue is sent straight back to HomePage.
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

        /// <summary>
        /// Leaves only after the user confirms losing edits.
        /// </summary>
        async void OnBackButtonClicked(object sender, EventArgs args) {
            if(await CustomAlertManager.Instance.DisplayAlert( AppResources.LoseEditsWarningTitle,
                                                               AppResources.LoseEditsWarningMessage,
                                                               AppResources.LoseEditsWarningAcceptText,
                                                               AppResources.LoseEditsWarningCancelText)) {
                await HandleBackNavigation();
            }
        }

        async void OnHomeButtonClicked(object sender, EventArgs args) {
            // With batch mode on and items queued, the warning is about losing the batch instead,
            // and accepting it empties the shared list.
            if((Settings.BatchMode) && _configuration.BatchItems != null &&
                _configuration.BatchItems.Count > 0) {
                if(await CustomAlertManager.Instance.DisplayAlert( AppResources.DialogTitleWarning,
                                                                   AppResources.LoseBatchItemDialogMsg,
                                                                   AppResources.LoseEditsWarningAcceptText,
                                                                   AppResources.LoseEditsWarningCancelText)) {
                    // Cleared before navigating so the discarded batch does not stay on the shared
                    // configuration.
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

        /// <summary>
        /// The two tab buttons swap highlight colours and show exactly one of the two views.
        /// </summary>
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
            // The expandable labels are rechecked after the view becomes visible.
            _moreDetailsView.longDescHyperlinkExpandable.LongDescLabel.checkLineCount();
            _moreDetailsView.shortDesc.ShortDescLabel.checkLineCount();
        }

        async void OnReplenishBtnPressed(object sender, EventArgs args) {
            // A false result means either a validation error or a declined warning; nothing is
            // queued or sent.
            var res = await PerformChecks();
            if(res == false) {
                return;
            }
            if(Settings.BatchMode) {
                App.LoggingService.Debug("Adding to batch");
                // Qty falls back to 0 only if parsing fails, which PerformChecks has already ruled
                // out.
                var batchItem = new BatchItem {
                    Item = _itemDetails,
                    Qty = int.TryParse(entryQty.Text, out int qty) ? qty : 0,
                    PreferredSupplier = _preferredSupplier
                };
                // The batch list is created on the first add.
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
            // Builds a one-line request. The line number is fixed at "10", the location is the
            // configured default, currency, price and supplier item id come from
            // _preferredSupplier, and the quantity is the raw entry text.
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

        /// <summary>
        /// Wraps the request in a one-element list, shows the overlay as issuing, then sends it.
        /// The overlay's result and back handler depend on the response.
        /// </summary>
        private async Task PostFreeIssueData(ReplenishInventory inv) {
            List<ReplenishInventory> invList = new List<ReplenishInventory>();
            invList.Add(inv);
            quickScanView.IsVisible = true;
            quickScanView.ItemIssuing(ItemId, entryQty.Text);
            var t = await DataManager.Instance.Transaction(TransactionType.FreeIssueReplenishment,
                            _configuration.CurrentCompany, _configuration.Token,
                            _configuration.AppEndPoint, invList,
                            false, false);

            // A null response is shown as a general error; the overlay's back button then runs
            // OnBackButtonPressedQuickScanView.
            if(t == null) {
                quickScanView.ProcessTransactionResult(ItemId, false, AppResources.OperationErrorTitle,
                    AppResources.FreeIssueGeneralError, OnBackButtonPressedQuickScanView);
                return;
            }
            if(t.ResponseMessage.Status != null) {
                // HttpStatusCode.OK.ToString() yields "OK", so success means the status text is
                // exactly that string.
                if(t.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString()) {
                    quickScanView.ProcessTransactionResult(ItemId, true);
                    await DeleteFailedTransaction();
                    // Recorded so that leaving through the overlay's back button also reloads the
                    // search page.
                    isBackReload = true;
                    // Leaves the success state on screen for two seconds before hiding the overlay
                    // and navigating away.
                    await Task.Delay(2000);
                    quickScanView.IsVisible = false;
                    if(_itemSearchPage != null) {
                        _itemSearchPage.reloadGetData();
                    }
                    await HandleBackNavigation();
                    return;
                }
            }

            // Only the first error detail is shown. A response with neither an OK status nor error
            // details sends the user home.
            if(t.ResponseMessage.Error.ErrorDetails != null && t.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0) {
                quickScanView.ProcessTransactionResult(ItemId, false, AppResources.OperationErrorTitle, t.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg, OnBackButtonPressedQuickScanView);
            } else {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
        }

        /// <summary>
        /// Gathers every error message before showing them, so one dialog lists them all. Errors
        /// always end with false; warnings return the user's accept or cancel choice; with neither
        /// it returns true.
        /// </summary>
        private async Task<bool> PerformChecks() {
            string Quantity = entryQty.Text;
            var error = new StringBuilder();
            var warning = new StringBuilder();
            var errorCount = 0;
            var warningCount = 0;

            int i_entryQty = 0;
            // These branches are exclusive, so at most one quantity or supplier error comes from
            // this chain.
            if(string.IsNullOrEmpty(Quantity)) {
                error.AppendLine(AppResources.ErrorQtyIsRequired);
                errorCount++;
            } else if(!int.TryParse(Quantity, out i_entryQty) || i_entryQty <= 0) {
                error.AppendLine(AppResources.ErrorPositiveIntegersAllowed);
                errorCount++;
            } else if(!string.IsNullOrEmpty(PurchaseMin) && !string.IsNullOrEmpty(PurchaseMult)) {
                bool purchaseMinValid = float.TryParse(PurchaseMin, out float purchaseMinFloat);
                if(purchaseMinValid && purchaseMinFloat > i_entryQty) {
                    error.AppendLine(AppResources.ErrorQtyBelowPurchaseMin);
                    errorCount++;
                }
            } else {
                error.AppendLine(AppResources.ErrorSupplierDetails);
                errorCount++;
            }

            // Runs even after an earlier quantity error, but i_entryQty is then 0 and 0 % n is 0,
            // so no extra error is added. Example: quantity 7 with multiple 5 gives 7 % 5 = 2, an
            // error; if PurchaseMin is "10" as well, errorCount is 2 and the plural title is used.
            var purchaseMultValidInt = int.TryParse(PurchaseMult, out int purchaseMultInt);
            if(!string.IsNullOrEmpty(PurchaseMult) && purchaseMultValidInt && purchaseMultInt != 0 && i_entryQty % purchaseMultInt != 0) {
                error.AppendLine(AppResources.ErrorPurchaseMultiple);
                errorCount++;
            }

            // Exceeding Max takes precedence over falling below Min.
            if(i_entryQty > Max) {
                warning.AppendLine(AppResources.WarningQtyExceedsMax);
                warningCount++;
            } else if(i_entryQty < Min) {
                warning.AppendLine(AppResources.WarningQtyBelowMin);
                warningCount++;
            }

            if(errorCount == 1) {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, error.ToString(), AppResources.OkButtonTitle);
                return false;
            } else if(errorCount > 1) {
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleErrors, error.ToString(), AppResources.OkButtonTitle);
                return false;
            }

            // Appended unconditionally but only shown when a warning exists.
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

        /// <summary>
        /// Pre-fills the quantity from the first line only. It needs the configured transaction
        /// type to be FreeIssueReplenishment and a non-empty line list; otherwise the entry is left
        /// as it is.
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

        /// <summary>
        /// The same button either queues to the batch or posts at once, so its caption follows
        /// Settings.BatchMode.
        /// </summary>
        private void UpdateBatchModeUi() {
            if(Settings.BatchMode) {
                btnReplenish.Text = AppResources.AddToBatchText;
            } else {
                btnReplenish.Text = AppResources.ReplenishTitle;
            }
        }
        /// <summary>
        /// Back handler for the overlay after a result, used on both the failure and the success
        /// path.
        /// </summary>
        async void OnBackButtonPressedQuickScanView(object sender, EventArgs args) {
            quickScanView.IsVisible = false;
            if(isBackReload && _itemSearchPage != null) {
                _itemSearchPage.reloadGetData();
            }
            await HandleBackNavigation();
        }

        /// <summary>
        /// A page opened for a failed transaction unwinds to FailedTransactionPage; otherwise it
        /// pops one page if the stack is not empty.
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

        /// <summary>
        /// Removes the stored record only when this page is retrying that transaction, then nulls
        /// it so it is not removed twice.
        /// </summary>
        async Task DeleteFailedTransaction() {
            if(_configuration.currentFailedTransactionWithDetail != null && _replenishInventory != null) {
                await DataManager.Instance.RemoveFailedTransactionWithDetails( _configuration.currentFailedTransactionWithDetail);
                _configuration.currentFailedTransactionWithDetail = null;
            }
        }

        /// <summary>
        /// Stays false until a post succeeds.
        /// </summary>
        public bool isBackReload = false;
        /// <summary>
        /// Forwards connectivity to the more-details view, if one exists.
        /// </summary>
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

        // The page's view is built in code by InitializeComponent below (there is no ReplenishDetails.xaml).
        private Controls.PageHeader pageHeader;
        private RelativeLayout parentContainer;
        private RelativeLayout detailsView;
        private StackLayout stackContainer;
        private Image itemImage;
        private Controls.ShortDescExpandableLabel ShortDesc;
        private Controls.LongDescHyperlinkExpandableLabel LongDesc;
        private Label binNotAssignedMsg;
        private Label ignoreItemMsg;
        private Label binNotAssignedDesc;
        /// <summary>
        /// The entry's text is the only source of the order quantity, used for validation, the
        /// batch item and the posted line. It uses a numeric keyboard and takes at most 8
        /// characters.
        /// </summary>
        private Entry entryQty;
        private Button btnReplenish;
        private Button detailsButton;
        private Button moreDetailsButton;
        /// <summary>
        /// Added last to the root layout so that, when visible, it sits over the other content.
        /// </summary>
        private Controls.QuickScanView quickScanView;

        /// <summary>
        /// Building page's layout
        /// </summary>
        private void InitializeComponent()
        {
            // Declaring page's styles
            Style label2Style = new Style( typeof( Label ) );
            label2Style.Setters.Add( new Setter { Property = Label.TextColorProperty, Value = Color.FromHex( "#082358" ) } );
            label2Style.Setters.Add( new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } );
            label2Style.Setters.Add( new Setter { Property = Label.FontSizeProperty, Value = 15d } );

            Style entryStyle = new Style( typeof( Entry ) );
            entryStyle.Setters.Add( new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex( "#FBFBFB" ) } );
            entryStyle.Setters.Add( new Setter { Property = View.MarginProperty, Value = new Thickness( 10, 0, 10, 5 ) } );

            Style pickerStyle = new Style( typeof( Picker ) );
            pickerStyle.Setters.Add( new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex( "#FBFBFB" ) } );
            pickerStyle.Setters.Add( new Setter { Property = View.MarginProperty, Value = new Thickness( 10, 0, 10, 5 ) } );

            Style editorStyle = new Style( typeof( Editor ) );
            editorStyle.Setters.Add( new Setter { Property = View.MarginProperty, Value = new Thickness( 10, 0, 10, 5 ) } );

            Style labelStyle = new Style( typeof( Label ) );
            labelStyle.Setters.Add( new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } );
            labelStyle.Setters.Add( new Setter { Property = Label.TextColorProperty, Value = Color.FromHex( "#20205E" ) } );
            labelStyle.Setters.Add( new Setter { Property = Label.FontSizeProperty, Value = 15d } );
            labelStyle.Setters.Add( new Setter { Property = View.MarginProperty, Value = new Thickness( 11, 5, 11, 0 ) } );

            Resources = new ResourceDictionary
            {
                { "valueColor", Color.FromHex( "#0968C6" ) },
                { "label2", label2Style },
                { "Entry", entryStyle },
                { pickerStyle },
                { "Editor", editorStyle },
                { "label", labelStyle }
            };

            // Page's properties
            NavigationPage.SetHasNavigationBar( this, false );
            BackgroundColor = Color.FromHex( "#EAEDF1" );

            RelativeLayout rootLayout = new RelativeLayout();

            // Main container
            StackLayout mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            RelativeLayout.SetWidthConstraint( mainStack, Constraint.RelativeToParent( parent => parent.Width ) );
            RelativeLayout.SetHeightConstraint( mainStack, Constraint.RelativeToParent( parent => parent.Height ) );

            pageHeader = new Controls.PageHeader
            {
                AutomationId = "PageHeader",
                VerticalOptions = LayoutOptions.Start
            };
            mainStack.Children.Add( pageHeader );

            parentContainer = new RelativeLayout { VerticalOptions = LayoutOptions.End };

            detailsView = new RelativeLayout { Padding = new Thickness( 20 ) };
            RelativeLayout.SetWidthConstraint( detailsView, Constraint.RelativeToParent( parent => parent.Width ) );
            RelativeLayout.SetHeightConstraint( detailsView, Constraint.RelativeToParent( parent => parent.Height - 92 ) );
            RelativeLayout.SetYConstraint( detailsView, Constraint.Constant( 0 ) );

            ScrollView scrollView = new ScrollView();
            RelativeLayout.SetWidthConstraint( scrollView, Constraint.RelativeToParent( parent => parent.Width ) );
            RelativeLayout.SetHeightConstraint( scrollView, Constraint.RelativeToParent( parent => parent.Height - 52 ) );

            stackContainer = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

            // Item image
            itemImage = new Image
            {
                AutomationId = "ItemImage",
                Source = "placeholder.png",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness( 10 ),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 100
            };
            RelativeLayout.SetWidthConstraint( itemImage, Constraint.RelativeToParent( parent => parent.Width ) );
            stackContainer.Children.Add( itemImage );

            // Item descriptions
            StackLayout itemInfoRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness( 10 )
            };

            StackLayout itemInfoStack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

            Label itemIdLabel = new Label
            {
                AutomationId = "ItemIdText",
                TextColor = Color.FromHex( "#333333" )
            };
            itemIdLabel.SetBinding( Label.TextProperty, "ItemId" );
            itemInfoStack.Children.Add( itemIdLabel );

            ShortDesc = new Controls.ShortDescExpandableLabel
            {
                AutomationId = "ShortDescriptionText",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            ShortDesc.SetValue( Controls.ShortDescExpandableLabel.TextColorProperty, Color.FromHex( "#1165D4" ) );
            ShortDesc.SetBinding( Controls.ShortDescExpandableLabel.TextProperty, "ItemShortDesc" );
            ShortDesc.SetValue( Controls.ShortDescExpandableLabel.FontSizeProperty, 13 );
            itemInfoStack.Children.Add( ShortDesc );

            LongDesc = new Controls.LongDescHyperlinkExpandableLabel
            {
                AutomationId = "LongDescriptionText",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            LongDesc.SetValue( Controls.LongDescHyperlinkExpandableLabel.TextColorProperty, Color.FromHex( "#12256A" ) );
            LongDesc.SetBinding( Controls.LongDescHyperlinkExpandableLabel.TextProperty, "ItemLongDesc" );
            LongDesc.SetValue( Controls.LongDescHyperlinkExpandableLabel.FontSizeProperty, 13 );
            itemInfoStack.Children.Add( LongDesc );

            binNotAssignedMsg = new Label
            {
                AutomationId = "BinNotAssignedText",
                TextColor = Color.FromHex( "#12256A" ),
                FontAttributes = FontAttributes.Bold,
                FontSize = 13,
                IsVisible = false
            };
            itemInfoStack.Children.Add( binNotAssignedMsg );

            ignoreItemMsg = new Label
            {
                AutomationId = "IgnoreItemText",
                TextColor = Color.FromHex( "#333333" ),
                FontSize = 13,
                IsVisible = false,
                LineBreakMode = LineBreakMode.WordWrap
            };
            itemInfoStack.Children.Add( ignoreItemMsg );

            itemInfoRow.Children.Add( itemInfoStack );
            stackContainer.Children.Add( itemInfoRow );

            binNotAssignedDesc = new Label
            {
                AutomationId = "BinNotAssignedDescriptionText",
                WidthRequest = 270,
                TextColor = Color.FromHex( "#333333" ),
                FontSize = 13,
                Margin = new Thickness( 10, 0, 0, 0 ),
                IsVisible = false,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            stackContainer.Children.Add( binNotAssignedDesc );

            // Item values
            stackContainer.Children.Add( CreateLabelValueField( "PreferredSupplierText", "PreferredSupplier", "PreferredSupplier" ) );
            stackContainer.Children.Add( CreateLabelValueField( "PurchaseMinText", "PurchaseMin", "PurchaseMin" ) );
            stackContainer.Children.Add( CreateLabelValueField( "PurchaseMultipleText", "PurchaseMult", "PurchaseMult" ) );
            stackContainer.Children.Add( CreateLabelValueField( "PurchaseUomText", "PurchaseUom", "PurchaseUom" ) );
            stackContainer.Children.Add( CreateLabelValueField( "MinLabelText", "MinLabel", "Min" ) );
            stackContainer.Children.Add( CreateLabelValueField( "MaxLabelText", "MaxLabel", "Max" ) );

            // Quantity to order
            StackLayout quantityRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60,
                Padding = new Thickness( 10, 0, 10, 10 ),
                Spacing = 0
            };

            Label quantityLabel = new Label
            {
                AutomationId = "QtyToOrderText",
                Text = TranslateText( "QtyToOrder" ),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = label2Style,
                VerticalOptions = LayoutOptions.Center
            };
            quantityRow.Children.Add( quantityLabel );

            entryQty = new Entry
            {
                AutomationId = "EnterQuantity",
                Placeholder = TranslateText( "QtyToOrderEntryPlaceholder" ),
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Keyboard = Keyboard.Numeric,
                MaxLength = 8,
                HeightRequest = 40,
                WidthRequest = 150
            };
            quantityRow.Children.Add( entryQty );

            stackContainer.Children.Add( quantityRow );

            scrollView.Content = stackContainer;
            detailsView.Children.Add( scrollView, Constraint.Constant( 0 ), Constraint.Constant( 0 ), Constraint.RelativeToParent( parent => parent.Width ), Constraint.RelativeToParent( parent => parent.Height - 52 ) );

            // Footer with replenish button
            Frame footerFrame = new Frame
            {
                BackgroundColor = Color.FromHex( "#E2E2E2" ),
                Padding = new Thickness( 10 ),
                HasShadow = false
            };
            RelativeLayout.SetHeightConstraint( footerFrame, Constraint.Constant( 60 ) );
            RelativeLayout.SetYConstraint( footerFrame, Constraint.RelativeToParent( parent => parent.Height - 60 ) );
            RelativeLayout.SetWidthConstraint( footerFrame, Constraint.RelativeToParent( parent => parent.Width ) );

            footerFrame.Content = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromHex( "#CDCDCD" ),
                Color = Color.FromHex( "#CDCDCD" )
            };

            StackLayout footerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness( 0 ),
                Spacing = 10
            };

            btnReplenish = new Button
            {
                AutomationId = "ReplenishButton",
                Text = TranslateText( "ReplenishTitle" ),
                BorderRadius = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex( "#E06A0A" ),
                TextColor = Color.FromHex( "#E3E3E3" )
            };
            btnReplenish.Clicked += OnReplenishBtnPressed;
            footerStack.Children.Add( btnReplenish );

            footerFrame.Content = footerStack;
            detailsView.Children.Add( footerFrame, Constraint.Constant( 0 ), Constraint.RelativeToParent( parent => parent.Height - 60 ), Constraint.RelativeToParent( parent => parent.Width ), Constraint.Constant( 60 ) );

            parentContainer.Children.Add( detailsView, Constraint.Constant( 0 ), Constraint.Constant( 0 ), Constraint.RelativeToParent( parent => parent.Width ), Constraint.RelativeToParent( parent => parent.Height - 92 ) );
            mainStack.Children.Add( parentContainer );
            rootLayout.Children.Add( mainStack, Constraint.Constant( 0 ), Constraint.Constant( 0 ), Constraint.RelativeToParent( parent => parent.Width ), Constraint.RelativeToParent( parent => parent.Height ) );

            // Bottom buttons
            detailsButton = new Button
            {
                AutomationId = "DetailsButton",
                Text = TranslateText( "DetailsButton" ),
                TextColor = Color.White,
                BorderRadius = 0,
                BackgroundColor = Color.FromHex( "#2F82B2" )
            };
            RelativeLayout.SetWidthConstraint( detailsButton, Constraint.RelativeToParent( parent => parent.Width * 0.5 ) );
            RelativeLayout.SetHeightConstraint( detailsButton, Constraint.Constant( 50 ) );
            RelativeLayout.SetYConstraint( detailsButton, Constraint.RelativeToParent( parent => parent.Height - 50 ) );
            detailsButton.Clicked += OnDetailsButtonClicked;
            rootLayout.Children.Add( detailsButton, Constraint.Constant( 0 ), Constraint.RelativeToParent( parent => parent.Height - 50 ), Constraint.RelativeToParent( parent => parent.Width * 0.5 ), Constraint.Constant( 50 ) );

            moreDetailsButton = new Button
            {
                AutomationId = "MoreDetailsButton",
                Text = TranslateText( "MoreDetailsButton" ),
                TextColor = Color.White,
                BorderRadius = 0,
                BackgroundColor = Color.FromHex( "#323A45" )
            };
            RelativeLayout.SetWidthConstraint( moreDetailsButton, Constraint.RelativeToParent( parent => parent.Width * 0.5 ) );
            RelativeLayout.SetHeightConstraint( moreDetailsButton, Constraint.Constant( 50 ) );
            RelativeLayout.SetYConstraint( moreDetailsButton, Constraint.RelativeToParent( parent => parent.Height - 50 ) );
            RelativeLayout.SetXConstraint( moreDetailsButton, Constraint.RelativeToParent( parent => parent.Width * 0.5 ) );
            moreDetailsButton.Clicked += OnMoreDetailsButtonClicked;
            rootLayout.Children.Add( moreDetailsButton, Constraint.RelativeToParent( parent => parent.Width * 0.5 ), Constraint.RelativeToParent( parent => parent.Height - 50 ), Constraint.RelativeToParent( parent => parent.Width * 0.5 ), Constraint.Constant( 50 ) );

            // Quick scan overlay
            quickScanView = new Controls.QuickScanView
            {
                AutomationId = "QuickScanView",
                IsVisible = false,
                BackgroundColor = Color.Transparent
            };
            rootLayout.Children.Add( quickScanView, Constraint.Constant( 0 ), Constraint.Constant( 0 ) );

            SetValue( BasePage.MainContentProperty, rootLayout );
        }

        /// <summary>
        /// Creates a label and value row bound to the view model
        /// </summary>
        Controls.LabelValueField CreateLabelValueField( String automationId, String labelKey, String bindingPath )
        {
            // The label is translated from the resource key, while the value is bound to a
            // property of the page.
            Controls.LabelValueField field = new Controls.LabelValueField
            {
                AutomationId = automationId,
                LabelText = TranslateText( labelKey )
            };
            // The binding path must match a property of this page (the BindingContext), or the
            // value stays blank without any error.
            field.SetBinding( Controls.LabelValueField.ValueTextProperty, bindingPath );
            // The caller adds the row to the stack in the order the rows are created.
            return field;
        }

        /// <summary>
        /// Retrieves the translated text for a resource key
        /// </summary>
        String TranslateText( String key )
        {
            // Runs the XAML translate extension directly with no service provider and casts its
            // result to a string.
            return ( String ) ( ( Xamarin.Forms.Xaml.IMarkupExtension ) new TranslateExtension { Text = key } ).ProvideValue( null );
        }

    }
}
