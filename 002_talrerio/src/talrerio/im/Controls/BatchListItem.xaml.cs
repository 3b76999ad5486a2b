/*
 * A row view for one item in a batch list, built in one of two modes picked from the
 * configuration's TransactionType. For recent transactions it is a read-only row filled from a
 * TransactionItem. Otherwise it is an editable row filled from a BatchItem. In the editable mode,
 * typing writes batchItem.Qty at once. On unfocus, a changed quantity rescales bundle component
 * quantities in the configuration's batch items from their defaults, and asks first when the
 * stored components no longer match defaults times the old quantity. Focus handlers set
 * shouldDisableParent on the owning ViewBatchPage, and both tap handlers check it before pushing
 * an ItemDetails page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using QuasaLio;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchListItem : ContentView
    {
        /// <summary>
        /// Last committed quantity text, used as the baseline in OnEntryUnFocusedClicked to decide
        /// whether the user actually changed the value; set in the constructor, by updateQuantity
        /// and at the end of each unfocus.
        /// </summary>
        string qty;
        /// <summary>
        /// Assigned only in the non-recent branch of the constructor, so in recent-transaction mode
        /// OnRemoveButtonClicked invokes nothing.
        /// </summary>
        EventHandler eventHandler;
        public BatchItem batchItem;
        public TransactionItem TransactionItem;
        public ShortDescExpandableLabel shortDesc;
        readonly talrerio.im.Entity.Configuration _configuration;
        bool isValueUpdatedManually = false;
        /// <summary>
        /// Reset at the start of every unfocus and set when a bundle component no longer matches
        /// its default quantity times the old quantity.
        /// </summary>
        bool ShowPopUp;
        talrerio.im.Utility.Common? _utility = new talrerio.im.Utility.Common();
        /// <summary>
        /// Stays null when the page passed in is not a ViewBatchPage; the focus handlers and the
        /// tap guards then do nothing with the parent flag.
        /// </summary>
        ViewBatchPage? ViewBatchPageRef;
        bool isEntryFocused = false;

        /// <summary>
        /// In recent-transaction mode only transactionItem is used and batchItem and removeEvent
        /// are ignored; in every other mode transactionItem is ignored.
        /// </summary>
        public BatchListItem(BatchItem batchItem, bool isFirstRow, EventHandler removeEvent, BasePage viewBatchRef, TransactionItem? transactionItem = null)
        {
            InitializeComponent();

            // The type test is false for null, so the reference is only kept for a ViewBatchPage.
            if (viewBatchRef != null && viewBatchRef is ViewBatchPage)
            {
                ViewBatchPageRef = (ViewBatchPage?)viewBatchRef;
            }


            _configuration = ConfigurationManager.Instance.Configuration;
            if (_configuration.TransactionType == TransactionType.RecentTransactions)
            {
                TransactionItem = transactionItem;
                if (transactionItem != null)
                {
                    itemIdLabel.Text = transactionItem._ItemNumber;
                    expandableLabel.CustomLabelName.Text = transactionItem._ItemShortDescription;
                    shortDesc = expandableLabel;
                    editQuantiryEntry.Text = Convert.ToString(transactionItem._TransactionQuantity);
                    uomLabel.Text = transactionItem._IssueUOM;
                    SetRecentTransactionAutomationIds(transactionItem);
                    bundle_icon.IsVisible = transactionItem._IsBundleTx;
                    updateBackgroundColorOfItem(isFirstRow);
                    // Recent transactions are history, so the quantity cannot be edited, cleared
                    // or removed.
                    editQuantiryEntry.IsEnabled = false;
                    editQuantiryEntry.IsCrossImageVisible = false;
                    removeButton.IsVisible = false;
                }
                // The recognizer is added even when transactionItem is null; the tap handler
                // checks TransactionItem before doing anything.
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += TapToOpenRecentBundleDetail_Tapped;
                GestureRecognizers.Add(tapGestureRecognizer);
            }
            else
            {
                this.batchItem = batchItem;
                itemIdLabel.Text = batchItem?.Item._Id;
                expandableLabel.CustomLabelName.Text = batchItem?.Item._sDesc;
                shortDesc = expandableLabel;
                editQuantiryEntry.Text = batchItem?.Qty.ToString();
                // Seeded with the same text as the entry so that an unfocus without an edit finds
                // no change and returns early.
                qty = batchItem?.Qty.ToString();
                SetAutomationIds(batchItem);
                // Transfer, issue and return rows show the issue UOM of the item's first location;
                // all other types show the base UOM.
                if (_configuration.TransactionType == TransactionType.CreateTransfer || _configuration.TransactionType == TransactionType.Issue || _configuration.TransactionType == TransactionType.Return)
                {
                    uomLabel.Text = batchItem?.Item?.Locs?.Loc?.FirstOrDefault()?._IssueUOM;
                }
                else
                {
                    uomLabel.Text = batchItem?.Item._BaseUOM;
                }

                // The icon depends only on a Components object being present, not on how many
                // components it holds.
                if (batchItem != null && batchItem.Item != null && batchItem.Item.Components != null)
                {
                    bundle_icon.IsVisible = true;
                }
                else
                {
                    bundle_icon.IsVisible = false;
                }

                eventHandler = removeEvent;
                updateBackgroundColorOfItem(isFirstRow);
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += TapToOpenBundleDetail_Tapped;
                GestureRecognizers.Add(tapGestureRecognizer);
            }
        }

        private void SetAutomationIds(BatchItem batchItem)
        {
            itemIdLabel.AutomationId = $"BatchListItem_itemIdLabel_{batchItem.AutomationIndex}";
            editQuantiryEntry.AutomationId = $"BatchListItem_editQuantity_{batchItem.AutomationIndex}";
            uomLabel.AutomationId = $"BatchListItem_uomLabel_{batchItem.AutomationIndex}";
            bundle_icon.AutomationId = $"BatchListItem_bundle_icon_{batchItem.AutomationIndex}";
            removeButton.AutomationId = $"BatchListItem_removeButton_{batchItem.AutomationIndex}";
            expandableLabel.AutomationId = $"BatchListItem_expandableLabel_{batchItem.AutomationIndex}";
        }

        private void SetRecentTransactionAutomationIds(TransactionItem transactionItem)
        {
            itemIdLabel.AutomationId = $"BatchListItem_itemIdLabel_{transactionItem.AutomationIndex}";
            editQuantiryEntry.AutomationId = $"BatchListItem_editQuantity_{transactionItem.AutomationIndex}";
            uomLabel.AutomationId = $"BatchListItem_uomLabel_{transactionItem.AutomationIndex}";
            bundle_icon.AutomationId = $"BatchListItem_bundle_icon_{transactionItem.AutomationIndex}";
            removeButton.AutomationId = $"BatchListItem_removeButton_{transactionItem.AutomationIndex}";
            expandableLabel.AutomationId = $"BatchListItem_expandableLabel_{transactionItem.AutomationIndex}";
        }

        /// <summary>
        /// The first row gets the darker shade, every other row the lighter one.
        /// </summary>
        public void updateBackgroundColorOfItem(bool isFirstRow)
        {
            if (isFirstRow)
            {
                parentRoot.BackgroundColor = Color.FromHex("#EFEFEF");
            }
            else
            {
                parentRoot.BackgroundColor =  Color.FromHex("#F8F8F8");
            }
        }

        /// <summary>
        /// Setting qty together with the entry makes the new value the baseline, so the next
        /// unfocus does not treat it as a user edit and components are not rescaled.
        /// </summary>
        public void updateQuantity(string qty)
        {
            editQuantiryEntry.Text = qty;
            this.qty = qty;
        }

        /// <summary>
        /// Marks the parent page busy while the quantity is being edited so that row taps are
        /// ignored until unfocus clears the flag.
        /// </summary>
        public async void OnEntryFocusedClicked(object sender, EventArgs e)
        {
            if (ViewBatchPageRef != null)
            {
                ViewBatchPageRef.shouldDisableParent = true;
            }
        }

        public async void OnEntryUnFocusedClicked(object sender, EventArgs e)
        {
            ShowPopUp = false;
            // Both values are compared as integers through ConvertInt, so only a numeric change
            // continues; the parent flag is cleared on this early path too.
            if (_utility.ConvertInt(qty) == _utility.ConvertInt(editQuantiryEntry.Text))
            {
                if (ViewBatchPageRef != null)
                {
                    ViewBatchPageRef.shouldDisableParent = false;
                }
                return;
            }

            if (batchItem != null && batchItem.Item != null && batchItem.Item.Components != null && batchItem.Item.Components != null)
            {
                // The row's entry is looked up in the configuration's batch items by item id, and
                // the component quantities are read and written on that entry.
                int? index = _configuration.BatchItems?.GetBatchItems().FindIndex(x => x.Item._Id == batchItem?.Item._Id);
                if (index >= 0)
                {
                    // This local shadows the batchItem field until the end of the block.
                    var batchItem = _configuration.BatchItems?.GetBatchItems()[index.Value];
                    foreach (var component in batchItem.defaultComponents.Component)
                    {
                        // Expected quantity is default component quantity times the old row
                        // quantity, e.g. default 2 and old quantity 3 give "6"; the check is a
                        // string comparison against the stored value.
                        int valueToAdd = _utility.ConvertInt(component._Qty) * _utility.ConvertInt(qty);
                        string val = valueToAdd.ToString();

                        int counter = batchItem.Item.Components.Component.FindIndex(x => x._Id == component._Id);
                        if (counter >= 0)
                        {
                            if (batchItem.Item.Components.Component[counter]._Qty != val)
                            {
                                ShowPopUp = true;
                                // One mismatched component is enough to require confirmation.
                                break;
                            }
                        }
                    }
                }

                if (ShowPopUp)
                {
                    // Yes rescales the components and stores the new quantity; No leaves the
                    // component quantities as they are.
                    bool answer = await CustomAlertManager.Instance.DisplayAlert(AppResources.ResourceManager.GetString("Confirmupdate"), AppResources.ResourceManager.GetString("confirm_update_Bundle_desc"), AppResources.ResourceManager.GetString("BlockedYes"), AppResources.ResourceManager.GetString("BlockedNo"));
                    if (answer)
                    {
                        if (batchItem != null && batchItem.Item != null && batchItem.Item.Components != null && batchItem.Item.Components != null)
                        {
                            int? bundleIndex = _configuration.BatchItems?.GetBatchItems().FindIndex(x => x.Item._Id == this.batchItem.Item._Id);
                            // A new quantity of zero leaves the component quantities unchanged,
                            // though Qty is still set to 0 below.
                            if (bundleIndex >= 0 && _utility.ConvertInt(editQuantiryEntry.Text) != 0)
                            {
                                var batchItem = _configuration.BatchItems?.GetBatchItems()[bundleIndex.Value];
                                foreach (var item in batchItem.defaultComponents.Component)
                                {
                                    Component? result = batchItem.Item.Components.Component.Where(X => X._Id == item._Id).FirstOrDefault();
                                    if (result != null)
                                    {
                                        // Each component in the defaults is rescaled, e.g. default
                                        // 2 with new quantity 4 becomes "8"; components without a
                                        // matching id are left alone.
                                        result._Qty = (_utility.ConvertInt(item._Qty) * _utility.ConvertInt(editQuantiryEntry.Text)).ToString();
                                    }
                                }
                            }
                        }

                        // Here batchItem is the field again, since the local copy is out of scope.
                        if (batchItem != null)
                        {
                            batchItem.Qty = _utility.ConvertInt(editQuantiryEntry.Text);
                        }
                    }
                    else
                    {
                        // Component quantities are kept; batchItem.Qty is not written here, but
                        // OnTextChanged may already have set it while typing.
                        isValueUpdatedManually = true;
                    }
                    ShowPopUp = false;
                }
                else
                {
                    // No manual component change was found, so components are rescaled without
                    // asking.
                    if (batchItem != null && _utility.ConvertInt(qty) != _utility.ConvertInt(editQuantiryEntry.Text))
                    {
                        int? bundleIndex = _configuration.BatchItems?.GetBatchItems().FindIndex(x => x.Item._Id == this.batchItem.Item._Id);
                        if (bundleIndex >= 0 && _utility.ConvertInt(editQuantiryEntry.Text) != 0)
                        {
                            var batchItem = _configuration.BatchItems?.GetBatchItems()[bundleIndex.Value];
                            foreach (var item in batchItem.defaultComponents.Component)
                            {
                                Component? result = batchItem.Item.Components.Component.Where(X => X._Id == item._Id).FirstOrDefault();
                                if (result != null)
                                {
                                    result._Qty = (_utility.ConvertInt(item._Qty) * _utility.ConvertInt(editQuantiryEntry.Text)).ToString();
                                }
                            }
                        }
                    }

                    if (batchItem != null)
                    {
                        batchItem.Qty = _utility.ConvertInt(editQuantiryEntry.Text);
                    }
                }
            }

            // The edited text becomes the new baseline even when the prompt was declined, so the
            // next unfocus compares against it.
            qty = editQuantiryEntry.Text;

            if (ViewBatchPageRef != null)
            {
                ViewBatchPageRef.shouldDisableParent = false;
            }

        }

        /// <summary>
        /// Only bundle rows open the detail page; the title is the issue label for Issue and the
        /// return label for every other type.
        /// </summary>
        private async void TapToOpenBundleDetail_Tapped(object sender, EventArgs e)
        {
            if(ViewBatchPageRef != null)
            {
                if(ViewBatchPageRef.shouldDisableParent == true)
                {
                    return;
                }
            }


            if (batchItem != null && batchItem.Item != null && batchItem.Item.Components != null && batchItem.Item.Components != null)
            {
                // The row is disabled while the page is pushed so repeated taps cannot push it
                // twice.
                this.IsEnabled = false;
                ItemDetails itemDetails = new ItemDetails(batchItem.Item, _configuration.TransactionType == TransactionType.Issue ? AppResources.IssueLabel : AppResources.ReturnLabel, null, null, true, batchItem.Qty.ToString(), batchItem.Item._Id);
                await Navigation.PushAsync(itemDetails, true);
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Builds a temporary Item from the transaction's data so that a recent bundle transaction
        /// can be shown in the same ItemDetails page.
        /// </summary>
        private async void TapToOpenRecentBundleDetail_Tapped(object sender, EventArgs e)
        {
            if (ViewBatchPageRef != null)
            {
                if (ViewBatchPageRef.shouldDisableParent == true)
                {
                    return;
                }
            }

            if (TransactionItem != null)
            {
                if (TransactionItem.Components?.Component?.Count > 0)
                {
                    Item item = new Item();
                    // A new Guid is generated on every tap, so each opened page gets a distinct
                    // item id.
                    item.ItemID = Guid.NewGuid();
                    item._Id = TransactionItem._ItemNumber;
                    item._ItemNumber = TransactionItem._ItemNumber;
                    item._sDesc = TransactionItem._ItemShortDescription;
                    item._BaseUOM = TransactionItem._IssueUOM;
                    // The transaction quantity is carried in the on-hand field for display.
                    item._QOH = Convert.ToString(TransactionItem._TransactionQuantity);
                    item._ImageUrl = TransactionItem._ImageUrl;
                    item.Components = TransactionItem.Components;

                    var transactionTitle = string.Empty;

                    // The title is the issue label only when the recent transaction's type string
                    // equals Issue; otherwise it is the return label, including when there is no
                    // recent transaction.
                    if (ViewBatchPageRef._recentTransaction != null)
                    {
                        if (ViewBatchPageRef._recentTransaction._TransactionType == TransactionType.Issue.ToString())
                        {
                            transactionTitle = AppResources.IssueLabel;
                        }
                        else
                        {
                            transactionTitle = AppResources.ReturnLabel;
                        }
                    }
                    else
                    {
                        transactionTitle = AppResources.ReturnLabel;
                    }

                    this.IsEnabled = false;
                    ItemDetails itemDetails = new ItemDetails(item, transactionTitle, null, null, true, Convert.ToString(TransactionItem._TransactionQuantity), TransactionItem._ItemNumber);
                    await Navigation.PushAsync(itemDetails, true);
                    this.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Keeps batchItem.Qty in step with the typed text: empty text gives 0, an integer is
        /// stored, and text that does not parse (e.g. "12a") leaves the previous value.
        /// </summary>
        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (editQuantiryEntry.Text == "" && batchItem != null)
            {
                batchItem.Qty = 0;
            }
            else if (Int32.TryParse(editQuantiryEntry.Text, out _) && batchItem != null)
            {
                batchItem.Qty = Convert.ToInt32(editQuantiryEntry.Text.ToString());
            }
        }

        /// <summary>
        /// Returns the entry text unchanged when it parses as an Int32, and "0" when it is empty or
        /// does not parse, e.g. "abc" gives "0".
        /// </summary>
        public string getItemQuantity()
        {
            if (string.IsNullOrEmpty(editQuantiryEntry.Text))
            {
                return "0";
            }

            if (Int32.TryParse(editQuantiryEntry.Text, out _))
            {
                return editQuantiryEntry.Text;
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Flags the expandable label to redo its layout, but only when it has text to show.
        /// </summary>
        public void GetOrientationChanged()
        {
            if (!string.IsNullOrEmpty(shortDesc.CustomLabelName.Text))
            {
                shortDesc.CustomLabelName.OrientationChanged = true;
            }
        }

        /// <summary>
        /// Raises the handler given to the constructor, with this row as the sender so the owner
        /// can tell which row to remove.
        /// </summary>
        private void OnRemoveButtonClicked(object sender, EventArgs e)
        {
            eventHandler?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// The callback runs only after the alert has been dismissed.
        /// </summary>
        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            await CustomAlertManager.Instance.DisplayAlert(title, message, buttonText);
            afterHideCallback?.Invoke();
        }
    }
}
