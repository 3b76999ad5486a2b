/*
 Purpose: Page for displaying Replenish Details page
 */
#region Namespace
using talrerio.im.Helpers;
using talrerio.im.Models;
using talrerio.im.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;
#endregion

namespace talrerio.im
{
    public partial class ReplenishDetails : BasePage
    {
        // Variable Declaration
        BusinessLayer_DatabaseManager databaseManager;
        QuickScan quickscan;

        // Page's controls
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
        private Entry entryQty;
        private Button btnReplenish;
        private Button detailsButton;
        private Button moreDetailsButton;
        private Controls.QuickScanView quickScanView;

        // Initializing Constructor
        public ReplenishDetails()
        {
            // Intializing Database Manager
            databaseManager = BusinessLayer_DatabaseManager.Instance;

            // Intializing page's content
            InitializeComponent();
        }

        /// <summary>
        /// Initializing page's binding
        /// </summary>
        /// <param name="replenishVMObj"></param>
        public ReplenishDetails(object replenishVMObj)
        {
            try
            {
                // Initializing Database Manager
                databaseManager = BusinessLayer_DatabaseManager.Instance;

                // Initializing page's content
                InitializeComponent();

                // Intializing replenish view model instance
                ViewModel_Replenish replenish = replenishVMObj as ViewModel_Replenish;

                // A ViewModel_Replenish argument is copied field by field into a new binding
                // context; any other value, including null, is treated as a scanned code and
                // routed to the deep-link lookup.
                if ( replenish != null )
                {
                    // Intitalizing Page's Header Text
                    pageHeader.headerName = replenish.FriendlyName;

                    // Declaring binding context with view model class
                    BindingContext = new ViewModel_Replenish
                    {
                        ReplenishID = replenish.ReplenishID,
                        ItemId = replenish.ItemId,
                        ItemShortDesc = replenish.ItemShortDesc,
                        ItemLongDesc = replenish.ItemLongDesc,
                        ItemImage = replenish.ItemImage,
                        PreferredSupplier = replenish.PreferredSupplier,
                        Min = replenish.Min,
                        Max = replenish.Max,
                        PurchaseUom = replenish.PurchaseUom,
                        PurchaseMin = replenish.PurchaseMin,
                        PurchaseMult = replenish.PurchaseMult,
                        QtyToOrder = replenish.QtyToOrder,
                        DestBinNo = replenish.DestBinNo
                    };
                }
                else
                {
                    // Introducing Deep Link Scenario
                    ReplenishDetails_DeepLink(replenishVMObj);
                }
            }
            catch ( Exception exception )
            {
                // Errors from layout building or binding are passed to the shared handler, so the
                // constructor still returns a page, possibly with no binding context.
                BusinessLayer_ExceptionManager.Handle( exception );
                return;
            }
        }

        /// <summary>
        /// Event handler declaration for Replenish button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        async void OnReplenishBtnPressed( Object sender, EventArgs args )
        {
            try
            {
                // intializing variable 
                // required to migrate blocking calls to non blocking calls
                String message = String.Empty;

                // The returned message decides the outcome: only the translated "replenish
                // putaway" text counts as success, and any other text is shown as an error dialog.
                message = await HelperFunctions.UpdateQtyToOrder( btnReplenish , entryQty.Text, null, false );

                Debug.WriteLine( message );

                // Check of DB saving is successful
                if ( "General.Msg_ReplenishPutaway".Translate().Equals( message ) )
                {
                    // The alert is shown and the push to the putaway page follows without awaiting
                    // either, so both start from this handler in that order.
                    BusinessLayer_AlertManager.Instance.ShowAlertAndNavigate( 
                                                        Translation_AlertTitle.ALERT_REMOVING_FROM_REPLENISHMENT_LIST,
                                                        message,
                                                        "General.Msg_ReplenishPutaway".Translate() );

                    // Navigate to receive putaway Page
                    Navigation.PushAsync( new ReceivePutawayPage( true ) );

                    //Make post event OFF
                    BusinessLayer_ScanGlobal.IsPostEventForScan = false;
                }
                else
                {
                    // Any message other than the success text, including an empty one, is shown to
                    // the user unchanged.
                    UIFunctions_PageDialogsManager.DispalyDialog( message );
                }
            }
            catch( Exception exception )
            {
                // Shows the stack trace rather than the exception message; a null trace gives an
                // empty dialog.
                UIFunctions_PageDialogsManager.DispalyDialog( exception.StackTrace );
                return;
            }
        }

        /// <summary>
        /// Function to handle deep Link Scenario
        /// </summary>
        /// <param name="uriHost"></param>
        async void ReplenishDetails_DeepLink( object uriHost )
        {
            try
            {
                // Declaring database instance
                DatabaseManager databaseInstance = DatabaseManager.Instance;

                // Stays null on every path; the page binding is set later only through
                // GetRelatedItemDetails.
                ViewModel_Replenish replenish = null;

                // Check for scan barcode navigation
                if ( uriHost != null )
                {
                    // Declared List Item
                    ListViewItem listItem = null;

                    // With no list items loaded, the scan is ignored and the page keeps no binding
                    // context.
                    if ( databaseInstance.ListItems != null && databaseInstance.ListItems.Count > 0 )
                    {
                        // Declared Variable for selected tab
                        String [] selectedTab;

                        // The stored "SelectedTab" application property takes precedence over the
                        // scan-global default; both are comma-separated lists whose first entry is
                        // used as the view mode.
                        if ( Application.Current.Properties.ContainsKey( "SelectedTab" ) )
                        {
                            // intializing variable 
                            // required to migrate blocking calls to non blocking 
                            Object result = Application.Current.Properties [ "SelectedTab" ];

                            // Parsing value from application properties
                            selectedTab = result.ToString().Split( ',' );
                        }
                        else
                        {
                            // Parsing value from application properties
                            selectedTab = BusinessLayer_ScanGlobal.Scan_SelectedTabIndexForReplenish.Split( ',' );
                        }

                        // Declared variable for binNo and viewMode
                        Object itemNumber = uriHost;
                        String uom;
                        String binNo;
                        // Split always returns at least one element, so index 0 exists even for an
                        // empty string.
                        String viewMode = selectedTab [ 0 ];

                        // Parse QR Code - if QR Code is scanned
                        if ( "1".Equals( BusinessLayer_ScanGlobal.Scan_ScanType ) && BusinessLayer_ScanGlobal.Scan_ScanMode.Equals( "BarCode" ) )
                        {
                            // Decoding QR Code
                            String [] qrResult = BusinessLayer_TalreRioQR.DecodeTalreRioQR( uriHost.ToString().Trim() );

                            // Only the first decoded field is checked for content, yet the item
                            // number is read from index 1; when the first field is blank, the raw
                            // scanned text stays as the item number.
                            if ( qrResult != null && qrResult.Count() > 0 && qrResult [ 0 ].Trim().Length > 0 )
                            {
                                // Assigning to item number
                                itemNumber = qrResult[1];
                            }
                        }

                        // The QR branch can assign null from the decoded array, so this check
                        // stops the lookups from running on a null item number.
                        if ( itemNumber != null )
                        {
                            // Check if scan mode is quick scan
                            if ( BusinessLayer_ScanGlobal.Scan_ScanMode.Equals( "QuickScan" ) )
                            {
                                // Intializing database query
                                String query = BusinessLayer_QueryManager.GetReplenishmentList_Query( true, false, true, true );
                                // Loads the current replenishment rows so the scanned code can be
                                // checked against what is already listed.
                                List<ViewModel_Replenish> replenishList = databaseInstance.GetQuickscanReplenish( query );

                                // Avoiding duplicate scan barcode dialog
                                if ( QuickScan.QuickScanData.Count > 1 )
                                {
                                    // With more than one quick-scan entry, the item number is
                                    // replaced by the second entry's value, so the scanned text
                                    // passed in is ignored from then on.
                                    itemNumber = QuickScan.QuickScanData[1].QuickScanValue;
                                }

                                // An empty or null replenishment list means no lookup and no
                                // toast, so the quick scan does nothing visible.
                                if ( replenishList != null && replenishList.Count() > 0 )
                                {
                                    // Checks for selection limit and duplicate scan
                                    if ( selectedTab.Length >= replenishList.Count && 
                                        !selectedTab.Contains( itemNumber.ToString() ) &&
                                        replenishList.Count > 1 )
                                    {
                                        ItemNumberScanFunctionality( itemNumber, viewMode );
                                    }
                                    else
                                    {
                                        // Retrieve item browser data
                                        query = BusinessLayer_QueryManager.GetItemBrowserItemIDRelatedQuery( itemNumber.ToString().Trim() );

                                        // Intiailizing database instance
                                        List<ItemBrowser> itemBrowser = databaseInstance.GetItemBrowserItemIdRelatedData( query );

                                        // Check if item browser data is valid
                                        if ( itemBrowser != null && itemBrowser.Count() > 0 )
                                        {
                                            // Retrieve item bin data
                                            query = BusinessLayer_QueryManager.GetItemBrowserItemRelated_AnyBinData_Query( itemNumber.ToString().Trim() );

                                            // Intiailizing database instance
                                            List<ItemBrowser> itemBrowserExist = databaseInstance.GetItemBrowser( query );

                                            // Check if item browser item bin data is valid
                                            if ( itemBrowserExist != null && itemBrowserExist.Count() > 0 )
                                            {
                                                // Both branches show the same "item not selected"
                                                // toast and return; the only difference is that this
                                                // one skips setting AddItemToScanModeList.
                                                if ( selectedTab.Length <= replenishList.Count )
                                                {
                                                    UIFunctions_ToastManager.DisplayToast( "General.ItemNotSelected".Translate() );
                                                    return;
                                                }

                                                // Flag read elsewhere to add the scanned item to the
                                                // scan-mode list; it is set only when there are more
                                                // selected tabs than replenish rows.
                                                BusinessLayer_ScanGlobal.AddItemToScanModeList = true;

                                                UIFunctions_ToastManager.DisplayToast( "General.ItemNotSelected".Translate() );
                                                return;
                                            }

                                            // Intializing database query
                                            query = BusinessLayer_QueryManager.GetItemBinDetailsQuery( itemNumber.ToString().Trim() );

                                            // Intiailizing database instance
                                            List<ItemBrowser> itemBrowserFilter = databaseInstance.GetItemBrowserItemRelatedData( query );

                                            // Check for null condition
                                            if ( itemBrowserFilter != null && itemBrowserFilter.Count() > 0 && itemBrowserFilter[0] != null )
                                            {
                                                // Assigning UOM and binNo values
                                                binNo = itemBrowserFilter[0].BinNo;
                                                // Only the first bin-detail row is used; extra bins
                                                // for the same item are ignored.
                                                uom = itemBrowserFilter[0].UOM;

                                                // Initializing function
                                                GetRelatedItemDetails( itemBrowser, binNo, uom, viewMode );
                                            }
                                        }
                                        else
                                        {
                                            // The format string is expected to hold a {0}
                                            // placeholder for the scanned item number.
                                            String msg = String.Format( "General.Msg_ItemScanNotFound".Translate(), itemNumber );

                                            // Displaying toast
                                            UIFunctions_ToastManager.DisplayToast( msg );
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Scans outside quick-scan mode always take the item-number path,
                                // which also checks for duplicates.
                                ItemNumberScanFunctionality( itemNumber, viewMode );
                            }
                        }
                    }
                }
            }
            catch ( Exception exception )
            {
                // Because this method is async void, exceptions must be caught here; otherwise
                // they would escape to the synchronization context.
                BusinessLayer_ExceptionManager.Handle( exception );
                return;
            }
        }

        /// <summary>
        /// Method to handle Item Number Scan Functionality
        /// </summary>
        /// <param name="itemNumber"></param>
        /// <param name="viewMode"></param>
        private void ItemNumberScanFunctionality( object itemNumber, string viewMode )
        {
            // Intializing database query
            String query = BusinessLayer_QueryManager.GetReplenishmentList_Query( true, false, true, true );
            // Read before the item lookup so the duplicate check below can compare against the
            // current list.
            List<ViewModel_Replenish> replenishList = DatabaseManager.Instance.GetQuickscanReplenish( query );

            // Retrieve item browser data
            query = BusinessLayer_QueryManager.GetItemBrowserItemIDRelatedQuery( itemNumber.ToString().Trim() );
            // An empty result means the code matches no known item, and the not-found toast is
            // shown.
            List<ItemBrowser> itemBrowser = DatabaseManager.Instance.GetItemBrowserItemIdRelatedData( query );

            // Check if item browser data is valid
            if ( itemBrowser != null && itemBrowser.Count() > 0 )
            {
                // Retrieve item bin data
                query = BusinessLayer_QueryManager.GetItemBrowserItemRelated_AnyBinData_Query( itemNumber.ToString().Trim() );

                // Intiailizing database instance
                List<ItemBrowser> itemBrowserExist = DatabaseManager.Instance.GetItemBrowser( query );

                // Check if item browser item bin data is valid
                if ( itemBrowserExist != null && itemBrowserExist.Count() > 0 )
                {
                    // An item that already has bin data is rejected with the "not selected" toast
                    // and never bound to this page.
                    UIFunctions_ToastManager.DisplayToast( "General.ItemNotSelected".Translate() );
                    return;
                }

                // Intializing database query
                query = BusinessLayer_QueryManager.GetItemBinDetailsQuery( itemNumber.ToString().Trim() );

                // Intiailizing database instance
                List<ItemBrowser> itemBrowserFilter = DatabaseManager.Instance.GetItemBrowserItemRelatedData( query );

                // Check for null condition
                if ( itemBrowserFilter != null && itemBrowserFilter.Count() > 0 && itemBrowserFilter[0] != null )
                {
                    // Intializing variable
                    String uom = itemBrowserFilter[0].UOM;
                    // UOM and bin come from the first bin-detail row, not from the item browser
                    // row bound below.
                    String binNo = itemBrowserFilter[0].BinNo;

                    //Check for duplicity and not navigate
                    if ( replenishList.Count >= 1 && replenishList.Any(replenish => replenish.ItemId.Equals(itemNumber)))
                    {
                        //displaying alertBox 
                        BusinessLayer_AlertManager.Instance.ShowAlertAndNavigate( 
                                                            AppDefaultString.STR_WARNING,
                                                            "General.Msg_DuplicateReplenishItem".Translate().UpperCaseFirstLetter(),
                                                            AppDefaultString.STR_OK);
                        
                        // Both scan flags are set before popping the page, so the previous page
                        // sees a duplicate was found and no post event is pending.
                        BusinessLayer_ScanGlobal.ScanDuplicateProduct = true;
                        BusinessLayer_ScanGlobal.IsPostEventForScan = false;

                        // Safe Guarding against exception
                        if ( Navigation != null )
                        {
                            // Navigation back to prev page
                            Navigation.PopAsync();
                        }

                        // Returning here keeps GetRelatedItemDetails from rebinding the page to an
                        // item that is already on the replenishment list.
                        return;
                    }

                    // Initializing function
                    GetRelatedItemDetails( itemBrowser, binNo, uom, viewMode );
                }
            }
            else
            {
                String msg = String.Format( "General.Msg_ItemScanNotFound".Translate(), itemNumber );

                // Displaying toast
                UIFunctions_ToastManager.DisplayToast( msg );
            }
        }

        /// <summary>
        /// Method to retrieve related item data based on quied condition
        /// </summary>
        /// <param name="itemBrowser"></param>
        /// <param name="binNo"></param>
        /// <param name="uom"></param>
        /// <param name="viewMode"></param>
        void GetRelatedItemDetails( List<ItemBrowser> itemBrowser, String binNo, String uom, String viewMode )
        {
            // Only the first item-browser row is bound; QtyToOrder is left unset, so the entry
            // starts empty.
            try
            {
                // Check for null condition
                if ( itemBrowser != null && itemBrowser.Count() > 0 && itemBrowser [ 0 ] != null )
                {
                    // Declaring binding context with view model class
                    BindingContext = new ViewModel_Replenish
                    {
                        ReplenishID = itemBrowser [ 0 ].ID,
                        ItemId = itemBrowser [ 0 ].ItemId,
                        ItemShortDesc = itemBrowser [ 0 ].ItemShortDesc,
                        ItemLongDesc = itemBrowser [ 0 ].ItemLongDesc,
                        ItemImage = itemBrowser [ 0 ].ItemImage,
                        PreferredSupplier = itemBrowser [ 0 ].PrefSupplier,
                        Min = itemBrowser [ 0 ].Min,
                        Max = itemBrowser [ 0 ].Max,
                        PurchaseUom = itemBrowser [ 0 ].PurchaseUom,
                        PurchaseMin = itemBrowser [ 0 ].PurchaseMin,
                        PurchaseMult = itemBrowser [ 0 ].PurchaseMult,
                        UOM = uom,
                        DestBinNo = binNo
                    };
                }
            }
            catch (Exception e)
            {
                // Binding errors are logged by the shared handler, and the previous binding
                // context remains.
                BusinessLayer_ExceptionManager.Handle(e);
            }
        }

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
            detailsView.Children.Add( scrollView );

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
            detailsView.Children.Add( footerFrame );

            parentContainer.Children.Add( detailsView );
            mainStack.Children.Add( parentContainer );
            rootLayout.Children.Add( mainStack );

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
            rootLayout.Children.Add( detailsButton );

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
            rootLayout.Children.Add( moreDetailsButton );

            // Quick scan overlay
            quickScanView = new Controls.QuickScanView
            {
                AutomationId = "QuickScanView",
                IsVisible = false,
                BackgroundColor = Color.Transparent
            };
            rootLayout.Children.Add( quickScanView );

            SetValue( BasePage.MainContentProperty, rootLayout );
        }

        /// <summary>
        /// Creates a label and value row bound to the view model
        /// </summary>
        Controls.LabelValueField CreateLabelValueField( String automationId, String labelKey, String bindingPath )
        {
            // The label text is translated once when the row is built, so a later language change
            // will not update it.
            Controls.LabelValueField field = new Controls.LabelValueField
            {
                AutomationId = automationId,
                LabelText = TranslateText( labelKey )
            };
            // The binding path must match a ViewModel_Replenish property name, or the value stays
            // blank without any error.
            field.SetBinding( Controls.LabelValueField.ValueTextProperty, bindingPath );
            return field;
        }

        /// <summary>
        /// Retrieves the translated text for a resource key
        /// </summary>
        String TranslateText( String key )
        {
            // ProvideValue gets a null service provider, so this relies on TranslateExtension
            // using only its Text key.
            return ( String ) ( ( Xamarin.Forms.Xaml.IMarkupExtension ) new TranslateExtension { Text = key } ).ProvideValue( null );
        }
    }
}
