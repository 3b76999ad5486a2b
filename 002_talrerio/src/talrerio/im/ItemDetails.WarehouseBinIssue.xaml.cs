/*
 * The ItemDetails page lets a user enter a quantity, warehouse, bin, batch or serial for an item
 * and issue it, with its views bound to an ItemDetailsPageEvent view model. Two constructors start
 * from a page event, and one of them also turns off the issue controls when the page is opened via
 * an AFE request. A third constructor first fills serial and batch data from an item number. The
 * issue handler runs its checks in a fixed order and stops with an alert at the first failure;
 * only when all pass do AssignValue and PageEvent.Dissolve run. Layout handlers switch between the
 * quick-scan view and the detail buttons, and resize the scroll area on shrinking Android devices.
 */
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
        /// <summary>
        /// Set by every constructor and used as the binding context; the issue handler reads its
        /// RequisitionRef.
        /// </summary>
        ItemDetailsPageEvent ViewModel;

        public ItemDetails(ItemDetailsPageEvent PageEvent)
        {
            InitializeComponent();
            Title = "LBL_ITEM_DETAIL".Translate();
            // Removing the handler before adding it keeps OnQuickScanClosed attached exactly once,
            // even if it was already subscribed.
            quickScanView.CloseActivityIndicator -= OnQuickScanClosed;
            quickScanView.CloseActivityIndicator += OnQuickScanClosed;
            // Each constructor overwrites instance with the page being built.
            instance = this;
            indicatorBody.IsVisible = false;
            this.ViewModel = PageEvent;
            this.BindingContext = ViewModel;
            OnSizeAllocated(Width, Height);
            pageHeader.SetTitle("ITEM DETAILS");

            // The issue-to button starts hidden and is shown, along with its layout, only when
            // mobile delivery is turned off.
            IssueToButton.IsVisible = false;  //FALSE

            if (!SettingsHelper.UseMobileForDelivery)
            { 
                IssueToButton.IsVisible = true;
                issueToLayout.IsVisible = true;
            }

            // Runs only after the issue-to visibility has been decided.
            HandleButtonVisibility();

            // An AnchorX of 0 makes the two buttons scale and rotate around their left edges.
            moreDetailsButton.AnchorX = 0;
            detailsButton.AnchorX = 0;
        }

        bool _isOpenViaAFERequest = false;
        /// <summary>
        /// Chains to the first constructor so all of its setup runs first, then hides and disables
        /// the issue-to button whatever UseMobileForDelivery decided.
        /// </summary>
        public ItemDetails(ItemDetailsPageEvent PageEvent, bool isOpenViaAFERequest) : this(PageEvent)
        {
            // Must be set before DisableControlForAFESupply is called, because that method returns
            // early while this flag is false.
            _isOpenViaAFERequest = isOpenViaAFERequest;
            IssueToButton.IsVisible = false;
            IssueToButton.IsEnabled = false;
            DisableControlForAFESupply(IssueTo);
        }

        /// <summary>
        /// Only when the page was opened via an AFE request, hides the given view, the issue button
        /// and the notes container.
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
        /// Does not chain to the other constructors and does not subscribe to
        /// CloseActivityIndicator. The preference and default UOM are read before
        /// InitializeComponent, and the serial and batch data are filled before the binding context
        /// is set.
        /// </summary>
        public ItemDetails(string itemNo, string Batch, string Serial, ItemDetailsPageEvent pageEvent)
        {
            // Defaults to true when no value has been stored.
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
            // For example, a page width of 400 gives a button width of 165.
            detailsButton.WidthRequest = Width / 2 - 35;
        }

        void OnQtyEntryComplete(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Returning true swallows the hardware back press, so the page leaves only through Back or
        /// the issue handler.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Acts only when the sender is an ItemDetails and the quantity is zero or less. Text that
        /// fails to parse leaves the quantity at 0, so it also counts. IssueTo is cleared before
        /// AssignValue and Dissolve run.
        /// </summary>
        void OnFigure(object sender, EventArgs e)
        {
            if (sender is ItemDetails)
            {
                decimal quantity = 0;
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

        /// <summary>
        /// ExpirationDate is reset to now unless the item comes from an exchange. With a barcode
        /// scanner, a non-empty warehouse is remembered in LastWarehouse before the quantity check,
        /// so it is kept even when that check fails.
        /// </summary>
        async Task Back(object sender, EventArgs e)
        {
            if(ItemDetails.IsFromExchange == false)
                ExpirationDate = DateTime.Now;

            if (SettingsHelper.UseBarcodeScanner)
            {
                if (!string.IsNullOrEmpty(Warehouse.Text)) 
                    LastWarehouse = Warehouse.Text;
            }

            // A missing or non-positive quantity returns before Cleanup, so the user's entries
            // stay in place.
            if(TryParseQuantity(Qty.Text) <= 0)
            {
                await DisplayAlert("Warning", "Please specify the quantity", "Ok");
                return;
            }

            /* Cleanup */
            Cleanup();

            indicatorBody.IsVisible = false;
            // The page is popped only when the sender is an ItemDetails.
            if(sender is ItemDetails)
                await this.Navigation.PopAsync(true);
        }

        void OnMoreDetails(object sender, EventArgs e)
        {
            // Does the same as OnShowDetails: both flip ShowMoreDetails.
            ShowAllViews(!ShowMoreDetails);
        }

        void OnShowDetails(object sender, EventArgs e)
        {
            ShowAllViews(!ShowMoreDetails);
        }

        /// <summary>
        /// When value is false, the quick-scan view shows, detailsButton fades out and gets zero
        /// width, and moreDetailsButton takes the whole row. When value is true, the quick-scan
        /// view hides and the two buttons share the row at width 0.5 each.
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

        /// <summary>
        /// Checks run in this order: quantity, warehouse or bin, on-hand stock, serial or batch,
        /// purchase requisition, then PrepareForDEC_XX. Each failing check shows an alert and
        /// returns before anything is issued.
        /// </summary>
        void OnIsuueItemButtonPressed(object sender, EventArgs e)
        {
            // Validate the values
            if (TryParseQuantity(Qty.Text) <= 0) // Quantity is not valid
            {
                indicatorBody.IsVisible = false;
                DisplayAlert("Warning", "Please specify the quantity", "Ok");
                return;
            }

            if (SettingsHelper.UseMobileForDelivery)
            {
                // Needs a warehouse or a bin code. When a bin code is given for an item that is
                // warehouse-bin-able, a warehouse is also required.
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

            // When IsOnHandPercHired is set, an empty or "0.000" on-hand value resets Qty to
            // Available and rejects the issue. Otherwise, an on-hand value below the request
            // resets Qty to the on-hand value; for example, on-hand 5.000 with a request of 8 sets
            // Qty to 5.000. Each of these paths writes the MaterialIssueStockRow2 summary.
            if(ItemDetails.IsOnHandPercHired)
            {
                if (OnHandQty.Text == "" || OnHandQty.Text == "0.000")
                {
                    var entryQty = Convert.ToDecimal(Qty.Text);

                    Preferences.Set(SettingsKey.MaterialIssueStockRow2, $"WH: {Warehouse.Text}\nQTY: {Available}\nQTYENTRY: {Qty.Text}\nQTYISSUED: {Available}\nTOTAL: {Available}");

                    indicatorBody.IsVisible = false;
                    Qty.Text = Available;
                    DisplayAlert("Warning", "Available Qty : " + Available + "\nCannot exceed available qty", "Ok");
                    return;
                }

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

            // An item managed by serial or batch needs at least one of the two numbers.
            if (ItemDetails.IsSerialManaged == true || ItemDetails.IsBatchManaged == true)
            {
                if (string.IsNullOrEmpty(BatchNo.Text) && string.IsNullOrEmpty(SerialNo.Text))
                {
                    indicatorBody.IsVisible = false;
                    DisplayAlert("Warning", "Please specify either serial/batch number.", "OK");
                    return;
                }
            }

            // Applies to purchase items. A stored YesNo answer of "NO" (any case, default "YES")
            // blocks the issue, and so does a request above PURQty; for example, PURQty 3 with Qty
            // 4 is rejected.
            if (ViewModel.RequisitionRef.PURQty > 0)
            {
                var answYes = Preferences.Get(SettingsKey.YesNo, "YES").ToString().ToUpper();

                if (answYes.ToUpper().Equals("NO"))
                {
                    indicatorBody.IsVisible = false;
                    DisplayAlert("Attention", "Cannot issue purchase items because its not an approved requisition.", "Close");
                    return;
                }

                if (ViewModel.RequisitionRef.PURQty < TryParseQuantity(Qty.Text))
                {
                    DisplayAlert("Warning", $"Requested quantity : {this.ViewModel.RequisitionRef.PURQty}", "Ok");
                    return;
                }
            }

            // When PrepareForDEC_XX returns false, the handler stops here without an alert of its
            // own.
            if(PrepareForDEC_XX() == false)
                return;

            AssignValue();
            this.PageEvent.Dissolve();
            indicatorBody.IsVisible = false;

            // On a phone, the page is popped only when MaintainWarehouseBinAssignment is on, and
            // the pop is not awaited. On a tablet, the page stays open and ClearValue runs.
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
            // Fills the issue-to field with the current MobileApp.EmployeeID.
            IssueTo.Text = MobileApp.EmployeeID;
        }
        

        private void OnReceiveItemClicked(object sender, EventArgs e)
        {
            if (Qty.Text == "" || Qty.Text == String.Empty)
            {
                // An empty quantity becomes "0", so Convert.ToDecimal gets a number and the check
                // below rejects it.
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
            // The result is null if the container's parent is not a ScrollView.
            ScrollView scrollView = stackContainer.Parent as ScrollView;
            double scrollHeight; // Local variable to store the result of scroll height

            
            // The bin views' visibility is set from IsBinBarcodable only on the first size change,
            // because scrollRestored blocks any repeat.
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
                // For example, a desired height of 900 against bounds of 600 gives 300, so the
                // HeightRequest becomes 305. If the desired height fits within the bounds, the
                // desired height itself plus 5 is used.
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

        /// <summary>
        /// When the quick scan closes, the details view is restored, then the scan view is
        /// invalidated and reattached to this page so it can be used again.
        /// </summary>
        void OnQuickScanClosed(object sender, EventArgs e)
        {
            //Re-initialize the QuickScannerView with the Views
            ShowAllViews(true);
            quickScanView.Invalidate();
            quickScanView.AttachViewInstance(this);
        }

        void OnEntryUnFocusedClicked(object sender, TextChangedEventArgs e)
        {
        }
    }
}
