/*
 * Builds the reference-code fields for the chosen user, fills the item and stock details, switches
 * between the Details and More Details tabs, and keeps bundle component quantities in step with
 * the Qty entry. ItemDetailsBind fills the labels and then creates either a bundle view (when the
 * item has components) or a plain more-details view, and the two tab handlers show or hide those
 * views. When Qty loses focus, ValidateQuantity runs first; a confirmation may then be shown
 * before updateMoreDetailsTab multiplies each default component quantity by the new quantity. The
 * fields _itemQuantity, QtyValAtStartingIsNull, quantityUpdated and clonedComponents carry that
 * state between calls. A UDF scan button stores the UDF name and type in mUDFNameScan and
 * mUDFDataTypeScan, and OnUDFScanFinished reads them later to route the scanned text to the
 * matching control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    public partial class ItemDetails : BasePage
    {
        /// <summary>
        /// Rebuilds the reference rows for UserID: it drops earlier rows, fetches the references,
        /// groups them into _referenceDict and adds one labelled ReferenceEntry per group. The
        /// Issue To text is taken from userObj, not from UserID, so callers must set userObj first,
        /// as OnUserListTapped does.
        /// </summary>
        async Task ViewReferenceCode(Guid UserID)
        {
            // Remove Ref Code binded by previous user
            for (int child = this.stackContainer.Children.Count - 1; child >= 0; child--)
            {
                // Walks backwards so that removing a child does not shift the indexes still to be
                // checked; only rows tagged "RefField" go, and other children stay.
                if (this.stackContainer.Children[child].ClassId == "RefField")
                    this.stackContainer.Children.Remove(this.stackContainer.Children[child]);
            }

            var references = new talrerio.im.Entity.References();
            // The fetched value replaces the empty References made above and may be null, which
            // the check below handles.
            references = await DataManager.Instance.GetReferenceByUser(UserID);

            // Both collections are recreated on each call so that entries from the previous user
            // do not remain.
            _RefEntries = new List<ReferenceEntry>();
            _referenceDict = new Dictionary<string, List<Entity.Ref>>();

            if (references != null && references.Ref.Count() > 0)
            {
                for(int i = 0; i < references.Ref.Count(); i++)
                {
                    var Ref = references.Ref.ElementAt(i);
                    List<Entity.Ref> previouisRef = new List<Entity.Ref>();
                    // AddChildRefCodes receives the shared dictionary and a new empty list for
                    // each top-level Ref.
                    AddChildRefCodes(_referenceDict, Ref,previouisRef);
                }

                int refEntryCount = 0;
                foreach (var reference in _referenceDict)
                {
                    var refName = reference.Key;
                    // Only the first Ref in each group supplies the label name and the mandatory
                    // flag; the whole list is passed to the ReferenceEntry.
                    var refVal = reference.Value[0];

                    bool ISMandatoryTmp = false;
                    // _Mandatory is text, and bool.TryParse ignores case, so "True" or "true" adds
                    // the "* " prefix; null, empty or any other text gives the plain name.
                    if (bool.TryParse(refVal._Mandatory, out ISMandatoryTmp) && ISMandatoryTmp)
                    {
                        refName = "* " + refVal._Name;
                    }
                    else
                    {
                        refName = refVal._Name;
                    }

                    // Ids are numbered from 0 in dictionary order, so the third group gets
                    // "ReferenceEntry_2" and its label gets "ReferenceEntry_RefName_2".
                    var referenceEntry = new ReferenceEntry(reference.Value, this.PopupListContentView)
                    {
                        AutomationId = string.Format("ReferenceEntry_{0}", refEntryCount)
                    };
                    _RefEntries.Add(referenceEntry);

                    // Each row is tagged "RefField" so that the removal loop at the top finds it
                    // on the next call; it holds the label, the entry and a grey separator one
                    // unit high.
                    this.stackContainer.Children.Add(new StackLayout { ClassId = "RefField", Children = { new Label {AutomationId = string.Format("ReferenceEntry_RefName_{0}", refEntryCount), Text = string.Format("{0}:", refName), Style = (Style)this.Resources["label"] }, referenceEntry, new BoxView { HeightRequest = 1, BackgroundColor = Color.FromHex("#CDCDCD"), Margin = 5} } });
                    refEntryCount++;
                }


            }

            // Name fallback order: full name, then first and last name joined by a space, then
            // user name; a null last name leaves a trailing space.
            if (!string.IsNullOrEmpty(userObj._Userfullname))
            {
                IssueTo.Text = userObj._Userfullname;
            }
            else if (!string.IsNullOrEmpty(userObj._FN))
            {
                IssueTo.Text = userObj._FN + " " + userObj._LN;
            }
            else
            {
                IssueTo.Text = userObj._UserName;
            }
        }


        /// <summary>
        /// Stores the pressed button's UDF name and type for OnUDFScanFinished, then makes sure
        /// camera permission is granted. If the request is refused, settings open and no scan
        /// starts.
        /// </summary>
        private async void UDFScannerClickedEvent(object sender, EventArgs e)
        {
            var btnBarCode = (BarCodeCustomButton)sender;
            mUDFNameScan = btnBarCode.BarCodeTag;
            mUDFDataTypeScan = btnBarCode.BarCodeUDFType;


            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
            {
                // The permission is requested only when it is not already granted, and the result
                // dictionary is read at the Camera key.
                if ((await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera))
                [Permission.Camera] != PermissionStatus.Granted)
                {
                    talrerio.im.DM.DataManager.Instance.OpenSettings(this.Navigation);
                    return;
                }
                else
                {
                    ShowQuickScan();
                }
            }
            else
            {
                ShowQuickScan();
            }
        }

        /// <summary>
        /// DataManager.checkPermissions must also pass before the native scanner opens with
        /// OnUDFScanFinished as its callback; because the method is async void, callers do not wait
        /// for it.
        /// </summary>
        private async void ShowQuickScan()
        {
            if (await talrerio.im.DM.DataManager.Instance.checkPermissions(this.Navigation))
            {
                DependencyService.Get<QuasaLio.Helpers.IBarcodeScanner>().openNativeScanner(OnUDFScanFinished, null, null, null);
            }
        }

        /// <summary>
        /// Receives the scanned text as itemId. After the audio notice, it uses the issue or return
        /// UDF configuration according to transactionType and visits every child of each stack in
        /// _udfViewList.
        /// </summary>
        public void OnUDFScanFinished(object sender, string itemId)
        {
            /* Notify the resullt of barcode scan */
            AudioManager.Instance.Notify();

            /* Update UDF Control values */
            UDFs UDFDetails = new UDFs();
            if (transactionType == QuasaLio.AppResources.IssueLabel)
            {
                UDFDetails = configuration.IssueUdfDetails;
            }
            else
            {
                UDFDetails = configuration.ReturnUdfDetails;
            }

            // Nothing is updated unless the configuration has UDFs and at least one UDF view
            // exists.
            if (UDFDetails != null && UDFDetails.UDF.Count() > 0 && _udfViewList.Any())
            {
                for (int i = 0; i < _udfViewList.Count(); i++)
                {
                    /* Get Each UDF Obj */
                    var udfStack = _udfViewList[i];
                    if (udfStack.Children.Any())
                    {
                        foreach (var obj in udfStack.Children)
                        {
                            // Types other than string, number, integer and multiselect match
                            // neither branch, so the scan changes nothing.
                            if (mUDFDataTypeScan == "string"
                                     || mUDFDataTypeScan == "number" || mUDFDataTypeScan == "integer")
                            {
                                /* Update String, Number, Integer UDS Controls */
                                if (obj.GetType() == typeof(CustomEntry))
                                {
                                    var stringEntry = (CustomEntry)obj;
                                    // Only a CustomEntry of that exact type whose ClassId equals
                                    // the stored UDF name is overwritten; GetType() equality skips
                                    // subclasses.
                                    if (mUDFNameScan == stringEntry.ClassId)
                                    {
                                        stringEntry.Text = itemId;
                                    }
                                }
                            }
                            else if (mUDFDataTypeScan == "multiselect")
                            {
                                /* Update MultiSelect UDS Controls */
                                if ((obj).GetType() == typeof(UDFEntry))
                                {
                                    var udfEntry = (UDFEntry)obj;
                                    if (mUDFNameScan == udfEntry.UDFName)
                                    {
                                        // For multiselect fields, the scanned text goes to the
                                        // UDFEntry whose UDFName matches, through AfterQRCodeScan.
                                        udfEntry.AfterQRCodeScan(itemId);
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the stock figures of one location into _moreDetails through utility.ConvertInt,
        /// shows QOH as the Qty placeholder and shows the issue UOM in BaseUOM. _moreDetails must
        /// already exist; ItemDetailsBind creates it before calling.
        /// </summary>
        void UpdateMoreDetails(Loc moreDetails)
        {
            var loc = new Loc();
            loc = moreDetails;
            Qty.Placeholder = loc._QOH.ToString();
            _moreDetails.Qoh = utility.ConvertInt(loc._QOH);
            _moreDetails.Critical = utility.ConvertInt(loc._Crit);
            _moreDetails.Min = utility.ConvertInt(loc._Min);
            _moreDetails.Max = utility.ConvertInt(loc._Max);
            _moreDetails.Roq = utility.ConvertInt(loc._ROQ);
            _moreDetails.IssueUom = loc._IssueUOM;
            _moreDetails.Prq = utility.ConvertInt(loc._PRestockQ);
            _moreDetails.Ptiq = utility.ConvertInt(loc._PXferInQ);
            _moreDetails.Piq = utility.ConvertInt(loc._PIssueQ);
            _moreDetails.Ptoq = utility.ConvertInt(loc._PXferOutQ);

            BaseUOM.Text = loc._IssueUOM;

            _moreDetails.ReplMethod = loc._ReplMethod;
            // The Blocked and AutoReplenish flags are stored as localized Yes/No strings rather
            // than booleans.
            if (loc._Blocked)
            {
                _moreDetails.Blocked = QuasaLio.AppResources.Yes;
            }
            else
            {
                _moreDetails.Blocked = QuasaLio.AppResources.No;
            }

            if (loc._AutoReplenish)
            {
                _moreDetails.EnableAutoRepl = QuasaLio.AppResources.Yes;
            }
            else
            {
                _moreDetails.EnableAutoRepl = QuasaLio.AppResources.No;
            }
        }

        /// <summary>
        /// Runs on every size change, including rotation, and sets OrientationChanged only on
        /// description labels that currently hold text.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (!string.IsNullOrEmpty(ShortDesc.CustomLabelName.Text))
            {
                ShortDesc.CustomLabelName.OrientationChanged = true;
            }

            if (!string.IsNullOrEmpty(LongDesc.LongDescLabel.Text))
            {
                LongDesc.LongDescLabel.OrientationChanged = true;
            }
        }

        /// <summary>
        /// OnDetailsButtonClicked will set the layout to buttonDetails set background colour as #2F82B2
        ///  and moreDetails the background colour as #323A45. Also, makes the layout container to be visible.
        ///  Makes visible of moreDetailsView to false.
        /// </summary>
        void OnDetailsButtonClicked(object sender, EventArgs e)
        {
            // The selected tab gets #2F82B2 and the other gets #323A45; OnMoreDetailsButtonClicked
            // swaps the same pair.
            detailsButton.BackgroundColor = Color.FromHex("#2F82B2");
            moreDetailsButton.BackgroundColor = Color.FromHex("#323A45");
            detailsView.IsVisible = true;
            if (_moreDetailsView != null)
                _moreDetailsView.IsVisible = false;
            // On leaving the bundle tab, blank component quantities become "0", the list is pushed
            // back into the bundle view, and _itemQuantity is resynced from Qty unless Qty is
            // empty or "0".
            if (_bundleMoreDetailsView != null) {
                if (item != null && item.Components != null && item.Components!=null &&clonedComponents != null)
                {
                    clonedComponents.ForEach(item =>
                    {
                        if (string.IsNullOrEmpty(item._Qty))
                            item._Qty = "0";
                    });

                    _bundleMoreDetailsView.updateComponentsList(clonedComponents);
                    if (!string.IsNullOrEmpty(Qty.Text) && Qty.Text != "0")
                        _itemQuantity = utility.ConvertInt(Qty.Text);
                }

                _bundleMoreDetailsView.IsVisible = false;
            }

        }

        /// <summary>
        /// Fills the detail labels, sets the button text and Issue To visibility from the
        /// transaction type and batch mode, and loads stock from the first location. The choice
        /// between bundle and plain more-details view depends on the field item, not on the items
        /// parameter.
        /// </summary>
        async void ItemDetailsBind(Item items)
        
    {
           
            if (items != null)
            {
                _moreDetails = new MoreDetails();
                ItemId.Text = items._Id;
                ShortDesc.CustomLabelName.Text = items._sDesc;
                LongDesc.LongDescLabel.Text = items._lDesc;
                LongDesc.IsVisible = !(string.IsNullOrEmpty(items._lDesc));

                _moreDetails.ItemId = items._Id;
                _moreDetails.ItemShortDesc = items._sDesc;
                _moreDetails.ItemLongDesc = items._lDesc;
                _moreDetails.Attachments = items.Attachments;
                enableIssueToLayout();
                //Update Item image
                if (!string.IsNullOrEmpty(items._ImageUrl))
                {
                    itemImage.Source = items._ImageUrl;
                }


                // Branch order matters: CreateTransfer is checked first, then batch mode, then the
                // rest; in batch mode with RecentTransactions, both Issue To and the action button
                // are hidden.
                if (configuration.TransactionType == TransactionType.CreateTransfer)
                {
                    issueToLayout.IsVisible = false;
                    issueItemButton.Text = "Add to " + transactionType;
                }
                else if (talrerio.im.Helpers.Settings.BatchMode)
                {
                    /* Hide Issue to field */
                    issueToLayout.IsVisible = false;

                    // NavigateFromBatch decides between the update-bundle label and the
                    // add-to-batch label.
                    if (NavigateFromBatch)
                    {
                        issueItemButton.Text = QuasaLio.AppResources.UpdateBundle + " (" + transactionType + ")";
                    }
                    else
                    {
                        issueItemButton.Text = QuasaLio.AppResources.AddToBatch + "(" + transactionType + ")";
                    }

                    if (configuration.TransactionType == TransactionType.RecentTransactions) {
                        issueItemButton.IsVisible = false;
                    }
                }
                else
                {
                    if(configuration.TransactionType == TransactionType.RecentTransactions)
                    {
                        issueToLayout.IsVisible = false;
                        issueItemButton.IsVisible = false;
                    }
                    else
                    {
                        issueToLayout.IsVisible = true;
                        issueItemButton.Text = transactionType + QuasaLio.AppResources.ItemLabel;

                        // Only the non-batch path that is not RecentTransactions calls
                        // ItemDetailsBindForNonBatchMode with the current user's id.
                        ItemDetailsBindForNonBatchMode(userObj._UserId);
                    }

                }

                if (configuration.TransactionType == TransactionType.RecentTransactions)
                {
                    BaseUOM.Text = items._BaseUOM;
                }
                else
                {
                    // Outside RecentTransactions the item needs at least one location; only
                    // Locs.Loc[0] is shown.
                    UpdateMoreDetails(items.Locs.Loc[0]);
                }



                if(item!=null)
                {
                    if(item.Components !=null  )
                    {
                        // cloneComponents also stores its result in clonedComponents. If Qty is
                        // empty here, QtyValAtStartingIsNull marks the first entered quantity to
                        // be treated as a change from 1.
                        _bundleMoreDetailsView = new BundleMoreDetailsView(cloneComponents());
                        AddMoreDetailsLayout(_bundleMoreDetailsView);

                        if (string.IsNullOrEmpty(Qty.Text))
                            QtyValAtStartingIsNull = true;
                        else
                            _itemQuantity = utility.ConvertInt(Qty.Text);
                    }
                    else
                    {
                        // The plain view shows the _moreDetails object filled earlier in this
                        // method and by UpdateMoreDetails.
                        _moreDetailsView = new MoreDetailsView(_moreDetails, configuration.TransactionType);
                        AddMoreDetailsLayout(_moreDetailsView);
                    }
                }

            }


        }


        /// <summary>
        /// OnEntryUnFocusedClicked will perform as: Qty has not been changed or Qty is empty=> Do not show dialog and  do not update anything
        /// Qty current value Qty is changed and all component values = updated component values=> Show dialog Qty clicked "Yes"
        /// Do not update anything clicked "No" Update all component values.
        /// empty the Qty => show dialog Qty clicked "Yes"
        /// Set adjusted component values set the entire Component values with value Qty * Component qty   clicked "No"
        /// set the old Qty & reset Component original values
        /// </summary>

        public async void OnEntryUnFocusedClicked(object sender, EventArgs e)
        {

            // An invalid quantity stops here, before isEntryUnFocused or any component value
            // changes.
            if (!await ValidateQuantity())
                return;

            isEntryUnFocused = true;
            bool showDialog = false;

            // Compares the stored quantity with the entry; for example, _itemQuantity 2 and Qty
            // "3" count as updated.
            bool isQtyUpdated = _itemQuantity == utility.ConvertInt(Qty.Text) ? false : true;
            // The first entry after an empty start always counts as a change, with the old
            // quantity taken as 1.
            if (QtyValAtStartingIsNull && !string.IsNullOrEmpty(Qty.Text))
            {
                isQtyUpdated = true;
                _itemQuantity = 1;
            }
            if (defaultComponents != null && isQtyUpdated)
            {
                    // Finds component values edited by hand. If _itemQuantity is 2 and a default
                    // is "4", a clone holding "8" raises no dialog, but a clone holding "5" does.
                    if (quantityUpdated || QtyValAtStartingIsNull)
                    {
                        foreach (Component component in defaultComponents.Component)
                        {

                            var componentTmp = clonedComponents.Where(x => x._Id == component._Id).FirstOrDefault();
                            if (componentTmp != null)
                            {
                                if (componentTmp._Qty != (utility.ConvertInt(component._Qty) * _itemQuantity).ToString())
                                {
                                    showDialog = true;
                                    break;
                                }
                            }
                        }

                    }

            }

            if (showDialog)
            {
                // Yes recomputes through updateMoreDetailsTab and overwrites the edits; No only
                // adopts the new Qty into _itemQuantity and keeps the edited values.
                if (await CustomAlertManager.Instance.DisplayAlert(QuasaLio.AppResources.ResourceManager.GetString("Confirmupdate"), QuasaLio.AppResources.ResourceManager.GetString("confirm_update_desc"), QuasaLio.AppResources.ResourceManager.GetString("BlockedYes"), QuasaLio.AppResources.ResourceManager.GetString("BlockedNo")))
                {
                    updateMoreDetailsTab();
                }
                else
                {
                    _itemQuantity = utility.ConvertInt(Qty.Text);
                }
            }
            else
            {
                // With no hand edits, the quantities are recomputed directly.
                updateMoreDetailsTab();
            }

            // After the first entry, the empty-start flag is cleared and quantityUpdated is set,
            // so later changes go through the edit check above.
            if(QtyValAtStartingIsNull && !string.IsNullOrEmpty(Qty.Text))
            {
                QtyValAtStartingIsNull = false;
                _itemQuantity = utility.ConvertInt(Qty.Text);
                quantityUpdated = true;
            }
        }




        /// <summary>
        /// Scales the bundle components to Qty. When Qty converts to 0 nothing changes. With no
        /// clones yet, it clones and shows them unscaled; otherwise, on a quantity change, each
        /// clone becomes default × Qty (default "3" with Qty "4" gives "12"), and
        /// defaultClonedComponents gets the same value.
        /// </summary>
        void updateMoreDetailsTab()
        {
            if (item != null && (item.Components != null && item.Components!=null) && _bundleMoreDetailsView != null)
            {
                var newQty = utility.ConvertInt(Qty.Text);
                if (newQty != 0 && (item != null && item.Components != null))
                {
                    if (clonedComponents == null)
                    {
                        clonedComponents = cloneComponents();
                        _bundleMoreDetailsView.updateComponentsList(clonedComponents);
                    }
                    else if (_itemQuantity != utility.ConvertInt(Qty.Text) || QtyValAtStartingIsNull)
                    {
                        if (item.Components != null && item.Components != null)
                        {
                            foreach (Component component in defaultComponents.Component)
                            {

                                // Default components without a matching clone id are skipped.
                                var componentTmp = clonedComponents.Where(x => x._Id == component._Id).FirstOrDefault();
                                if (componentTmp != null)
                                {
                                    componentTmp._Qty = (utility.ConvertInt(component._Qty) * newQty).ToString();

                                    var defaultComponentsTmp = defaultClonedComponents.Where(x => x._Id == component._Id).FirstOrDefault();
                                    if (defaultComponentsTmp != null)
                                    {
                                        defaultComponentsTmp._Qty = componentTmp._Qty;
                                    }
                                }
                            }


                        }

                        _bundleMoreDetailsView.updateComponentsList(clonedComponents);

                    }
                    // The stored quantity and quantityUpdated are set after any non-zero Qty, even
                    // when no scaling took place.
                    _itemQuantity = utility.ConvertInt(Qty.Text);
                    quantityUpdated = true;
                }
            }
        }

        /// <summary>
        /// Sets isMoreDetailsTabPressed and swaps the tab colours. The bundle view takes precedence
        /// over the plain view; the plain view's description labels recheck their line counts only
        /// once the view is visible.
        /// </summary>
        async void OnMoreDetailsButtonClicked(object sender, EventArgs e)
        {

            isMoreDetailsTabPressed = true;

            detailsButton.BackgroundColor = Color.FromHex("#323A45");
            moreDetailsButton.BackgroundColor = Color.FromHex("#2F82B2");
            detailsView.IsVisible = false;
            if (item != null && (item.Components != null && item.Components!=null) && _bundleMoreDetailsView != null)
            {
                _bundleMoreDetailsView.IsVisible = true;
            }

            else if (_moreDetailsView != null)
            {
                _moreDetailsView.IsVisible = true;
                _moreDetailsView.longDescHyperlinkExpandable.LongDescLabel.checkLineCount();
                _moreDetailsView.shortDesc.ShortDescLabel.checkLineCount();
            }
        }


        /// <summary>
        /// Builds a new Component from each source entry. The source is defaultComponents when not
        /// coming from batch and defaults exist, otherwise the item's own components. The result is
        /// stored in clonedComponents and returned. item.Components.Component must be non-null,
        /// because its Count sizes the first list.
        /// </summary>
        ObservableCollection<Component> cloneComponents()
        {

            List<Component> newList = new List<Component>(this.item.Components.Component.Count);
            if (!NavigateFromBatch && defaultComponents != null && defaultComponents.Component != null)
            {
                newList = new List<Component>(defaultComponents.Component.Count);
                defaultComponents.Component.ForEach(item => {
                    newList.Add(new Component(item));
                });
            }
            else
            { 
                this.item.Components.Component.ForEach(item => { 
                    newList.Add(new Component(item));
                });
            }
            clonedComponents = new ObservableCollection<Component>(newList);

            return clonedComponents;
        }

        /// <summary>
        /// IndicatorToggle shows the indicator and waits 20 ms before the user list is pushed; the
        /// indicator is hidden once the push completes, and a selection comes back through
        /// OnUserListTapped.
        /// </summary>
        async void IssueToButton_Clicked(object sender, EventArgs e)
        {
            await IndicatorToggle();
            UserDetails userDeatilsPage = new UserDetails(configuration.UserDetails);
            userDeatilsPage.UserListSelected += OnUserListTapped;
            await Navigation.PushAsync(userDeatilsPage, true);
            IsVisibleIndicator = false;
        }

        /// <summary>
        /// userObj is set before ViewReferenceCode, which reads it and replaces the FirstLastName
        /// text with its own name fallback.
        /// </summary>
        private async void OnUserListTapped(object sender, Entity.User e)
        {
            IssueTo.Text = e.FirstLastName;
            userObj = e;
            await ViewReferenceCode(e._UserId);
            await removeItemDetailPageAsync();
        }

        async Task IndicatorToggle()
        {
            IsVisibleIndicator = true;
            await Task.Delay(20);
        }

        /// <summary>
        /// Int32.TryParse fails on empty, non-numeric or out-of-range text, which gives the
        /// required-quantity dialog message. A value of 0 gives the required message, and a
        /// negative value such as "-2" gives the positive-only message. Any error shows one OK
        /// alert and returns false.
        /// </summary>
        async Task<bool> ValidateQuantity()
        {
            int itemQty;
            bool isValidQty = Int32.TryParse(Qty.Text, out itemQty);
            string errorMessage = "";
            if (!isValidQty)
            {
                errorMessage = QuasaLio.AppResources.QtyRequiredDialogMsg;
            }

            else if (itemQty == 0)
            {
                errorMessage = QuasaLio.AppResources.QtyRequiredMsg;
            }

            else if (itemQty < 0)
            {
                errorMessage = QuasaLio.AppResources.ErrorPositiveIntegersAllowed;
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                await CustomAlertManager.Instance.DisplayAlert(QuasaLio.AppResources.DialogTitleError, errorMessage, QuasaLio.AppResources.OkButtonTitle);
                return false;
            }

            return true;
        }
    }
}
