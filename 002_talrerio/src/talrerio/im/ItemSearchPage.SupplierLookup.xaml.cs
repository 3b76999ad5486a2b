/*
 * Extends the item search page with supplier lookups, catalog requests and two navigation helpers.
 * GetCatalogInfoForSuppliersFromServer and FetchSuppliersInfoFromLocalDb both send one-item
 * requests through DataManager.Instance.GetCatalogDetails, using the configuration's company,
 * token and endpoint. A response counts as successful only when its status text equals "OK".
 * GetPreferredSupplierFromLocalDb instead reads supplier, code-type and component-item
 * repositories. Both the catalog loop and the repository lookup write the preferred supplier name
 * back onto the item they are given.
 */
using QuasaLio.BusinessLayer;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuasaLio.BusinessLayer.Entity;
using talrerio.im.Controls;
using QuasaLio.DAL;
using QuasaLio;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using System.Net;
using QuasaLio.BusinessLayer.Helpers;
using Xamarin.Essentials;
using talrerio.im.Entity;
using talrerio.im.DM;

namespace talrerio.im
{
    public partial class ItemSearchPage : BasePage
    {
        /// <summary>
        /// Declared async void, so callers cannot await the navigation or catch its exceptions.
        /// </summary>
        private async void PopToTransferRequisitionPage()
        {
            await utility.PopToPage(Navigation, typeof(QuasaLio.BusinessLayer.TransferRequisition));
        }
        private async void PopToOptionSearchPage()
        {
            await utility.PopToPage(Navigation, typeof(OptionSearchPage));
        }

        /// <summary>
        /// Does nothing unless the transaction type is FreeIssueReplenishment. In that case it
        /// sends one catalog request per list entry, awaiting each in turn, and updates that
        /// entry's itemDetails in place.
        /// </summary>
        private async Task GetCatalogInfoForSuppliersFromServer(ObservableCollection<talrerio.im.Controls.DataSource> itemList)
        {
            if (this.configuration.TransactionType == TransactionType.FreeIssueReplenishment)
            {
                foreach (var item in itemList)
                {
                    CatlogRequestItem catalogItem = new CatlogRequestItem()
                    {
                        Id = item.itemDetails._Id,
                        GetBinInfo = false
                    };
                    var responseDetails = await DataManager.Instance.GetCatalogDetails(this.configuration.CurrentCompany,
                            this.configuration.Token, this.configuration.AppEndPoint, new List<CatlogRequestItem>()
                            { catalogItem });


                    if (responseDetails != null)
                    {
                        // HttpStatusCode.OK.ToString() gives "OK", so the check is a string
                        // comparison against the status text.
                        if (responseDetails.ResponseMessage.Status != null && responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                        {
                            App.LoggingService.Debug("Catalog info recived successfully", 290, "GetSuppliersFromLocalDB");

                            // Only the first returned item is read, since the request holds a
                            // single id.
                            var catalogIteminfo = responseDetails?.ResponseMessage?.Body?.Items?.Item?.FirstOrDefault();
                            // Entries whose response has no suppliers are left unchanged.
                            if (catalogIteminfo != null && (catalogIteminfo.Suppliers?.Supplier?.Any() ?? false))
                            {
                                var preferredSupplier = utility.GetPreferredSupplier(catalogIteminfo);
                                // A missing preferred supplier keeps the old _PrefSupplier, but
                                // the Suppliers collection below is still replaced.
                                if (preferredSupplier != null)
                                {
                                    item.itemDetails._PrefSupplier = preferredSupplier._Name;
                                }
                                item.itemDetails.Suppliers = catalogIteminfo.Suppliers;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets the preferred supplier information from the local database based on the Item. Data for the preferred supplier
        /// is fetched from the PrefereedSupplier table. Fetch data for currency id, supplier item id, component item id.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task<talrerio.im.Entity.Supplier> GetPreferredSupplierFromLocalDb(talrerio.im.Entity.Item item)
        {
            // Stays null when the repository has no preferred supplier for the item, and that null
            // is what the caller receives.
            talrerio.im.Entity.Supplier preferredSupplier = null;
            QuasaLio.BusinessLayer.Entity.DeltaEntities.Supplier supplierDetails = await DataManager.Instance.SupplierRepository.GetPrefferedSupplierAsync(item.ItemID);
            if (supplierDetails != null)
            {
               // Looks up the currency code through the supplier's CurrencyID. If no row matches,
               // _Currency is set to null.
               var enumResult = await DataManager.Instance.CodeTypeSystemRepository.Get(c => c.ID == supplierDetails.CurrencyID);

                // Side effect: the passed item gets the supplier's company name even though the
                // returned object carries no name.
                item._PrefSupplier = supplierDetails?.SupplierCompanyName;
                // SupplierItemID is resolved to a component item so that its ItemNumber can serve
                // as the supplier item id. If no component item matches, _Id is null.
                var compItem = await DataManager.Instance.ComponentItemRepository.Get(i => i.ID == supplierDetails.SupplierItemID);
                preferredSupplier = new talrerio.im.Entity.Supplier();
                preferredSupplier._Currency = enumResult?.Code;
                // Convert.ToString formats the price using the current culture.
                preferredSupplier._Price = Convert.ToString(supplierDetails.PurchasePrice);
                preferredSupplier._Id = compItem?.ItemNumber;

            }

            return preferredSupplier;
        }

        /// <summary>
        /// This method checks whether Suppliers details are present for the Item either in local DB(For 
        /// tasks which doesnt support offline usage) or in server.
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns>Returns true if suppliers details present else returns false.</returns>
        private async Task<Tuple<Boolean, talrerio.im.Entity.ResponseDetails>> FetchSuppliersInfoFromLocalDb(String itemId)
        {

            // Unlike the per-item loop above, this request also sets CompanyMnemonic.
            CatlogRequestItem catalogItem = new CatlogRequestItem()
            {
                Id = itemId,
                CompanyMnemonic = this.configuration.CurrentCompany,
                GetBinInfo = false
            };
            var responseDetails = await DataManager.Instance.GetCatalogDetails(this.configuration.CurrentCompany,
                          this.configuration.Token, this.configuration.AppEndPoint, new List<CatlogRequestItem>()
                          { catalogItem });

            // if condition checks whether we are getting the response or not.

            if (responseDetails != null)
            {
                if (responseDetails.ResponseMessage.Status != null && responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                {
                    App.LoggingService.Debug("Catalog info recived successfully", 789, "FetchSuppliersInfoFromLocalDb");
                    // Outside FreeIssueReplenishment, any OK response yields true. Within it, the
                    // first item must list at least one supplier. For example, an OK response with
                    // an empty supplier list returns (false, response).
                    if ((this.configuration.TransactionType != TransactionType.FreeIssueReplenishment)
                        || (responseDetails?.ResponseMessage?.Body?.Items?.Item?.FirstOrDefault()?.Suppliers?.Supplier?.Any() ?? false))
                    {
                        return new System.Tuple<Boolean, talrerio.im.Entity.ResponseDetails>(true, responseDetails);
                    }
                    else
                    {
                        return new System.Tuple<Boolean, talrerio.im.Entity.ResponseDetails>(false, responseDetails);
                    }
                }
                // A non-OK status still returns the response so the caller can inspect it.
                return new System.Tuple<Boolean, talrerio.im.Entity.ResponseDetails>(false, responseDetails);
            }
            else
            {
                // The only path that returns a null response, which happens when GetCatalogDetails
                // itself returns null.
                return new System.Tuple<Boolean, talrerio.im.Entity.ResponseDetails>(false, null);
            }
        }
    }
}
