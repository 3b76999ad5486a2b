/*
 * Looks up supplier data for one catalogue item. FetchSuppliersInfo asks the data manager's
 * offline supplier lookup and returns a success flag paired with the raw response.
 * GetPrefferedSupplier builds a Supplier from the stored preferred-supplier record, its currency
 * code and its component item number. Both methods also change page or item state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Listeners;
using QuasaLio;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using Xamarin.Essentials;
using Xamarin.Forms;
using CodeTypeSystem = QuasaLio.BusinessLayer.Entity.DeltaEntities.CodeTypeSystem;
using Supplier = talrerio.im.Entity.Supplier;

namespace talrerio.im
{
    public partial class OptionSearchPage : BasePage, IFailedCountUpdateListener
    {
        private async Task<Tuple<bool, ResponseDetails>> FetchSuppliersInfo(string itemId)
        {
            var item = new CatlogRequestItem { Id = itemId, GetBinInfo = false };
            var response = await DataManager.Instance.GetSuppliersOffline(new List<CatlogRequestItem> { item });
            // Success needs a non-null response whose status text equals "OK".
            if (response != null && response.ResponseMessage.Status != null && response.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
            {
                App.LoggingService.Debug("Catalog info recived successfully", 994, "FetchSuppliersInfo");
                // Free-issue replenishment also needs the first returned item to list at least one
                // supplier. Other transaction types succeed on the status alone.
                if (configuration.TransactionType == TransactionType.FreeIssueReplenishment)
                {
                    // Comparing with true turns a null anywhere in the chain into false.
                    if (response?.ResponseMessage?.Body?.Items?.Item[0]?.Suppliers?.Supplier?.Any() == true)
                    {
                        return new Tuple<bool, ResponseDetails>(true, response);
                    }
                    return new Tuple<bool, ResponseDetails>(false, response);
                }
                return new Tuple<bool, ResponseDetails>(true, response);
            }
            // On failure the page is re-enabled and the error alert is awaited before returning
            // false. The response returned here may be null.
            IsEnabled = true;
            App.LoggingService.Debug($"Could not retrieve catalog information for {itemId}", 1012, "FetchSuppliersInfo");
            AudioManager.Instance.PlayError();
            await CustomAlertManager.Instance.DisplayAlert(AppResources.OperationErrorTitle, string.Concat(AppResources.NoInfoAlert, itemId), AppResources.OkButtonTitle);
            return new Tuple<bool, ResponseDetails>(false, response);
        }

        private async Task<Supplier> GetPrefferedSupplier(Item item)
        {
            // When no preferred record is stored, the method returns null and leaves the item
            // unchanged.
            var supplierDetails = await DataManager.Instance.SupplierRepository.GetPrefferedSupplierAsync(item.ItemID);
            Supplier preferredSupplier = null;
            if (supplierDetails != null)
            {
                var currency = await DataManager.Instance.CodeTypeSystemRepository.Get(c => c.ID == supplierDetails.CurrencyID);
                // This sets the preferred supplier name on the caller's item as a side effect.
                item._PrefSupplier = supplierDetails?.SupplierCompanyName;
                var componentItem = await DataManager.Instance.ComponentItemRepository.Get(i => i.ID == supplierDetails.SupplierItemID);
                preferredSupplier = new Supplier();
                preferredSupplier._Currency = currency?.Code;
                preferredSupplier._Price = Convert.ToString(supplierDetails.PurchasePrice);
                // The item number stays null if no matching component item is found.
                preferredSupplier._Id = componentItem?.ItemNumber;
            }
            return preferredSupplier;
        }
    }
}
