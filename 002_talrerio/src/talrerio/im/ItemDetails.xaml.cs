/*
 * Builds and runs, entirely in code, a review page for one item: its image, descriptions, bins, an
 * issue or return recipient, a quantity, user-defined fields and notes. The constructor first
 * builds the view tree and style resources through InitializeComponent. It then reads the shared
 * configuration singleton and snapshots the item's components, reusing a stored batch snapshot
 * when the item is already in the batch. After that it picks the header title and passes the item
 * on to the binding and loading methods. The header and back buttons lead to navigation that asks
 * before discarding edits, except in the recent-transactions view.
 */
using FFImageLoading.Forms;
using FFImageLoading.Cache;
using QuasaLio;
using talrerio.im.Controls;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace talrerio.im
{
    /// <summary>
    /// This page show the item details on once item is selected from search page
    /// </summary>

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetails : BasePage
    {
        private bool _isVisibleIndicator;
        /// <summary>
        /// Holds one container per rendered user-defined field, in configured order. Unsupported
        /// data types get no entry, so indexes need not match the configuration's UDF list.
        /// </summary>
        private List<StackLayout> _udfViewList = null;
        private List<ReferenceEntry> _RefEntries = null;
        private Dictionary<string, List<Entity.Ref>> _referenceDict = null;
        private Entity.MoreDetails _moreDetails = null;
        private MoreDetailsView _moreDetailsView = null;
        private BundleMoreDetailsView _bundleMoreDetailsView = null;
        private bool isChangeReqComponentQtyOnly;
        private bool isDialogShown = false;
        private ObservableCollection<Entity.Component> clonedComponents;
        /// <summary>
        /// Raises a change notification for this name because the activity indicator and its
        /// dimming overlay bind to it, with the page itself as BindingContext.
        /// </summary>
        public bool IsVisibleIndicator
        {
            get { return _isVisibleIndicator; }
            set
            {
                _isVisibleIndicator = value;
                OnPropertyChanged("IsVisibleIndicator");
            }
        }
        int _itemQuantity;
        Utility.Common utility = new Utility.Common();

        User userObj;
        public Entity.Configuration configuration;
        Xamarin.Forms.Editor notes = null;
        Entity.Item item = null;
        string transactionType = null;
        private Entity.IssueInv _issueInv = null;
        private Entity.ReturnInv _returnInv = null;
        public ItemSearchPage _itemSearchPage; // to reload itemsearch page on back nav
        /// <summary>
        /// When true, removeItemDetailPageAsync asks the search page to refresh this item before
        /// popping. The constructor ends by resetting it to false.
        /// </summary>
        public bool isBackReload = false;
        bool NavigateFromBatch = false;
        string selectedBatchItemID = null;
        /// <summary>
        /// Holds the item's components as they were when the page opened, or the snapshot already
        /// stored on the matching batch entry.
        /// </summary>
        private Entity.Components defaultComponents;
        private ObservableCollection<Entity.Component> defaultClonedComponents;
        // Keep track on More detail tab pressed event
        // so that when the qty focus out state then it does not add to components while on tab
        private bool isMoreDetailsTabPressed;
        // To focus when outside list is pressed
        private bool isEntryUnFocused;
        private string mUDFDataTypeScan = "";
        private string mUDFNameScan = "";
        /// <summary>
        /// Set to true in the constructor when the page opens from the batch list with a prefilled
        /// quantity.
        /// </summary>
        private bool quantityUpdated;
        private bool QtyValAtStartingIsNull;
        public BatchItems batchItemsArr;
        /// <summary>
        /// Order matters: InitializeComponent must run before any use of the named views or of
        /// this.Resources, such as the "Editor" style lookup for the notes editor. Before that call
        /// those fields are null and the style keys do not exist.
        /// </summary>
        public ItemDetails(Item itemDetails = null, string titleText = null, IssueInv issueInv = null, ReturnInv returnInv = null, bool navigateFromBatch = false, string batchQuantity = "", string batchItemId = "")
        {
            item = itemDetails;
            InitializeComponent();
            configuration = ConfigurationManager.Instance.Configuration;
            userObj = configuration.UserDetails;

            setListenerOnOutsidePopUpLayout();
            setQuickScanView(quickScanView);

            transactionType = titleText;

            string headerTitle = AppResources.ReviewItemTitle;
            // In the recent-transactions view the title is always the bundle label, even for an
            // item without components.
            if (configuration.TransactionType == TransactionType.RecentTransactions)
            {
                if ((item != null) && (item.Components != null))
                {
                    defaultComponents = new Entity.Components();
                    getDefaultComponnetsValue();
                    if (defaultComponents != null && defaultComponents.Component != null)
                    {
                        defaultClonedComponents = new ObservableCollection<Entity.Component>();
                        defaultComponents.Component.ForEach(item =>
                        {
                            defaultClonedComponents.Add(new Entity.Component(item));
                        });
                    }
                }
                headerTitle = AppResources.ReviewBundleLabel;
            }
            else
            {
                if ((item != null) && (item.Components != null && item.Components != null))
                {
                    defaultComponents = new Entity.Components();
                    // When the item is already in the batch, its stored default snapshot is
                    // reused. This keeps the original defaults across reopenings instead of taking
                    // values that may already have been edited.
                    if ((configuration.BatchItems != null) && configuration.BatchItems.GetBatchItems().Any())
                    {
                        // FindIndex matches on _Id and returns -1 when no batch entry matches,
                        // which falls through to a fresh snapshot.
                        int i = configuration.BatchItems.GetBatchItems().FindIndex(x => x.Item._Id == item._Id);
                        if (i >= 0)
                        {
                            defaultComponents = configuration.BatchItems.GetBatchItems()[i].defaultComponents;
                        }
                        else
                        {
                            getDefaultComponnetsValue();
                        }
                    }
                    else
                    {
                        getDefaultComponnetsValue();
                    }
                    if (defaultComponents != null && defaultComponents.Component != null)
                    {
                        defaultClonedComponents = new ObservableCollection<Entity.Component>();
                        defaultComponents.Component.ForEach(item =>
                        {
                            defaultClonedComponents.Add(new Entity.Component(item));
                        });
                    }

                }
                // For issue and return, the bundle title is used only when the item has
                // components; otherwise the review item title stays.
                if (configuration.TransactionType == TransactionType.Issue || configuration.TransactionType == TransactionType.Return)
                {
                    if ((item != null) && (item.Components != null))
                    {
                        headerTitle = AppResources.ReviewBundleLabel;
                    }
                }
            }

            // The header's two buttons are wired to OnLogoutButtonClicked and
            // OnSettingsButtonClicked below. The location picker is shown but cannot be changed on
            // this page.
            pageHeader.GetAppHeader().HeaderSetter(headerTitle, OnLogoutButtonClicked, OnSettingsButtonClicked);
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            SetPageHeader(pageHeader, false);
            pageHeader.GetLocationPicker().PickerEnabled = false;
            pageHeader.GetLocationPicker().DropDownImageVisible = false;
            BindingContext = this;

            NavigateFromBatch = navigateFromBatch;
            selectedBatchItemID = batchItemId;
            _issueInv = issueInv;
            _returnInv = returnInv;

            // Opening from the batch prefills the quantity and marks it as already updated. In the
            // recent-transactions view the quantity is also locked and its clear icon hidden.
            if (navigateFromBatch == true)
            {
                this.quantityUpdated = true;
                Qty.Text = batchQuantity;
                if (configuration.TransactionType == TransactionType.RecentTransactions)
                {
                    Qty.IsCrossImageVisible = false;
                    Qty.IsEnabled = false;
                }
            }

            notes = new Xamarin.Forms.Editor { Style = (Style)this.Resources["Editor"], HeightRequest = 80, BackgroundColor = Color.White, TextColor = Color.FromHex("#000000") };
            // Callers must pass an item, because itemDetails.ItemID is read just below and the
            // null default would throw there.
            ItemDetailsBind(itemDetails);

            // This call is not awaited, so the constructor finishes while bins load.
            ShowItemDetails(itemDetails.ItemID);
            // Any more-details views that exist at this point start hidden, so the details tab is
            // what shows first.
            if (_moreDetailsView != null)
                _moreDetailsView.IsVisible = false;
            if (_bundleMoreDetailsView != null)
                _bundleMoreDetailsView.IsVisible = false;
            BindGlobalFailedTransactionDetails();
            isBackReload = false;
        }

        /// <summary>
        /// Fills defaultComponents.Component with a new Component built from each of the item's
        /// components, in order. The caller must create defaultComponents first. If the item has no
        /// component list, Component is left unset.
        /// </summary>
        private void getDefaultComponnetsValue()
        {
            List<Entity.Component> _components = new List<Entity.Component>();
            if (item.Components != null && item.Components.Component != null)
            {
                foreach (Entity.Component component in item.Components.Component)
                {
                    _components.Add(new Entity.Component(component));
                }
                defaultComponents.Component = _components;
            }
        }
        private void setListenerOnOutsidePopUpLayout()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnOutSidePopUpTouched;
        }

        /// <summary>
        /// Closes the popup list only when it is open; taps while it is closed do nothing.
        /// </summary>
        void OnOutSidePopUpTouched(object sender, EventArgs e)
        {
            if (PopupListContentView.IsVisible)
            {
                PopupListContentView.IsVisible = false;
            }
        }

        /// <summary>
        /// Runs every time the page becomes visible, including after returning from a pushed page,
        /// so both description labels recheck their line counts at the current layout.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ShortDesc != null)
            {
                ShortDesc.ShortDescLabel.checkLineCount();
            }
            if (LongDesc != null)
            {
                LongDesc.LongDescLabel.checkLineCount();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        /// <summary>
        /// Asks the search page to refresh this item only when isBackReload is set and a search
        /// page was supplied. It then pops this page if the navigation stack is not empty.
        /// </summary>
        private async System.Threading.Tasks.Task removeItemDetailPageAsync()
        {
            if (Navigation.NavigationStack.Count > 0)
            {
                if (isBackReload && (_itemSearchPage != null))
                    _itemSearchPage.updateLocalDbData(item._Id); // reload itemsearch page when backed
                if (Navigation.NavigationStack.Count > 0) await Navigation.PopAsync(); // remove item details page
            }
        }

        /// <summary>
        /// The recent-transactions view is read-only, so it pops without asking. In other modes the
        /// user must confirm losing edits first.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            // this confirmation dialog is shown in custom titlebar
            if (configuration.TransactionType == TransactionType.RecentTransactions)
            {
                await Navigation.PopAsync();
            }
            else
            {
                if (await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseEditsWarningMessage, AppResources.Yes, AppResources.No))
                {
                    // In batch mode only this page is popped, which leaves the batch and the pages
                    // under it in place. Outside batch mode, HandleBackNavigation is used with
                    // HomePage as the target.
                    if (Settings.BatchMode)
                    {
                        // remove item details page
                        if (Navigation.NavigationStack.Count > 0) await Navigation.PopAsync();
                    }
                    else
                    {
                        await HandleBackNavigation(typeof(HomePage));
                    }
                }
            }
        }

        /// <summary>
        /// The navigation call is started but not awaited. Returning true tells Xamarin.Forms the
        /// back press was handled, so the platform does not also pop the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            HandleBackNavigation(typeof(HomePage));
            return true;
        }

        /// <summary>
        /// Returns to HomePage. Recent transactions switch the mode to ViewTransactions first and
        /// skip the prompt. In batch mode, confirming clears every batch item before leaving.
        /// Declining any prompt leaves the page and the data as they are.
        /// </summary>
        async void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            // this confirmation dialog is shown in custom titlebar
            if (configuration.TransactionType == TransactionType.RecentTransactions)
            {
                configuration.TransactionType = TransactionType.ViewTransactions;
                await utility.PopToPage(Navigation, typeof(HomePage));
            }
            else if (Settings.BatchMode && configuration.BatchItems != null)
            {
                if (await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseBatchItemDialogMsg, AppResources.Yes, AppResources.No))
                {
                    configuration.BatchItems.Clear();
                    await utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
            else
            {
                if (await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.LoseEditsHomeWarningMessage, AppResources.Yes, AppResources.No))
                {
                    await utility.PopToPage(Navigation, typeof(HomePage));
                }
            }
        }

        /// <summary>
        /// Places the given layout at the top of parentContainer with full width and parent.Height
        /// - 92 height, the same size as detailsView, so it covers the details content.
        /// </summary>
        private void AddMoreDetailsLayout(RelativeLayout relativeLayout)
        {
            parentContainer.Children.Add(
                 relativeLayout,
                 null,
                 Constraint.RelativeToParent((parent) => { return 0; }),
                 Constraint.RelativeToParent((parent) => { return parent.Width; }),
                 Constraint.RelativeToParent((parent) => { return parent.Height - 92; }));
        }

        /// <summary>
        /// Groups a reference and its whole ChildRef chain by _Name, appending to any list already
        /// stored. Example: A named "Dept" with child B named "Cost", whose child C is also named
        /// "Dept", gives Dept → [A, C] and Cost → [B]. A null _Name makes Dictionary throw.
        /// </summary>
        private static void AddChildRefCodes(Dictionary<string, List<Entity.Ref>> _referenceDict, Entity.Ref reference, List<Entity.Ref> referenceList)
        {
            // TryGetValue overwrites referenceList, so the value passed in is never used.
            if (_referenceDict.TryGetValue(reference._Name, out referenceList))
            {
                referenceList.Add(reference);
            }
            else
            {
                _referenceDict.Add(reference._Name, new List<Entity.Ref>() { reference });
            }

            // Recursion goes one level per child reference and stops at the first missing ChildRef
            // or Ref.
            if (reference.ChildRef != null && reference.ChildRef.Ref != null)
            {
                AddChildRefCodes(_referenceDict, reference.ChildRef.Ref, referenceList);
            }
        }


        /// <summary>
        /// Appends one labelled input row per supported user-defined field to stackContainer, then
        /// adds the notes section, then awaits ViewReferenceCode. The Issue label text is the only
        /// thing that tells the two transaction kinds apart on screen.
        /// </summary>
        private async void ItemDetailsBindForNonBatchMode(Guid UserID)
        {
            var udfs = new Entity.UDFs();

            // The transaction title passed to the constructor selects the field set. Anything
            // other than the issue label is treated as a return and uses the return UDFs.
            if (transactionType == AppResources.IssueLabel)
            {
                issueToLayout.IsVisible = true;
                udfs = configuration.IssueUdfDetails;
            }
            else
            {
                issueToLayout.IsVisible = true;
                Issue.Text = "Returned By";
                udfs = configuration.ReturnUdfDetails;
            }

            if (udfs != null)
            {
                if (udfs.UDF.Count() > 0)
                {
                    _udfViewList = new List<StackLayout>();

                    for (int i = 0; i < udfs.UDF.Count(); i++)
                    {
                        Entity.UDF udf = udfs.UDF.ElementAt(i);
                        List<Entity.UDF> udfList = new List<Entity.UDF>();
                        udfList.Add(udf);

                        bool udfReq;
                        // An empty or whitespace name gives an empty header, which still gets the
                        // required-field prefix and the trailing colon.
                        string header = string.IsNullOrWhiteSpace(udf._Name) ? string.Empty : udf._Name;
                        string subHeader = string.IsNullOrWhiteSpace(udf._Desc) ? udf._Name : udf._Desc;

                        // A value kept from a failed transaction for this field name takes
                        // precedence over the configured default in _DataValues.
                        var failedTransactionUDF = GetFailedTransactionDetailsForUDF(udf._Name);

                        // Only text that bool.TryParse accepts as true marks a field as required.
                        // For example, _Name "Dept" with _IsReq "True" is shown as "* Dept:".
                        // Unparseable text counts as not required.
                        if (bool.TryParse(udf._IsReq, out udfReq) && udfReq == true)
                        {
                            header = "* " + header;
                        }
                        StackLayout _container = null;
                        // The data type is compared in lower case, so "Number" and "number" give
                        // the same numeric entry.
                        switch (udf._DataType.ToLower())
                        {
                            case "string":
                            case "number":
                            case "integer":
                                var dataType = udf._DataType.ToLower();
                                var _entryField = new CustomEntry { Style = (Style)this.Resources["Entry"], ClassId = header, HeightRequest = 50, BarcodeOutSideActive = true, BarCodeUDFType = dataType, BarCodeTag = header };
                                _entryField.Keyboard = (dataType == "number" || dataType == "integer") ? Keyboard.Numeric : Keyboard.Text;
                                _entryField.Text = (failedTransactionUDF != null) ? failedTransactionUDF._Value : udf._DataValues;
                                _entryField.AutomationId = $"UDFEntry_StringNumberInteger_{i}";
                                // The handler is removed before it is added, so the scanner event
                                // is attached to this field exactly once.
                                _entryField.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                                _entryField.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                                _container = new StackLayout
                                {
                                    Children =
                                    {
                                         new Label{AutomationId=$"UDFName_{i}", Text = $"{header}:",Style = (Style)this.Resources["label"] },
                                         _entryField,
                                         new BoxView{ HeightRequest = 1, BackgroundColor = Color.FromHex("#CDCDCD"), Margin = 5 }
                                        ,
                                    }
                                };
                                break;
                            case "multiselect":
                                var datavalues = new List<PopUpContentModel>();
                                // Choices are separated by '|' and empty pieces are dropped. For
                                // example, "A||B|" gives the two choices A and B.
                                var Values = udf._DataValues.Split('|');
                                for (int j = 0; j < Values.Length; j++)
                                {

                                    string value = Values[j];
                                    if (value != "")
                                    {
                                        datavalues.Add(new PopUpContentModel { DisplayVal = value });
                                    }
                                }

                                var _multiselelctField = new UDFEntry(datavalues, PopupListContentView, false, header, udf._DataType.ToLower());
                                _multiselelctField.AutomationId = $"UDFEntry_Multiselect_{i}";
                                _multiselelctField.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                                _multiselelctField.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;
                                _container = new StackLayout
                                {
                                    Children =
                                    {
                                        new Label{AutomationId=$"UDFName_{i}", Text = header, Style = (Style)this.Resources["label"] }
                                        , _multiselelctField
                                        ,new BoxView{ HeightRequest = 1, BackgroundColor = Color.FromHex("#CDCDCD"), Margin = 5 }
                                        ,
                                    }
                                };
                                break;
                            // Fields of any other data type are skipped and produce no row.
                            default:
                                break;
                        }

                        // Each row goes into both _udfViewList and the visible container, so the
                        // two stay in the same order.
                        if (_container != null)
                        {
                            _udfViewList.Add(_container);
                            stackContainer.Children.Add(_container);
                        }
                    }
                }
            }

            // The notes section is always added, whether or not any field rows were built, and it
            // comes after them.
            notesStackContainer.Children.Add(new StackLayout()
            {
                Children =
                {
                    new Label{ Text = AppResources.Notes, Style = (Style)this.Resources["label"] },
                    notes,
                    new BoxView{ HeightRequest = 1, BackgroundColor = Color.FromHex("#00000000"), Margin = 5 }
                    ,
                }
            });
            await ViewReferenceCode(UserID);
        }



        // The page's view is built in code by InitializeComponent below (there is no ItemDetails.xaml).
        QuickScanView quickScanView;

        PageHeader pageHeader;
        RelativeLayout parentContainer;
        RelativeLayout detailsView;
        StackLayout stackContainer;
        CachedImage itemImage;
        Label ItemId;
        ShortDescExpandableLabel ShortDesc;
        LongDescHyperlinkExpandableLabel LongDesc;
        StackLayout binsLayout;
        Label binsContent;
        StackLayout issueToLayout;
        Label Issue;
        Entry IssueTo;
        Button IssueToButton;
        Label Quantity;
        CustomEntry Qty;
        Label BaseUOM;
        StackLayout notesStackContainer;
        Button issueItemButton;
        AbsoluteLayout indicatorBody;
        ActivityIndicator indicator;
        Button detailsButton;
        Button moreDetailsButton;

        /// <summary>
        /// Builds the page's styles and view tree. "Entry", "Editor" and "label" are keyed styles
        /// fetched later through this.Resources. The unkeyed picker style is implicit, so every
        /// Picker on the page uses it. The transparent IssueToButton is added after IssueTo and
        /// spans its full width, so taps on the recipient field reach its handler. The two
        /// half-width tab buttons sit in the bottom 50 units of the page. The hidden quick-scan
        /// view is added last to the root, so it draws above everything. The finished root is
        /// handed to the base page through MainContentProperty.
        /// </summary>
        private void InitializeComponent()
        {
            var secondaryLabelStyle = new Style(typeof(Label));
            secondaryLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#082358") });
            secondaryLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            secondaryLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 15d });

            var entryStyle = new Style(typeof(Entry));
            entryStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 10, 5) });

            var pickerStyle = new Style(typeof(Picker));
            pickerStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#FBFBFB") });
            pickerStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 10, 5) });

            var editorStyle = new Style(typeof(Editor));
            editorStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 10, 5) });

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = Application.Current.Resources["BoldFont"] });
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#20205E") });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 15d });
            labelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(11, 5, 11, 0) });

            Resources = new ResourceDictionary
            {
                { "valueColor", Color.FromHex("#0968C6") },
                { "label2", secondaryLabelStyle },
                { "Entry", entryStyle },
                pickerStyle,
                { "Editor", editorStyle },
                { "label", labelStyle }
            };

            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.FromHex("#EAEDF1");

            pageHeader = new PageHeader
            {
                AutomationId = "PageHeader",
                VerticalOptions = LayoutOptions.Start
            };

            itemImage = new CachedImage
            {
                AutomationId = "ItemImage",
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("placeholder.png"),
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CacheType = CacheType.All
            };
            RelativeLayout.SetWidthConstraint(itemImage, Constraint.RelativeToParent(parent => parent.Width));

            ItemId = new Label
            {
                AutomationId = "ItemIDText",
                TextColor = Color.FromHex("#333333"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            ShortDesc = new ShortDescExpandableLabel
            {
                AutomationId = "ShortDescriptionText",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            ShortDesc.SetValue(ShortDescExpandableLabel.TextColorProperty, Color.FromHex("#1165D4"));
            ShortDesc.SetValue(ShortDescExpandableLabel.FontSizeProperty, 13);

            LongDesc = new LongDescHyperlinkExpandableLabel
            {
                AutomationId = "LongDescriptionText",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            LongDesc.SetValue(LongDescHyperlinkExpandableLabel.TextColorProperty, Color.FromHex("#12256A"));
            LongDesc.SetValue(LongDescHyperlinkExpandableLabel.FontSizeProperty, 13);

            var descriptionLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { ItemId, ShortDesc, LongDesc }
            };

            binsContent = new Label
            {
                Text = "Bin",
                TextColor = Color.FromHex("#333333"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var mapLabel = new ShortDescExpandableLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            mapLabel.SetBinding(ShortDescExpandableLabel.TextProperty, "Map");
            mapLabel.SetValue(ShortDescExpandableLabel.TextColorProperty, Color.FromHex("#1165D4"));
            mapLabel.SetValue(ShortDescExpandableLabel.FontSizeProperty, 13);

            binsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { binsContent, mapLabel }
            };

            var itemInfoLayout = new StackLayout
            {
                Margin = new Thickness(10),
                Children = { descriptionLayout, binsLayout }
            };

            Issue = new Label
            {
                AutomationId = "IssuedToText",
                Text = "Issued To:",
                Style = labelStyle
            };

            IssueTo = new Entry
            {
                AutomationId = "IssuedToEntry",
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                Margin = new Thickness(10, 0, 10, 0)
            };
            AbsoluteLayout.SetLayoutBounds(IssueTo, new Rectangle(1, 0, 1, 50));
            AbsoluteLayout.SetLayoutFlags(IssueTo, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            IssueToButton = new Button
            {
                AutomationId = "IssueToButton",
                Text = "",
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                BorderRadius = 0,
                Margin = new Thickness(10, 0, 10, 0)
            };
            IssueToButton.Clicked += IssueToButton_Clicked;
            AbsoluteLayout.SetLayoutBounds(IssueToButton, new Rectangle(0, 0, 1, 50));
            AbsoluteLayout.SetLayoutFlags(IssueToButton, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            var issueToEntryLayout = new AbsoluteLayout
            {
                Children = { IssueTo, IssueToButton }
            };

            issueToLayout = new StackLayout
            {
                Children =
                {
                    Issue,
                    issueToEntryLayout,
                    new BoxView
                    {
                        Margin = new Thickness(5),
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("#CDCDCD")
                    }
                }
            };

            Quantity = new Label
            {
                AutomationId = "QuantityText",
                Text = TranslateText("Qntity"),
                Style = labelStyle
            };

            Qty = new CustomEntry
            {
                AutomationId = "QuantityEntry",
                Keyboard = Keyboard.Numeric,
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50
            };
            Qty.SetValue(CustomEntry.MaxLengthProperty, 8);
            Qty.OnEntryUnFocused += OnEntryUnFocusedClicked;

            BaseUOM = new Label
            {
                AutomationId = "BaseUOMText",
                Text = "1EA[5-1EA]",
                Margin = new Thickness(0, 0, 11, 0),
                WidthRequest = 100,
                LineBreakMode = LineBreakMode.CharacterWrap,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };

            var quantityLayout = new StackLayout
            {
                Children =
                {
                    Quantity,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { Qty, BaseUOM }
                    },
                    new BoxView
                    {
                        Margin = new Thickness(5),
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("#CDCDCD")
                    }
                }
            };

            stackContainer = new StackLayout
            {
                Children = { itemImage, itemInfoLayout, issueToLayout, quantityLayout }
            };

            notesStackContainer = new StackLayout
            {
                AutomationId = "NotesStackContainer"
            };

            var scroll = new ScrollView
            {
                Content = new StackLayout
                {
                    Children = { stackContainer, notesStackContainer }
                }
            };
            RelativeLayout.SetWidthConstraint(scroll, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(scroll, Constraint.RelativeToParent(parent => parent.Height - 52));

            issueItemButton = new Button
            {
                AutomationId = "IssueItemButton",
                Text = TranslateText("IssueItemButton"),
                Margin = new Thickness(10, 10, 10, 5),
                BorderRadius = 2,
                BackgroundColor = Color.FromHex("#E06A0A"),
                TextColor = Color.FromHex("#E3E3E3")
            };
            issueItemButton.Clicked += OnIsuueItemButtonPressed;

            var issueButtonLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children =
                {
                    new BoxView
                    {
                        HeightRequest = 1,
                        BackgroundColor = Color.FromHex("#CDCDCD"),
                        Color = Color.FromHex("#CDCDCD")
                    },
                    issueItemButton
                }
            };
            RelativeLayout.SetHeightConstraint(issueButtonLayout, Constraint.Constant(60));
            RelativeLayout.SetYConstraint(issueButtonLayout, Constraint.RelativeToParent(parent => parent.Height - 63));
            RelativeLayout.SetWidthConstraint(issueButtonLayout, Constraint.RelativeToParent(parent => parent.Width));

            indicator = new ActivityIndicator
            {
                AutomationId = "IssueActivityIndicator",
                BackgroundColor = Color.Transparent,
                Color = Color.Aqua
            };
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsVisibleIndicator");
            AbsoluteLayout.SetLayoutBounds(indicator, new Rectangle(0.5, 0.5, 1, 50));
            AbsoluteLayout.SetLayoutFlags(indicator, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            indicatorBody = new AbsoluteLayout
            {
                BackgroundColor = Color.FromHex("#45000000"),
                Children = { indicator }
            };
            indicatorBody.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleIndicator");
            RelativeLayout.SetWidthConstraint(indicatorBody, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(indicatorBody, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetYConstraint(indicatorBody, Constraint.Constant(0));
            RelativeLayout.SetXConstraint(indicatorBody, Constraint.Constant(0));

            detailsView = new RelativeLayout
            {
                Padding = new Thickness(20)
            };
            RelativeLayout.SetWidthConstraint(detailsView, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(detailsView, Constraint.RelativeToParent(parent => parent.Height - 92));
            RelativeLayout.SetYConstraint(detailsView, Constraint.Constant(0));
            detailsView.Children.Add(scroll, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height - 52));
            detailsView.Children.Add(issueButtonLayout, Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Height - 63), Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(60));
            detailsView.Children.Add(indicatorBody, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

            parentContainer = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.End
            };
            parentContainer.Children.Add(detailsView, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height - 92));

            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = { pageHeader, parentContainer }
            };
            RelativeLayout.SetWidthConstraint(mainLayout, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(mainLayout, Constraint.RelativeToParent(parent => parent.Height));

            detailsButton = new Button
            {
                AutomationId = "DetailsButton",
                Text = TranslateText("DetailsButton"),
                TextColor = Color.White,
                BorderRadius = 0,
                BackgroundColor = Color.FromHex("#2F82B2")
            };
            RelativeLayout.SetWidthConstraint(detailsButton, Constraint.RelativeToParent(parent => parent.Width * 0.5));
            RelativeLayout.SetHeightConstraint(detailsButton, Constraint.Constant(50));
            RelativeLayout.SetYConstraint(detailsButton, Constraint.RelativeToParent(parent => parent.Height - 50));
            detailsButton.Clicked += OnDetailsButtonClicked;

            moreDetailsButton = new Button
            {
                AutomationId = "MoreDetailsButton",
                Text = TranslateText("MoreDetailsButton"),
                TextColor = Color.White,
                BorderRadius = 0,
                BackgroundColor = Color.FromHex("#323A45")
            };
            RelativeLayout.SetWidthConstraint(moreDetailsButton, Constraint.RelativeToParent(parent => parent.Width * 0.5));
            RelativeLayout.SetHeightConstraint(moreDetailsButton, Constraint.Constant(50));
            RelativeLayout.SetYConstraint(moreDetailsButton, Constraint.RelativeToParent(parent => parent.Height - 50));
            RelativeLayout.SetXConstraint(moreDetailsButton, Constraint.RelativeToParent(parent => parent.Width * 0.5));
            moreDetailsButton.Clicked += OnMoreDetailsButtonClicked;

            quickScanView = new QuickScanView
            {
                AutomationId = "QuickScanView",
                IsVisible = false,
                BackgroundColor = Color.Transparent
            };

            var root = new RelativeLayout();
            root.Children.Add(mainLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));
            root.Children.Add(detailsButton, Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Height - 50), Constraint.RelativeToParent(parent => parent.Width * 0.5), Constraint.Constant(50));
            root.Children.Add(moreDetailsButton, Constraint.RelativeToParent(parent => parent.Width * 0.5), Constraint.RelativeToParent(parent => parent.Height - 50), Constraint.RelativeToParent(parent => parent.Width * 0.5), Constraint.Constant(50));
            root.Children.Add(quickScanView, Constraint.Constant(0), Constraint.Constant(0));

            SetValue(MainContentProperty, root);
        }

        /// <summary>
        /// Resolves a localized string for code-built controls by calling the TranslateExtension
        /// directly. It passes null because there is no XAML service provider, and it casts the
        /// result to string.
        /// </summary>
        static string TranslateText(string key)
        {
            return (string)((IMarkupExtension)new talrerio.im.Helpers.TranslateExtension { Text = key }).ProvideValue(null);
        }

    }
}
