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
            // The constructor accepts either a ViewModel_Replenish or any other object. A view
            // model is shown directly, while any other argument is treated as a scanned value and
            // handed to ReplenishDetails_DeepLink. Exceptions from either path are caught below,
            // so the page is still created even if it has no binding context.
            try
            {
                // Initializing Database Manager
                databaseManager = BusinessLayer_DatabaseManager.Instance;

                // Initializing page's content
                InitializeComponent();

                // Intializing replenish view model instance
                ViewModel_Replenish replenish = replenishVMObj as ViewModel_Replenish;

                // The `as` cast yields null both for a null argument and for any non-view-model
                // argument, and both go to the deep-link path, which does nothing for null. A new
                // ViewModel_Replenish is built from the listed fields rather than binding the
                // passed object itself. UOM is not among the copied fields here, while QtyToOrder
                // is, which is the reverse of GetRelatedItemDetails.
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
                // Exceptions from InitializeComponent, the header assignment or the deep-link call
                // are handed to the exception manager instead of being rethrown to the code
                // creating the page.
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
            // Sends the quantity text from entryQty to HelperFunctions.UpdateQtyToOrder. Whether
            // the save succeeded is then decided solely from the message string that the helper
            // returns.
            try
            {
                // intializing variable 
                // required to migrate blocking calls to non blocking calls
                String message = String.Empty;

                // The helper returns a message string, not a status flag. Success is detected by
                // comparing it with the translated "General.Msg_ReplenishPutaway" text below, so
                // the helper's success message and that translation must stay identical or the
                // success branch is never taken.
                message = await HelperFunctions.UpdateQtyToOrder( btnReplenish , entryQty.Text, null, false );

                // Writes the helper's message to the debug output only; it does not affect the
                // flow.
                Debug.WriteLine( message );

                // Check of DB saving is successful
                if ( "General.Msg_ReplenishPutaway".Translate().Equals( message ) )
                {
                    // On success, an alert is shown whose message and third argument are the same
                    // translated text. ReceivePutawayPage is then pushed with true, and the scan
                    // post-event flag is cleared. PushAsync is not awaited, so the flag is reset
                    // without waiting for the navigation to finish.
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
                    // Any message other than the success text, such as an error returned by the
                    // helper, is shown in a dialog and the page stays open.
                    UIFunctions_PageDialogsManager.DispalyDialog( message );
                }
            }
            catch( Exception exception )
            {
                // Exceptions from the update or the navigation are shown to the user as their
                // stack-trace text in a dialog. They are not passed to the exception manager that
                // the other methods of this class use.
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
            // Resolves a scanned value into an item and binds it to the page. The method has no
            // await, so it runs to completion synchronously inside the constructor call. It does
            // nothing when uriHost is null or when DatabaseManager.ListItems is null or empty.
            try
            {
                // Declaring database instance
                DatabaseManager databaseInstance = DatabaseManager.Instance;

                ViewModel_Replenish replenish = null;

                // Check for scan barcode navigation
                if ( uriHost != null )
                {
                    // Declared List Item
                    ListViewItem listItem = null;

                    // The scan is processed only when ListItems holds at least one entry.
                    // Otherwise the method ends without showing any message.
                    if ( databaseInstance.ListItems != null && databaseInstance.ListItems.Count > 0 )
                    {
                        // Declared Variable for selected tab
                        String [] selectedTab;

                        // The selected-tab setting is a comma-separated string. A value stored
                        // under "SelectedTab" in Application.Current.Properties takes precedence
                        // over BusinessLayer_ScanGlobal.Scan_SelectedTabIndexForReplenish. For
                        // example, "2,A10,B20" splits into three entries: the first becomes
                        // viewMode, and the whole array is later used both as a count and as a
                        // list of values checked against the item number.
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
                        // Split always returns at least one element, even for an empty string, so
                        // index 0 exists whenever the source string is non-null.
                        String viewMode = selectedTab [ 0 ];

                        // Parse QR Code - if QR Code is scanned
                        if ( "1".Equals( BusinessLayer_ScanGlobal.Scan_ScanType ) && BusinessLayer_ScanGlobal.Scan_ScanMode.Equals( "BarCode" ) )
                        {
                            // Decoding QR Code
                            String [] qrResult = BusinessLayer_TalreRioQR.DecodeTalreRioQR( uriHost.ToString().Trim() );

                            // The QR code is decoded only when Scan_ScanType is "1" and the scan
                            // mode is "BarCode". If the decoded array has a non-blank first
                            // element, its second element becomes the item number; otherwise the
                            // raw scanned value is kept. The check covers only element 0, so the
                            // decoder must return at least two elements whenever the first is
                            // non-blank, or the index raises an exception handled by the catch
                            // below.
                            if ( qrResult != null && qrResult.Count() > 0 && qrResult [ 0 ].Trim().Length > 0 )
                            {
                                // Assigning to item number
                                itemNumber = qrResult[1];
                            }
                        }

                        // itemNumber starts as the non-null uriHost and can only become null
                        // through qrResult[1]. In that case no lookup, toast or binding happens.
                        if ( itemNumber != null )
                        {
                            // Check if scan mode is quick scan
                            if ( BusinessLayer_ScanGlobal.Scan_ScanMode.Equals( "QuickScan" ) )
                            {
                                // Intializing database query
                                String query = BusinessLayer_QueryManager.GetReplenishmentList_Query( true, false, true, true );
                                // The quick-scan branch loads the current replenishment list using
                                // the same query flags as ItemNumberScanFunctionality. The list is
                                // used for the count and selection checks that follow.
                                List<ViewModel_Replenish> replenishList = databaseInstance.GetQuickscanReplenish( query );

                                // Avoiding duplicate scan barcode dialog
                                if ( QuickScan.QuickScanData.Count > 1 )
                                {
                                    // When QuickScan.QuickScanData holds two or more entries, the
                                    // value at index 1 replaces the scanned or decoded item
                                    // number. For example, with two entries, the second entry's
                                    // QuickScanValue is the one that gets looked up.
                                    itemNumber = QuickScan.QuickScanData[1].QuickScanValue;
                                }

                                // A null or empty replenishment list ends quick-scan handling
                                // without any message.
                                if ( replenishList != null && replenishList.Count() > 0 )
                                {
                                    // Checks for selection limit and duplicate scan
                                    if ( selectedTab.Length >= replenishList.Count && 
                                        !selectedTab.Contains( itemNumber.ToString() ) &&
                                        replenishList.Count > 1 )
                                    {
                                        // This runs only when the selected tabs number at least as
                                        // many as the list entries, the item is not among the
                                        // selected tabs, and the list has more than one entry. For
                                        // example, with 3 list entries, tabs "A,B,C" and item "D",
                                        // this branch is taken. With a single list entry, this
                                        // branch is never taken.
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
                                                // When the item already has data in any bin, a toast
                                                // is shown and the method stops either way. If the
                                                // selected tabs outnumber the list entries,
                                                // AddItemToScanModeList is set first. For example, 4
                                                // tabs and 3 list entries set the flag, while 3 tabs
                                                // and 3 entries do not.
                                                if ( selectedTab.Length <= replenishList.Count )
                                                {
                                                    UIFunctions_ToastManager.DisplayToast( "General.ItemNotSelected".Translate() );
                                                    return;
                                                }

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
                                                // Only the first bin-details row supplies the bin
                                                // and UOM. If the query returns no rows, the method
                                                // ends without binding or showing a message.
                                                uom = itemBrowserFilter[0].UOM;

                                                // Initializing function
                                                GetRelatedItemDetails( itemBrowser, binNo, uom, viewMode );
                                            }
                                        }
                                        else
                                        {
                                            // The translated text is used as a format string with
                                            // the item number as its only argument. The text must
                                            // not reference any placeholder above {0}, or
                                            // String.Format throws and the catch below handles the
                                            // exception.
                                            String msg = String.Format( "General.Msg_ItemScanNotFound".Translate(), itemNumber );

                                            // Displaying toast
                                            UIFunctions_ToastManager.DisplayToast( msg );
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Every scan mode other than "QuickScan", including "BarCode",
                                // goes straight to the item lookup with the possibly QR-decoded
                                // item number.
                                ItemNumberScanFunctionality( itemNumber, viewMode );
                            }
                        }
                    }
                }
            }
            catch ( Exception exception )
            {
                // Exceptions from the lookups, the decoding or the binding are handled here, so
                // they never propagate to the constructor's own catch.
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
            // Runs the lookup chain for a single item: it checks that the item exists, rejects it
            // if it already has data in any bin, takes the first bin-details row, rejects
            // duplicates already in the replenishment list, and then binds the item. The list
            // loaded here is used only for the duplicate check further down.
            List<ViewModel_Replenish> replenishList = DatabaseManager.Instance.GetQuickscanReplenish( query );

            // Retrieve item browser data
            query = BusinessLayer_QueryManager.GetItemBrowserItemIDRelatedQuery( itemNumber.ToString().Trim() );
            // Item browser rows for this item id; an empty or null result leads to the "item not
            // found" toast in the else branch.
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
                    // An item that already has data in any bin is rejected with a toast and the
                    // binding is left unchanged. Unlike the quick-scan branch, no scan-global flag
                    // is set here.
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
                    // The duplicate check below compares each list entry's ItemId with the
                    // untrimmed itemNumber object, whereas the queries above use the trimmed text.
                    // Surrounding spaces in a scan can therefore let a duplicate through this
                    // check.
                    String binNo = itemBrowserFilter[0].BinNo;

                    //Check for duplicity and not navigate
                    if ( replenishList.Count >= 1 && replenishList.Any(replenish => replenish.ItemId.Equals(itemNumber)))
                    {
                        //displaying alertBox 
                        BusinessLayer_AlertManager.Instance.ShowAlertAndNavigate( 
                                                            AppDefaultString.STR_WARNING,
                                                            "General.Msg_DuplicateReplenishItem".Translate().UpperCaseFirstLetter(),
                                                            AppDefaultString.STR_OK);
                        
                        // After the duplicate alert, ScanDuplicateProduct is set and the scan
                        // post-event flag is cleared. The page is then popped, but only when
                        // Navigation is not null.
                        BusinessLayer_ScanGlobal.ScanDuplicateProduct = true;
                        BusinessLayer_ScanGlobal.IsPostEventForScan = false;

                        // Safe Guarding against exception
                        if ( Navigation != null )
                        {
                            // Navigation back to prev page
                            Navigation.PopAsync();
                        }

                        // Returning here keeps the duplicate item from being bound to the page.
                        return;
                    }

                    // Initializing function
                    GetRelatedItemDetails( itemBrowser, binNo, uom, viewMode );
                }
            }
            else
            {
                // Shown when no item browser row matches the item number. The format string has
                // the same {0} placeholder requirement as in the quick-scan branch.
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
            // Replaces the page's BindingContext with a new view model built from the first item
            // browser record, plus the bin and UOM chosen by the caller. QtyToOrder is not set, so
            // it keeps the view model's default value. When the list is null or empty, or its
            // first element is null, the existing binding is left as it was.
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
                // Exceptions raised while building the view model are handed to the exception
                // manager, and the previous BindingContext stays in place.
                BusinessLayer_ExceptionManager.Handle(e);
            }
        }
    }
}
