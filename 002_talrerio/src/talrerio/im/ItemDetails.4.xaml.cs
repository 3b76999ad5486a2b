using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FFImageLoading.Forms;
using FFImageLoading.Cache;

using talrerio.im.ViewModels;
using talrerio.im.Models;
using talrerio.im.Controls;

using Newtonsoft.Json;
using talrerio.im.DataLayer;
using talrerio.im.Helpers;

using QuasaLio.Helpers;
using Plugin.Multilingual;
using talrerio.im.Utils;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetails : BasePage
    {
        ItemDetailsPageEvent ViewModel;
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

        public ItemDetails(ItemDetailsPageEvent PageEvent)
        {
            InitializeComponent();
            Title = "LBL_ITEM_DETAIL".Translate();
            // Unsubscribing first keeps a single handler attached if this setup runs more than
            // once on the same view.
            quickScanView.CloseActivityIndicator -= OnQuickScanClosed;
            quickScanView.CloseActivityIndicator += OnQuickScanClosed;
            instance = this;
            indicatorBody.IsVisible = false;
            this.ViewModel = PageEvent;
            this.BindingContext = ViewModel;
            // Width and Height may still be unset at this point, so layout is sized again when the
            // platform allocates real dimensions.
            OnSizeAllocated(Width, Height);
            pageHeader.SetTitle("ITEM DETAILS");

            // Hidden by default. Shown only when delivery does not go through the mobile device.
            IssueToButton.IsVisible = false;  //FALSE

            if (!SettingsHelper.UseMobileForDelivery)
            { 
                IssueToButton.IsVisible = true;
                issueToLayout.IsVisible = true;
            }

            HandleButtonVisibility();

            // Anchoring at the left edge makes any scale animation grow or shrink from the left.
            moreDetailsButton.AnchorX = 0;
            detailsButton.AnchorX = 0;
        }

        bool _isOpenViaAFERequest = false;
        /// <summary>
        /// Chains to the main constructor first, so the issue-to button state set there is
        /// overridden here.
        /// </summary>
        public ItemDetails(ItemDetailsPageEvent PageEvent, bool isOpenViaAFERequest) : this(PageEvent)
        {
            _isOpenViaAFERequest = isOpenViaAFERequest;
            IssueToButton.IsVisible = false;
            IssueToButton.IsEnabled = false;
            DisableControlForAFESupply(IssueTo);
        }

        /// <summary>
        /// No-op unless the page was opened for an AFE request. Hides the recipient, issue button
        /// and notes so nothing can be issued from here.
        /// </summary>
        private void DisableControlForAFESupply(View issuedTo)
        {
            if (!_isOpenViaAFERequest)
                return;

            issuedTo.IsVisible = false;
            issueItemButton.IsVisible = false;
            notesStackContainer.IsVisible = false;
        }


        async Task RefreshAutoCompleteText()
        {
            await talrerio.im.Controls.AutoSuggestBox.AssetRefresh();
        }

        /// <summary>
        /// Preferences and the issue UOM are read before InitializeComponent. Serial and batch data
        /// are filled before BindingContext is set, so the first binding pass sees them.
        /// </summary>
        public ItemDetails(string itemNo, string Batch, string Serial, ItemDetailsPageEvent pageEvent)
        {
            _DisableWarehouseExpireTODate = Preferences.Get(SettingsKey._DisableWarehouseExpireTODate, true);
            IssueQtyUOM = SettingsHelper.DefaultMaterialIssueUOM;
            InitializeComponent();
            Title = "LBL_ITEM_DETAIL".Translate();
            instance = this;
            indicatorBody.IsVisible = false;
            ViewModel = pageEvent;
            ViewModel.FillSerialBatchData(itemNo, Batch, Serial);
            this.BindingContext = ViewModel;
            OnSizeAllocated(Width, Height);
            pageHeader.SetTitle("ITEM DETAILS");

            QuickScanViewVisibility = false;
            btnMoreDetails.IsVisible = false;

            IssueToButton.IsVisible = false;  //FALSE

            if (!SettingsHelper.UseMobileForDelivery)
            {
                IssueToButton.IsVisible = true;
                issueToLayout.IsVisible = true;
            }

            SetSerialBatchVisibility(true, true);
            // Half the page width minus a 35-unit margin. Width can still be unset when this runs.
            detailsButton.WidthRequest = Width / 2 - 35;
        }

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
            detailsView.Children.Add(scroll);
            detailsView.Children.Add(issueButtonLayout);
            detailsView.Children.Add(indicatorBody);

            parentContainer = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.End
            };
            parentContainer.Children.Add(detailsView);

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
            root.Children.Add(mainLayout);
            root.Children.Add(detailsButton);
            root.Children.Add(moreDetailsButton);
            root.Children.Add(quickScanView);

            SetValue(MainContentProperty, root);
        }

        /// <summary>
        /// Resolves a translation key outside XAML by calling the markup extension directly with no
        /// service provider.
        /// </summary>
        static string TranslateText(string key)
        {
            return (string)((IMarkupExtension)new talrerio.im.Helpers.TranslateExtension { Text = key }).ProvideValue(null);
        }

        void OnQtyEntryComplete(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Returning true swallows the hardware back button. Leaving the page happens only through
        /// explicit navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        void OnFigure(object sender, EventArgs e)
        {
            if (sender is ItemDetails)
            {
                decimal quantity = 0;
                // TryParse leaves 0 on failure, so unparsable text is handled like an empty
                // quantity.
                Decimal.TryParse(Qty.Text, out quantity);

                if (quantity <= 0)
                {
                    if (PageEvent is ItemDetailsPageEvent)
                    {
                        IssueTo.Text = "";
                        AssignValue();
                        PageEvent.Dissolve();
                        indicatorBody.IsVisible = false;
                    }
                }
            }
        }

        async Task Back(object sender, EventArgs e)
        {
            // The expiration date is reset to now except when the page came from an exchange.
            if(ItemDetails.IsFromExchange == false)
                ExpirationDate = DateTime.Now;

            if (SettingsHelper.UseBarcodeScanner)
            {
                if (!string.IsNullOrEmpty(Warehouse.Text)) 
                    LastWarehouse = Warehouse.Text;
            }

            // Returns before Cleanup, so a missing quantity leaves the page and its state intact.
            if(TryParseQuantity(Qty.Text) <= 0)
            {
                await DisplayAlert("Warning", "Please specify the quantity", "Ok");
                return;
            }

            /* Cleanup */
            Cleanup();

            indicatorBody.IsVisible = false;
            if(sender is ItemDetails)
                await this.Navigation.PopAsync(true);
        }

        void OnMoreDetails(object sender, EventArgs e)
        {
            ShowAllViews(!ShowMoreDetails);
        }

        void OnShowDetails(object sender, EventArgs e)
        {
            ShowAllViews(!ShowMoreDetails);
        }

        /// <summary>
        /// True shows the detail view with both buttons at half width. False shows quick scan and
        /// collapses the details button to zero width.
        /// </summary>
        void ShowAllViews(bool value)
        {
            ShowMoreDetails = value;
            quickScanView.IsVisible = !value;

            if (!value)
            {
                detailsButton.FadeTo(0, 15, null);
                AbsoluteLayout.SetLayoutBounds(moreDetailsButton, new Rectangle(0.5, 0.5, 1, 50));
                AbsoluteLayout.SetLayoutBounds(detailsButton, new Rectangle(0, 0, 0, 50));
            }
            else
            {
                detailsButton.FadeTo(1, 15, null);
                AbsoluteLayout.SetLayoutBounds(detailsButton, new Rectangle(0, 0, 0.5, 50));
                AbsoluteLayout.SetLayoutBounds(moreDetailsButton, new Rectangle(1, 0, 0.5, 50));
            }
        }

        void OnIsuueItemButtonPressed(object sender, EventArgs e)
        {
            // Validate the values
            if (TryParseQuantity(Qty.Text) <= 0) // Quantity is not valid
            {
                indicatorBody.IsVisible = false;
                DisplayAlert("Warning", "Please specify the quantity", "Ok");
                return;
            }

            // Warehouse and bin rules apply only when the mobile device handles delivery. A bin on
            // a bin-able warehouse also requires a warehouse.
            if (SettingsHelper.UseMobileForDelivery)
            {
                // Only an exact empty string counts here, so a null warehouse text passes this
                // check.
                if (Warehouse.Text == String.Empty && String.IsNullOrEmpty(this.BinCode.Text))
                {
                    indicatorBody.IsVisible = false;
                    DisplayAlert("Warning", "Please specify the warehouse or BIN code", "Ok");
                    return;
                }

                if (!string.IsNullOrEmpty(BinCode.Text) && ItemDetails.IsWarehouseBinAble)
                {
                    if (string.IsNullOrEmpty(Warehouse.Text))
                    {
                        DisplayAlert("Warning", "Please enter a warehouse", "Ok");
                        return;
                    }
                }
            }

            // Stock check runs only when on-hand checking is switched on. An empty or "0.000"
            // on-hand value blocks the issue and resets the entered quantity to Available.
            if(ItemDetails.IsOnHandPercHired)
            {
                if (OnHandQty.Text == "" || OnHandQty.Text == "0.000")
                {
                    // The result is never read, but Convert.ToDecimal throws on text it cannot
                    // parse, and that exception is not caught here.
                    var entryQty = Convert.ToDecimal(Qty.Text);

                    Preferences.Set(SettingsKey.MaterialIssueStockRow2, $"WH: {Warehouse.Text}\nQTY: {Available}\nQTYENTRY: {Qty.Text}\nQTYISSUED: {Available}\nTOTAL: {Available}");

                    indicatorBody.IsVisible = false;
                    Qty.Text = Available;
                    DisplayAlert("Warning", "Available Qty : " + Available + "\nCannot exceed available qty", "Ok");
                    return;
                }

                // With a non-zero on-hand value, a request larger than on hand is clamped to on
                // hand. Example: on hand 4.000, entered 6 gives Qty set to "4.000" and the issue
                // stops.
                if (OnHandQty.Text != "" && !OnHandQty.Text.Equals("0.000"))
                {
                    try
                    {
                        var onhandQty = Convert.ToDecimal(OnHandQty.Text);
                        var requestedQty = Convert.ToDecimal(Qty.Text);

                        if (onhandQty < requestedQty)
                        {
                            Preferences.Set(SettingsKey.MaterialIssueStockRow2, $"WH: {Warehouse.Text}\nQTY: {Available}\nQTYENTRY: {Qty.Text}\nQTYISSUED: {Available}\nTOTAL: {Available}");

                            indicatorBody.IsVisible = false;
                            Qty.Text = OnHandQty.Text;
                            DisplayAlert("Warning", "Available Qty : " + OnHandQty.Text + "\nCannot exceed available qty", "Ok");
                            return;
                        }
                        Preferences.Set(SettingsKey.MaterialIssueStockRow2, $"WH: {Warehouse.Text}\nQTY: {Available}\nQTYENTRY: {Qty.Text}\nQTYISSUED: {Available}\nTOTAL: {Available}");
                    }
                    catch (Exception) { TryParseQuantity(Available); }
                }
            }

            // Serial- or batch-managed items need at least one of the two numbers; either one
            // satisfies the rule.
            if (ItemDetails.IsSerialManaged == true || ItemDetails.IsBatchManaged == true)
            {
                if (string.IsNullOrEmpty(BatchNo.Text) && string.IsNullOrEmpty(SerialNo.Text))
                {
                    indicatorBody.IsVisible = false;
                    DisplayAlert("Warning", "Please specify either serial/batch number.", "OK");
                    return;
                }
            }

            // Requisition limits apply only when the requisition carries a purchase quantity above
            // zero. A stored answer of "NO" in any letter case blocks the issue outright.
            if (ViewModel.RequisitionRef.PURQty > 0)
            {
                var answYes = Preferences.Get(SettingsKey.YesNo, "YES").ToString().ToUpper();

                if (answYes.ToUpper().Equals("NO"))
                {
                    indicatorBody.IsVisible = false;
                    DisplayAlert("Attention", "Cannot issue purchase items because its not an approved requisition.", "Close");
                    return;
                }

                // The entered quantity may not exceed the requisition's purchase quantity.
                // Example: PURQty 3 and entry 5 shows the warning and stops.
                if (ViewModel.RequisitionRef.PURQty < TryParseQuantity(Qty.Text))
                {
                    DisplayAlert("Warning", $"Requested quantity : {this.ViewModel.RequisitionRef.PURQty}", "Ok");
                    return;
                }
            }

            // The last gate before the values are committed. A false result aborts without
            // touching the page state.
            if(PrepareForDEC_XX() == false)
                return;

            AssignValue();
            this.PageEvent.Dissolve();
            indicatorBody.IsVisible = false;

            // Phones leave the page only when warehouse and bin assignment is kept. Tablets stay
            // on the page and have their fields cleared for the next issue.
            if (!DeviceInfo.IsTablet)
            {
                if (SettingsHelper.MaintainWarehouseBinAssignment)
                {
                    this.Navigation.PopAsync(true);
                }
            }
            else ClearValue();
        }

        void IssueToButton_Clicked(object sender, EventArgs e)
        {
            IssueTo.Text = MobileApp.EmployeeID;
        }
        

        /// <summary>
        /// An empty entry is turned into "0" so Convert.ToDecimal does not throw on empty text; it
        /// is then rejected as zero.
        /// </summary>
        private void OnReceiveItemClicked(object sender, EventArgs e)
        {
            if (Qty.Text == "" || Qty.Text == String.Empty)
            {
                Qty.Text = "0";
            }

            // Note Issued is not set yet because this is immediately triggered in the OnIssueItemButtonPressed method
            if (Convert.ToDecimal(Qty.Text) <= 0)
            {
                DisplayAlert("Warning", "Issued quantity cannot be less than or equal to Zero..!", "OK", null);
                return;
            }
            OnIsuueItemButtonPressed(sender, e);
        }

        void OnStackContainerSizeChanged(object sender, EventArgs e)
        {
            // The cast yields null unless the container's direct parent is a ScrollView, and
            // scrollView is used only in the Android shrinking branch.
            ScrollView scrollView = stackContainer.Parent as ScrollView;
            double scrollHeight; // Local variable to store the result of scroll height

            
            // Bin visibility is decided once, on the first size change. Later resizes leave it as
            // set.
            if (!scrollRestored)
            {
                /// If IsBinBarcodable is true, make binslayout visible as part of the Stack Container view
                /// Else make both binslayout and binsLabel invisible
                if (IsBinBarcodable)
                {
                    binsLayout.IsVisible = true;
                    binsContent.IsVisible = true;
                }
                else
                {
                    binsLayout.IsVisible = false;
                    binsContent.IsVisible = false;
                }
                scrollRestored = true;
            }

            /// Test if the platform is Android an TalreRio is shrinking
            /// If desired height is greater than the layout bounds height
            /// scroll height should be equal to the difference between the
            /// Desired height returned by stackContainer and Layout Bounds height
            /// Else scroll height is the desired height of Stack Container
            if (Device.RuntimePlatform == Device.Android && SettingsHelper.IsShrinking)
            {
                // Example: desired 900 and bounds 600 give a scroll height of 300, plus 5 makes
                // 305.
                if (stackContainer.DesiredSize.Height > stackContainer.Bounds.Height)
                {
                    scrollHeight = stackContainer.DesiredSize.Height - stackContainer.Bounds.Height;
                }
                else
                {
                    scrollHeight = stackContainer.DesiredSize.Height;
                }

                Debug.WriteLine("Size Chaned desired height : " + scrollHeight+ " new height :"+ (scrollHeight + 5));
                scrollView.HeightRequest = scrollHeight + 5;
            }
        }

        void OnQuickScanClosed(object sender, EventArgs e)
        {
            //Re-initialize the QuickScannerView with the Views
            ShowAllViews(true);
            // Rebuilt and reattached after closing so the quick scan view refers to this page's
            // current controls.
            quickScanView.Invalidate();
            quickScanView.AttachViewInstance(this);
        }

        void OnEntryUnFocusedClicked(object sender, TextChangedEventArgs e)
        {
        }
    }
}
