/*
 * Loads reference data from the local repositories and inventory data from the network into the
 * data manager's shared caches. The reference methods look up a user, fetch the references for the
 * configured company and that user's department, and convert them with _dAL2SALConverterDelta.
 * GetReferenceDetails also stores the result in _configuration.RefrenceDetails.
 * GetInventoryDetails pages through a REST endpoint, turns each page into database entity lists,
 * and assigns those lists to _userDatabase only after paging stops. An MPException or a SQLite
 * error becomes an error response built by GetCustomError, while any other exception is logged and
 * thrown again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net;
using Xamarin.Forms;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using QuasaLio.Logger;
using talrerio.im.Entity;
using Plugin.RestClient;
using static SQLite.SQLite3;
using SQLite;
using talrerio.im.Db_Entity;
using BusinessLayer = QuasaLio.BusinessLayer;
using System.Collections.Concurrent;
using SQLiteNetExtensions.Extensions;
using System.Runtime.InteropServices;
using System.Net.Http;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using ComponentItem = talrerio.im.Db_Entity.ComponentItem;
using Supplier = talrerio.im.Db_Entity.Supplier;
using ItemAlias = talrerio.im.Db_Entity.ItemAlias;
using Inventory = talrerio.im.Db_Entity.Inventory;
using InventoryBin = talrerio.im.Db_Entity.InventoryBin;
using ItemAttachments = talrerio.im.Db_Entity.ItemAttachments;

namespace talrerio.im.DM
{
    /// <summary>
    /// Data manager. Manages application cache, and sqllite database.
    /// </summary>
    public sealed partial class DataManager
    {
        #region first time network calls
        /// <summary>
        /// Builds a response for the currently configured user. On success the status text is "OK",
        /// _TotalRecords holds the number of references as a string, and the converted references
        /// are both returned in the body and cached in _configuration. A null list from the
        /// repository instead yields an empty Error and a null body.
        /// </summary>
        public async Task<ResponseDetails> GetReferenceDetails()
        {
            ResponseDetails responseDetails = _utility.GetEmptyResponse();
            try
            {
                // If no user matches, user?.DepartmentID is null, and the department argument is
                // built from that null value instead of the call failing.
                var user = await UserRepository.Get(x => x.ID == _configuration.UserID);
                var referenceList = await ReferenceRepository.GetAllReferences(Convert.ToString(_configuration.CompanyID), Convert.ToString(user?.DepartmentID));
                if (referenceList != null)
                {
                    responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                    responseDetails.ResponseMessage.Status._TotalRecords = referenceList.Count.ToString();
                    responseDetails.ResponseMessage.Body.References = _dAL2SALConverterDelta.DAL2SALReferences(referenceList);
                    // The cache is written only on this success path, so a failed call leaves any
                    // earlier cached references in place.
                    _configuration.RefrenceDetails = responseDetails.ResponseMessage.Body.References;
                }
                else
                {
                    responseDetails.ResponseMessage.Error = new Error();
                    responseDetails.ResponseMessage.Body = null;
                }
            }
            catch (MPException exx)
            {
                // The alert is awaited before the error response replaces the empty one. Every
                // MPException in this branch is reported with the no-internet code, whatever its
                // cause.
                await ShowExceptionAlert(exx);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, ((int)NetworkErrorCode.NoInternet).ToString());
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in GetReferenceDetails API : " + ex.Message);
                // Any SQLite failure in this method is reported with the insert error code and the
                // exception's own message.
                responseDetails = GetCustomError(ex.Message, ((int)DatabaseErrorCode.InsertError).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetReferenceDetails API :" + ex.Message);
                // Other exceptions are not turned into a response, so callers must handle them.
                throw ex; ;
            }
            return responseDetails;
        }



        /// <summary>
        /// Does the same lookup as GetReferenceDetails but for a given user ID, and returns the
        /// converted references directly without touching _configuration. A null repository result
        /// yields null. Every exception is logged and rethrown, with no special case for network or
        /// SQLite errors.
        /// </summary>
        public async Task<References> GetReferenceByUser(Guid UserId)
        {
            try
            {
                var user = await UserRepository.Get(x => x.ID == UserId);
                var referenceList = await ReferenceRepository.GetAllReferences(Convert.ToString(_configuration.CompanyID), Convert.ToString(user?.DepartmentID));
                if (referenceList != null)
                {
                    return _dAL2SALConverterDelta.DAL2SALReferences(referenceList);
                }
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetReferenceDetails API :" + ex.Message);
                throw ex; ;
            }
            return null;
        }

        /// <summary>
        /// Downloads all inventory for one location in pages and stores it in _userDatabase. With
        /// no internet connection it returns null without any request or cache change. Otherwise it
        /// returns the last page response received, which after a normal run is the empty page that
        /// ended the loop, or else an error response from the catch blocks.
        /// </summary>
        public async Task<ResponseDetails> GetInventoryDetails(string companyMnemonic, string token, string appUrl, string locationMnemonic)
        {
            ResponseDetails responseDetails = null;
            try
            {
                if (IsConnectedToIntrenet())
                {
                    RestClient<talrerio.im.Entity.InventoryLocation> restClient = new RestClient<talrerio.im.Entity.InventoryLocation>();
                    var shouldGoNext = true;
                    var CurrentItem = 0;
                    // CurrentItem is the offset sent with the next page request, and pageSize is
                    // the number of rows asked for per request.
                    var pageSize = 3000;
                    // These lists collect rows across all pages. They are handed to _userDatabase
                    // only after the loop, so no single page's rows are assigned on their own.
                    List<ComponentItem> _componentItems = new List<ComponentItem>();
                    List<BundleComponent> _bundleComponents = new List<BundleComponent>();
                    List<ItemAttachments> _itemAttachments = new List<ItemAttachments>();
                    List<Supplier> _suppliers = new List<Supplier>();
                    List<ItemAlias> _itemAliases = new List<ItemAlias>();
                    List<InventoryBin> _inventoryBins = new List<InventoryBin>();
                    List<Inventory> _inventories = new List<Inventory>();

                    // Paging ends on the first null response, the first non-OK status text or the
                    // first page without inventories. There is no other limit on the number of
                    // pages.
                    while (shouldGoNext)
                    {
                        responseDetails = await restClient.GetInventoryDetailsPerformance(companyMnemonic, token, appUrl, locationMnemonic, CurrentItem, pageSize);
                        if (responseDetails != null)
                        {
                            if (responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                            {
                                var inventories = responseDetails.ResponseMessage.Body?.InventoryLocation?.Inventories;
                                // When inventories has entries, inventoryLocation is non-null, so
                                // reading its _Mnemonic below cannot fail on null.
                                var inventoryLocation = responseDetails.ResponseMessage.Body?.InventoryLocation;
                                if (inventories?.Count > 0)
                                {
                                    foreach (var inventory in inventories)
                                    {
                                        // Every inventory row produces one ComponentItem and one
                                        // Inventory, both keyed by the item number from ItemLite.
                                        // A missing ItemLite leaves those fields null rather than
                                        // skipping the row.
                                        ComponentItem _componentItem = new ComponentItem()
                                        {
                                            item_name = inventory.ItemLite?._ItemNumber,
                                            short_desc = inventory.ItemLite?._sDesc,
                                            long_desc = inventory.ItemLite?._lDesc,
                                            base_uom = inventory.ItemLite?._BaseUOM,
                                            image_url = inventory.ItemLite?._ImageUrl,
                                            company_mnemonic = inventory.ItemLite?._CompanyMnemonic
                                        };

                                        // Numeric quantities go through _utility.ConvertInt. The
                                        // conversion factor, issue UOM, replenishment method and
                                        // auto-replenish flag are copied as received.
                                        Inventory _inventory = new Inventory()
                                        {
                                            item_name = inventory.ItemLite?._ItemNumber,
                                            loc_mnemonic = inventoryLocation._Mnemonic,
                                            max = _utility.ConvertInt(inventory._Max),
                                            min = _utility.ConvertInt(inventory._Min),
                                            qoh = _utility.ConvertInt(inventory._Qty),
                                            pxfer_in_q = _utility.ConvertInt(inventory._OpenTransferInQty),
                                            pxfer_out_q = _utility.ConvertInt(inventory._OpenTransferOutQty),
                                            p_issue_q = _utility.ConvertInt(inventory._OpenIssueQty),
                                            p_restock_q = _utility.ConvertInt(inventory._OpenRestockQty),
                                            repl_method = inventory._ReplinishmentMethod,
                                            roq = _utility.ConvertInt(inventory._ROQ),
                                            uom_conv_factor = inventory._IssueConversionFactor,
                                            issue_uom = inventory._IssueUOM,
                                            auto_replenish = inventory._IsAutoReplenish,
                                            crit = _utility.ConvertInt(inventory._Critical)
                                        };

                                        // Each bin is added both to the inventory's own list and
                                        // to the flat list for the bin table. Its item_n_loc is
                                        // read from _inventory after the inventory's fields have
                                        // been set.
                                        if (inventory.Bins?.Count > 0)
                                        {
                                            var inventoryBins = new List<InventoryBin>();
                                            foreach (var invBin in inventory.Bins)
                                            {
                                                InventoryBin _inventoryBin = new InventoryBin()
                                                {
                                                    map = invBin._Map,
                                                    qoh = invBin._QOH,
                                                    item_n_loc = _inventory.item_n_loc
                                                };
                                                inventoryBins.Add(_inventoryBin);
                                                _inventoryBins.Add(_inventoryBin);
                                            }
                                            _inventory.InventoryBins = inventoryBins;
                                        }

                                        // is_bundle is set only when the item is flagged as a
                                        // bundle and has at least one component. A flagged bundle
                                        // with no components stays a plain item with no component
                                        // rows.
                                        if (inventory.ItemLite != null && inventory.ItemLite._IsBundle)
                                        {
                                            if (inventory.ItemLite?.Components?.Count > 0)
                                            {
                                                _componentItem.is_bundle = true;
                                                foreach (var component in inventory.ItemLite.Components)
                                                {
                                                    // Each component row links the bundle's item number
                                                    // to the component's item number. A quantity that is
                                                    // not an integer, such as "2.5" or null, is stored
                                                    // as 0.
                                                    BundleComponent _bundleComponent = new BundleComponent
                                                    {
                                                        is_required = component._IsRequired,
                                                        item_name = inventory.ItemLite._ItemNumber,
                                                        component_name = component._ItemNumber,
                                                        qty = int.TryParse(component._Qty, out int qty) ? qty : 0

                                                    };
                                                    _bundleComponents.Add(_bundleComponent);
                                                }
                                            }
                                        }

                                        // Attachments, and the aliases below, get one row per
                                        // entry, each tagged with the owning item number.
                                        if (inventory.ItemLite?.Attachments?.Count > 0)
                                        {
                                            foreach (var attachment in inventory.ItemLite.Attachments)
                                            {
                                                ItemAttachments _itemAttachment = new ItemAttachments()
                                                {
                                                    name = attachment._Name,
                                                    item_name = inventory.ItemLite?._ItemNumber,
                                                    url = attachment._URL,
                                                    description = attachment._Description,
                                                    type = attachment._AttachmentType,
                                                };
                                                _itemAttachments.Add(_itemAttachment);
                                            }
                                        }

                                        // Only the preferred supplier is kept, so there is at most
                                        // one Supplier row per inventory row. The supplier's _Id
                                        // is stored as supplier_item_name.
                                        if (inventory.ItemLite?.PreferedSupplier != null)
                                        {
                                            Supplier _suppliers1 = new Supplier()
                                            {
                                                supplier_name = inventory.ItemLite.PreferedSupplier._Name,
                                                purch_min = inventory.ItemLite.PreferedSupplier._PurchMin,
                                                purch_mult = inventory.ItemLite.PreferedSupplier._PurchMult,
                                                purch_uom = inventory.ItemLite.PreferedSupplier._PurchUOM,
                                                price = inventory.ItemLite.PreferedSupplier._Price,
                                                pref_supplier = inventory.ItemLite.PreferedSupplier._PrefSupplier,
                                                currency = inventory.ItemLite.PreferedSupplier._Currency,
                                                supplier_item_name = inventory.ItemLite.PreferedSupplier._Id,
                                                item_name = inventory.ItemLite._ItemNumber
                                            };
                                            _suppliers.Add(_suppliers1);
                                        }

                                        if (inventory.ItemLite?.Aliases?.Count > 0)
                                        {
                                            foreach (var alias in inventory.ItemLite.Aliases)
                                            {
                                                ItemAlias _itemAlias = new ItemAlias()
                                                {
                                                    value = alias._Value,
                                                    is_active = alias._IsActive,
                                                    item_name = inventory.ItemLite?._ItemNumber
                                                };
                                                _itemAliases.Add(_itemAlias);
                                            }
                                        }
                                        _componentItems.Add(_componentItem);
                                        _inventories.Add(_inventory);
                                    }
                                    // The offset advances only after a page that had inventories.
                                    // For example, a location with 7000 rows is requested at
                                    // offsets 0, 3000 and 6000, and the fourth request, at 9000,
                                    // is the one expected to come back empty and stop the loop.
                                    CurrentItem = CurrentItem + pageSize;
                                }
                                else
                                {
                                    App.LoggingService.Debug("Empty inventory details");
                                    shouldGoNext = false;
                                }
                            }
                            else
                            {
                                // A non-OK page ends paging, but the rows from earlier pages are
                                // still assigned to _userDatabase below. This failing response is
                                // what the method returns.
                                App.LoggingService.Debug("Failed to get inventory details");
                                shouldGoNext = false;
                            }
                        }
                        else
                        {
                            App.LoggingService.Debug("Failed to get inventory details");
                            shouldGoNext = false;
                        }
                    }
                    // These assignments run however the loop ended. If the first page fails or is
                    // empty, empty lists are assigned.
                    _userDatabase.ComponentItems = _componentItems;
                    _userDatabase.BundleComponents = _bundleComponents;
                    _userDatabase.ItemAttachments = _itemAttachments;
                    _userDatabase.Suppliers = _suppliers;
                    _userDatabase.ItemAliases = _itemAliases;
                    _userDatabase.Inventories = _inventories;
                    _userDatabase.InventoryBins = _inventoryBins;

                    // Clearing the locals drops only these references; the list objects stay
                    // reachable through _userDatabase.
                    restClient = null;
                    _componentItems = null;
                    _bundleComponents = null;
                    _itemAttachments = null;
                    _suppliers = null;
                    _itemAliases = null;
                    _inventoryBins = null;
                    _inventories = null;                  
                }
            }
            catch (MPException exx)
            {
                await ShowExceptionAlert(exx);
                // As in GetReferenceDetails, any MPException maps to the no-internet code. If it
                // is raised during paging, the _userDatabase assignments are skipped.
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, ((int)NetworkErrorCode.NoInternet).ToString());
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in GetInventoryDetails API : " + ex.Message);
                // A SQLite error here also returns the insert error code together with the
                // exception message.
                responseDetails = GetCustomError(ex.Message, ((int)DatabaseErrorCode.InsertError).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetInventoryDetails API :" + ex.Message);
                // Other exceptions are logged and rethrown. One raised during paging leaves
                // _userDatabase unassigned by this call.
                throw ex; ;
            }
            return responseDetails;
        }

        #endregion
    }
}
