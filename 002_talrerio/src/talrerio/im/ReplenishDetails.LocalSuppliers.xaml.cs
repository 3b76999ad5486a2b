/*
 * Looks up one item's suppliers in the local offline store and, for free-issue replenishment,
 * copies them onto the item. It returns true when the lookup reports OK status, and false
 * otherwise.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using System.Threading.Tasks;
using talrerio.im.Entity;
using System.Collections.Generic;
using talrerio.im.DM;
using System.Net;
using System.Diagnostics;

namespace talrerio.im
{
	public partial class ReplenishDetails : BasePage
	{
		private async Task<bool> FetchSuppliersInfoFromLocalDB(string itemId, Item item)
		{
			// Asks about this one item only, without bin information.
			var catalogRequestItem = new CatlogRequestItem { Id = itemId, GetBinInfo = false };
			var response = await DataManager.Instance.GetSuppliersOffline(new List<CatlogRequestItem> { catalogRequestItem });

			// The status is compared as text with the name of HttpStatusCode.OK, that is "OK".
			if (response != null && response.ResponseMessage.Status != null
				&& response.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
			{
				App.LoggingService.Debug("Catalog info recived successfully");

				// For other transaction types, an OK response is enough and item.Suppliers is left
				// untouched.
				if (_configuration.TransactionType == TransactionType.FreeIssueReplenishment)
				{
					if (response?.ResponseMessage?.Body?.Items?.Item?.FirstOrDefault()?.Suppliers?.Supplier?.Any() == true)
					{
						item.Suppliers = response?.ResponseMessage?.Body?.Items?.Item?.FirstOrDefault()?.Suppliers;
					}
					else
					{
						// Free-issue replenishment fails when the first returned item has no
						// suppliers.
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}
}
