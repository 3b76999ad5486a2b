/*
 * Fills a replenishment detail page for one item and fetches supplier data for it from the catalog
 * service. InitializeRequiredItems copies the item's descriptions into page labels and a
 * MoreDetails model. It looks up the preferred supplier through repositories and reads stock
 * limits from the location picked using the configured default location. It then adds a
 * MoreDetailsView to the parent layout and sets the purchase minimum, multiple and unit.
 * FetchCatalogInfoAndNavigate sends a one-item catalog request and, on an OK status, copies the
 * first returned item's suppliers onto the given item.
 */
namespace talrerio.im
{
    using QuasaLio.BusinessLayer.Entity.DeltaEntities;
    using QuasaLio.Sync.DAL;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using QuasaLio;
    using QuasaLio.Helpers;
    using talrerio.im.Controls;
    using talrerio.im.DM;
    using talrerio.im.Entity;

    public partial class ReplenishDetails : BasePage
    {
        /// <summary>
        /// Runs as async void, so callers cannot await it: the labels are set before the first
        /// await, while supplier, location and view setup finish later.
        /// </summary>
        private async void InitializeRequiredItems(Item item)
        {

            this._moreDetails = new MoreDetails();
            this.ItemId = item._Id;
            this.ItemShortDesc = item._sDesc;
            this.ShortDesc.CustomLabelName.Text = this.ItemShortDesc;
            this._moreDetails.ItemId = this.ItemId;
            this._moreDetails.ItemShortDesc = this.ItemShortDesc;
            this._moreDetails.Attachments = item?.Attachments;
            // The long description is shown only when it is non-empty and differs from the short
            // one; a long description equal to the short one leaves the label empty, so the text
            // is not shown twice.
            if (!string.IsNullOrEmpty(item._lDesc) && !item._lDesc.Equals(item._sDesc))
            {
                this.ItemLongDesc = item._lDesc;
                this.LongDesc.LongDescLabel.Text = this.ItemLongDesc;
            }
            else
            {
                this.ItemLongDesc = "";
                this.LongDesc.LongDescLabel.Text = "";
            }
            this._moreDetails.ItemLongDesc = this.ItemLongDesc;

            // When no preferred supplier is found, _preferredSupplier and item._PrefSupplier keep
            // their previous values.
            var supplierDetails = await DataManager.Instance.SupplierRepository.GetPrefferedSupplierAsync(item.ItemID);
            if (supplierDetails != null)
            {
                var currency = await DataManager.Instance.CodeTypeSystemRepository.Get(s => s.ID == supplierDetails.CurrencyID);
                item._PrefSupplier = supplierDetails?.SupplierCompanyName;
                var preferredSupplier = await DataManager.Instance.ComponentItemRepository.Get(i => i.ID == supplierDetails.SupplierItemID);

                // Currency code and supplier item number come from separate lookups and become
                // null when those lookups find nothing.
                _preferredSupplier = new Entity.Supplier
                {
                    _Currency = currency?.Code,
                    _Price = Convert.ToString(supplierDetails.PurchasePrice),
                    _Id = preferredSupplier?.ItemNumber
                };
            }


            if (!String.IsNullOrEmpty(item._ImageUrl))
            {
                this.itemImage.Source = item._ImageUrl;
            }
            // When no location matches, Min, Max and the other stock fields keep the MoreDetails
            // defaults.
            Loc selectedLoc = _utility.GetLoc(item, _configuration.DefaultLocation);
            if (selectedLoc != null)
            {
                // The chained assignment stores the converted value on both the page and the
                // model.
                this._moreDetails.Min = this.Min = _moreDetails.Min = _utility.ConvertInt(selectedLoc._Min);
                this._moreDetails.Max = this.Max = _moreDetails.Max = _utility.ConvertInt(selectedLoc._Max);
                int critical = 0;
                // A non-numeric critical level falls back to 0; for example "5" gives 5 and "abc"
                // gives 0.
                if (Int32.TryParse(selectedLoc._Crit, out critical))
                {
                    this._moreDetails.Critical = critical;
                }
                else
                {
                    this._moreDetails.Critical = 0;
                }
                this._moreDetails.Roq = _utility.ConvertInt(selectedLoc._ROQ);
                this._moreDetails.Prq = _utility.ConvertInt(selectedLoc._PRestockQ);
                this._moreDetails.Ptiq = _utility.ConvertInt(selectedLoc._PXferInQ);
                this._moreDetails.IssueUom = selectedLoc._IssueUOM;
                this._moreDetails.ReplMethod = selectedLoc._ReplMethod;
                this._moreDetails.Blocked = selectedLoc._Blocked ? AppResources.BlockedYes : AppResources.BlockedNo;
            }

            // The view is built only after the model is filled, so it receives these values; it is
            // placed at the top, at full width, with a height of the parent's height minus 92.
            this._moreDetailsView = new MoreDetailsView(_moreDetails, _configuration.TransactionType);
            this.parentContainer.Children.Add(this._moreDetailsView, null,
            Constraint.RelativeToParent((parent) =>{ return 0; }),
            Constraint.RelativeToParent((parent) =>{ return parent.Width; }),
            Constraint.RelativeToParent((parent) =>{ return parent.Height - 92; }));
            var supplier = await DataManager.Instance.SupplierRepository.GetPrefferedSupplierAsync(item.ItemID);
            if (supplier != null)
            {
                this.PreferredSupplier = supplier?.SupplierCompanyName;
                // Minimum and multiple are scaled by the conversion factor; for example, minimum 2
                // with factor 12 gives "24". A null operand makes the product null, which converts
                // to an empty string.
                this.PurchaseMin = Convert.ToString(supplier?.PurchaseMinimum * supplier?.PurchaseConversionFactor);
                this.PurchaseMult = Convert.ToString(supplier?.PurchaseMultiple * supplier?.PurchaseConversionFactor);
                // The purchase unit name comes from the code-type entry whose id matches the
                // supplier's purchase unit id.
                var codeTypeSystems = await DataManager.Instance.CodeTypeSystemRepository.Get(s => s.ID == supplier.PurchaseUOMID.Value);
                this.PurchaseUom = codeTypeSystems?.Name;
            }
        }

        /// <summary>
        /// Returns true only when the response status is OK and the first returned item has at
        /// least one supplier.
        /// </summary>
        private async Task<bool> FetchCatalogInfoAndNavigate(string itemId, Item item)
        {
            MPLoader.ShowLoader("Getting Catalog details...");
            //get item details
            CatlogRequestItem catlogRequestItem = new CatlogRequestItem
            {
                Id = (itemId),
                CompanyMnemonic = _itemDetails._CompanyMnemonic,
                GetBinInfo = false

            };

            var responseDetails = await DataManager.Instance.GetCatalogDetails(_configuration.CurrentCompany,
                _configuration.Token, _configuration.AppEndPoint, new List<CatlogRequestItem>() {
                    catlogRequestItem
                });
            // The loader is hidden as soon as the call returns, before the response is checked.
            MPLoader.HideLoader();
            if (responseDetails != null)
            {
                // The status text is compared with "OK", so any other status returns false.
                if (responseDetails?.ResponseMessage.Status != null && responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                {
                    App.LoggingService.Debug("Catalog info recived successfully", 503, "FetchCatalogInfoAndNavigate");
                    // Only the first returned item is used, because the request holds a single
                    // item.
                    var supplier = responseDetails?.ResponseMessage?.Body?.Items?.Item?.FirstOrDefault()?.Suppliers;
                    // An empty supplier list leaves item.Suppliers unchanged.
                    if(supplier?.Supplier?.Any() == true)
                    {
                        item.Suppliers = supplier;
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
    }
}
