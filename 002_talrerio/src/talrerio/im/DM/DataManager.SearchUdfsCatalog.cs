/*
 * Ranks in-memory inventory search hits and returns one page of them, and wraps local repository
 * lookups for users, user-defined fields, item aliases and supplier catalogs in ResponseDetails
 * envelopes. Each lookup starts from _utility.GetEmptyResponse(), fills Status and Body when the
 * repository returns data, and otherwise sets an Error and nulls the Body. An MPException shows an
 * alert and becomes a network error response, a SQLiteException is logged and becomes a database
 * error response, and any other exception is logged and rethrown. Loading UDFs also writes
 * per-type groups into the shared _configuration. Return item details go to a REST client, and
 * only when the device is online.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using talrerio.im.Utility;
using talrerio.im.Entity;
using Plugin.RestClient;
using QuasaLio;
using QuasaLio.Helpers;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using QuasaLio.Logger;
using QuasaLio.Sync.DAL;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using Users = QuasaLio.BusinessLayer.Entity.DeltaEntities.Users;
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.BusinessLayer.Utility.DeltaSync;
using QuasaLio.DAL;
using SQLite;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {
        (int TotalCount, List<ItemInventoryModel> Items) SortSearchedItemsByRank(List<ItemInventoryModel> list, string searchStr, int startIndex, int limit)
        {
            // Stays null until the ranked and filtered items are copied into it below. The method
            // returns a tuple of the filtered total and one page, not this whole list.
            List<ItemInventoryModel> newList = null;
            List<DeltaInventorySearchEntity> deltaInventorySearchEntities;
            // Trims and upper-cases the query once, so the exact-match checks below compare
            // upper-cased text with upper-cased text. A null searchStr throws here.
            searchStr = searchStr.Trim().ToUpper();

            // Wraps each item so it can carry two separate scores: RankId for item-number hits and
            // RankDesc for short-description hits.
            deltaInventorySearchEntities = (from s in list
                                            select
                                        new DeltaInventorySearchEntity
                                        {
                                            ComponentItem = s
                                        }).ToList<DeltaInventorySearchEntity>();

            // Splits only on single spaces. For example, "BOLT HEX 10MM ZINC" yields four tokens,
            // and only the first three are scored.
            var searchKeyWords = searchStr.Split(' ');
            if (searchKeyWords != null && searchKeyWords.Count() > 3)
            {
                searchKeyWords = searchKeyWords.Take(3).Select(i => i.ToString()).ToArray();
            }

            foreach (var item in deltaInventorySearchEntities)
            {

                // A full match of the whole query against the item number or description adds one
                // point, on top of the per-token points added below.
                if (searchStr.Equals(item.ComponentItem.ItemNumber.ToUpper()))
                    item.RankId++;

                if (searchStr.Equals(item.ComponentItem.ShortDescription.ToUpper()))
                    item.RankDesc++;

                if (searchKeyWords != null && searchKeyWords.Length > 0)
                {
                    // Each token can add at most one point to each score. For example, with the
                    // query "HEX BOLT", an item numbered "HEX-1" with description "HEX BOLT" gets
                    // RankId 1 from the token "HEX" and RankDesc 3: one for the full match and one
                    // for each token.
                    for (int i = 0; i < searchKeyWords.Length; i++)
                    {
                        if (item.ComponentItem.ItemNumber.ToUpper().Contains(searchKeyWords[i].ToUpper()))
                        {
                            item.RankId++;
                        }

                        if (item.ComponentItem.ShortDescription.ToUpper().Contains(searchKeyWords[i].ToUpper()))
                        {
                            item.RankDesc++;
                        }
                    }
                }
            }

            // The sort order comes from DeltaInventoryItemComparer. Because the filtered list is
            // reversed afterwards, the page order is the opposite of that comparer's order.
            var comparer = new DeltaInventoryItemComparer();
            deltaInventorySearchEntities.Sort(comparer);
            newList = new List<ItemInventoryModel>();
            foreach (var item in deltaInventorySearchEntities)
            {
                // Keeps an item when RankId is non-negative or when RankDesc is positive. This
                // filter runs after sorting, so the relative order of the kept items does not
                // change.
                if (item.RankId >= 0 || item.RankDesc > 0)
                    newList.Add(item.ComponentItem);
            }

            newList.Reverse();

            // Clamps the page to the items that remain. With 25 items, startIndex 20 and limit 10,
            // 25 > 30 is false, so range is 5 and items 20 to 24 are returned. If startIndex is
            // greater than the count, range is negative and GetRange throws
            // ArgumentOutOfRangeException.
            int range = (newList.Count > startIndex + limit) ? limit : newList.Count - startIndex;

            // The first value is the size of the whole filtered list, which callers can use for
            // paging, not the size of the returned page.
            return (newList.Count, newList.GetRange(startIndex, range));
        }

        public async Task<ResponseDetails> GetUserDetailsList(string companyMnemonic, string token, string appUrl, string locMnemonic, int startIndex, int limit, string searchStr = null)
        {
            ResponseDetails responseDetails = null;
            try
            {
                responseDetails = _utility.GetEmptyResponse();
                List<Users> items;
                // A null searchStr means list every user with paging. Any other value, including
                // an empty string, goes through SearchUsers.
                if (searchStr == null)
                {
                    items = await UserRepository.GetAllUsers(startIndex, limit);
                }
                else
                {
                    items = await UserRepository.SearchUsers(searchStr, startIndex, limit);
                }
                if (items != null)
                {
                    responseDetails.ResponseMessage.Body.Users = _dAL2SALConverterDelta.DAL2SALUserDetailList(items);
                    responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                    // The total record count comes from a second, unpaged fetch of every user, so
                    // it counts all users even when searchStr narrowed the page. A null result
                    // from that fetch leaves the field as an empty string.
                    responseDetails.ResponseMessage.Status._TotalRecords = Convert.ToString((await UserRepository.GetAllUsers(0, int.MaxValue))?.Count());

                }
                else
                {
                    // A null repository result is reported as an Error with no Body, not as an
                    // empty user list.
                    responseDetails.ResponseMessage.Body = null;
                    responseDetails.ResponseMessage.Error = new Error();
                }
            }
            catch (MPException ex)
            {
                // Shows the exception to the user before returning the generic network error
                // response.
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(AppResources.NetworkError, ((int)Constants.WSExceptions.MPException).ToString());
            }
            catch (SQLiteException ssex)
            {
                App.LoggingService.Info($"Database exception in GetUserDetailsList API : " + ssex.Message, null);
                responseDetails = GetCustomError(ssex.Message, ((int)Constants.WSExceptions.DBException).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"Exception in GetUserDetailsList API :" + ex.Message, null);
                // Errors other than MPException and SQLiteException are only logged here and reach
                // the caller as exceptions, not as error responses.
                throw ex;
            }
            return responseDetails;
        }

        /// <summary>
        /// Runs through the singleton Instance with the current configuration and all UDF types,
        /// and discards the response. The effect that matters is the configuration update that
        /// GetUdfDetails makes on success.
        /// </summary>
        public async Task GetUdfs() =>
            await Instance.GetUdfDetails(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, Constants.ALL_UDF_TYPES);

        public async Task<ResponseDetails> GetUdfDetails(string companyMnemonic, string token, string appUrl, string objectName)
        {
            ResponseDetails responseDetails = null;
            try
            {
                responseDetails = _utility.GetEmptyResponse();
                // Fetches UDFs by company ID, converted to a string. The objectName argument takes
                // no part in the query.
                List<UdfModel> items = await UdfRepository.GetUdfs(Convert.ToString(_configuration.CompanyID));
                if (items != null)
                {
                    responseDetails.ResponseMessage.Body.UDFs = _dAL2SALConverterDelta.DAL2SALIssueUDFs(items);
                    responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                    responseDetails.ResponseMessage.Status._TotalRecords = items.Count.ToString();
                    // addudfs into configuration
                    AddUDFIntoConfiguration(_configuration, responseDetails.ResponseMessage.Body.UDFs);
                }

                // Also covers the case where the converter returned null for a non-null repository
                // result, so a response with a null UDF list is turned into an error.
                if (responseDetails.ResponseMessage.Body.UDFs == null)
                {
                    responseDetails.ResponseMessage.Error = new Error();
                    responseDetails.ResponseMessage.Body = null;
                }
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(AppResources.NetworkError, ((int)Constants.WSExceptions.MPException).ToString());
            }
            catch (SQLiteException ssex)
            {
                App.LoggingService.Info($"Database exception in GetUdfDetails API : " + ssex.Message, null);
                responseDetails = GetCustomError(ssex.Message, ((int)Constants.WSExceptions.DBException).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"Exception in GetUdfDetails API :" + ex.Message, null);
                throw ex;
            }
            return responseDetails;
        }

        public void AddUDFIntoConfiguration(Configuration configuration, UDFs udfsobj)
        {
            // Splits the UDFs into nine groups by exact, case-sensitive match of _ObjectName. A
            // UDF whose object name matches none of the constants is not stored anywhere.
            var issueUDFs = udfsobj?.UDF?.Where(x => x._ObjectName == Constants.UDF_TYPE_ISSUE)?.ToList();
            var transferUDFs = udfsobj?.UDF?.Where(x => x._ObjectName == Constants.UDF_TYPE_Transfer)?.ToList();
            var transferRecieveUDFs = udfsobj?.UDF?.Where(x => x._ObjectName == Constants.UDF_TYPE_TransferRecieve)?.ToList();
            var destockUDFs = udfsobj?.UDF?.Where(x => x._ObjectName == Constants.UDF_TYPE_DESTOCK)?.ToList();
            var SupplemantalRestockUDFs = udfsobj?.UDF?.Where(x => x._ObjectName == Constants.UDF_TYPE_RESTOCK)?.ToList();
            var cycleCountUDFs = udfsobj?.UDF?.Where(x => x._ObjectName == Constants.UDF_TYPE_CYCLECOUNT)?.ToList();
            var returnUDFs = udfsobj?.UDF?.Where(x => x._ObjectName == Constants.UDF_TYPE_RETURN)?.ToList();
            var restockRecieveUDFs = udfsobj?.UDF?.Where(x => x._ObjectName == Constants.UDF_TYPE_RestockRecieve)?.ToList();
            var crTransferUDFs = udfsobj?.UDF?.Where(x => x._ObjectName == Constants.CREATE_TRANSFER_REQ)?.ToList();
            // An empty or missing group sets its property to null rather than to an empty UDFs
            // object. A null udfsobj therefore clears all nine properties, including any earlier
            // values.
            configuration.IssueUdfDetails = issueUDFs?.Count > 0 ? new UDFs { UDF = issueUDFs } : null;
            configuration.TransferUdfDetails = transferUDFs?.Count > 0 ? new UDFs { UDF = transferUDFs } : null;
            configuration.TransferRecieveUdfDetails = transferRecieveUDFs?.Count > 0 ? new UDFs { UDF = transferRecieveUDFs } : null;
            configuration.DestockUdfDetails = destockUDFs?.Count > 0 ? new UDFs { UDF = destockUDFs } : null;
            configuration.SupplementalRestockUdfDetails = SupplemantalRestockUDFs?.Count > 0 ? new UDFs { UDF = SupplemantalRestockUDFs } : null;
            configuration.CycleCountUdfDetails = cycleCountUDFs?.Count > 0 ? new UDFs { UDF = cycleCountUDFs } : null;
            configuration.ReturnUdfDetails = returnUDFs?.Count > 0 ? new UDFs { UDF = returnUDFs } : null;
            configuration.RestockRecieveUdfDetails = restockRecieveUDFs?.Count > 0 ? new UDFs { UDF = restockRecieveUDFs } : null;
            configuration.CreateTransferUdfDetails = crTransferUDFs?.Count > 0 ? new UDFs { UDF = crTransferUDFs } : null;
        }

        public async Task<ResponseDetails> GetItemAliasDetails(string companyMnemonic, string token, string appUrl, List<RequestItem> reqItemList)
        {
            ResponseDetails responseDetails = null;
            try
            {
                responseDetails = _utility.GetEmptyResponse();

                // Looks up the requested items together with their aliases, and converts them with
                // the delta converter.
                var result = await ComponentItemRepository.GetItemsWithAlias(reqItemList);
                if (result != null)
                {
                    responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                    responseDetails.ResponseMessage.Status._TotalRecords = result.Count.ToString();
                    responseDetails.ResponseMessage.Body.Items = _dAL2SALConverterDelta.DAL2SALComponentItemWithAliases(result);
                }
                else
                {
                    responseDetails.ResponseMessage.Error = new Error();
                    responseDetails.ResponseMessage.Body = null;
                }
                // Success and null-result responses return from inside the try block. The return
                // after the catch blocks is reached only when an MPException or a SQLiteException
                // was turned into an error response.
                return responseDetails;
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(AppResources.NetworkError, ((int)Constants.WSExceptions.MPException).ToString());
            }
            catch (SQLiteException ssex)
            {
                App.LoggingService.Info($"Database exception in GetItemAliasDetails API : " + ssex.Message, null);
                responseDetails = GetCustomError(ssex.Message, ((int)Constants.WSExceptions.DBException).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"Exception in GetItemAliasDetails API :" + ex.Message, null);
                throw ex;
            }
            return responseDetails;
        }

        public async Task<ResponseDetails> GetCatalogDetails(string companyMnemonic, string token, string appUrl, List<CatlogRequestItem> reqItemList, bool forceOffline = false)
        {
            ResponseDetails responseDetails = null;
            try
            {
                responseDetails = _utility.GetEmptyResponse();
                // The same pattern as the alias lookup, but the items are joined with their
                // suppliers. The forceOffline flag is not read.
                var result = await ComponentItemRepository.GetItemsWithSupplier(reqItemList);
                if (result != null)
                {
                    responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                    responseDetails.ResponseMessage.Status._TotalRecords = result.Count.ToString();
                    responseDetails.ResponseMessage.Body.Items = _dAL2SALConverterDelta.DAL2SALComponentItemWithSupplier(result);
                }
                else
                {
                    responseDetails.ResponseMessage.Error = new Error();
                    responseDetails.ResponseMessage.Body = null;
                }
                return responseDetails;
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(AppResources.NetworkError, ((int)Constants.WSExceptions.MPException).ToString());
            }
            catch (SQLiteException ssex)
            {
                App.LoggingService.Info($"Database exception in companyMnemonic API : " + ssex.Message, null);
                responseDetails = GetCustomError(ssex.Message, ((int)Constants.WSExceptions.DBException).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"Exception in companyMnemonic API :" + ex.Message, null);
                throw ex;
            }
            return responseDetails;
        }

        //comman offline

        public async Task<ResponseDetails> GetSuppliersOffline(List<CatlogRequestItem> reqItemList)
        {
            ResponseDetails responseDetails = null;
            try
            {
                responseDetails = _utility.GetEmptyResponse();
                // Unlike GetCatalogDetails, this reads through _componentItemRepo and converts
                // with _dAL2SALConverter rather than the delta repository and the delta converter.
                var result = await _componentItemRepo.GetItemsWithSupplier(reqItemList);
                if (result != null)
                {
                    responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                    responseDetails.ResponseMessage.Status._TotalRecords = result.Count.ToString();
                    responseDetails.ResponseMessage.Body.Items = _dAL2SALConverter.DAL2SALComponentItemWithSupplier(result);
                }
                else
                {
                    responseDetails.ResponseMessage.Error = new Error();
                    responseDetails.ResponseMessage.Body = null;
                }
                return responseDetails;
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(AppResources.NetworkError, ((int)Constants.WSExceptions.MPException).ToString());
            }
            catch (SQLiteException ssex)
            {
                App.LoggingService.Info($"Database exception in companyMnemonic API : " + ssex.Message, null);
                responseDetails = GetCustomError(ssex.Message, ((int)Constants.WSExceptions.DBException).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"Exception in companyMnemonic API :" + ex.Message, null);
                throw ex;
            }
            return responseDetails;
        }

        public async Task<bool> GetReturnItemDetails(string companyMnemonic, string token, string appUrl,
           string locMnemonic, int endIndex)
        {
            // When there is no connection, no request is made and the method returns false.
            // Callers cannot tell this false from a false returned by the server call.
            if (IsConnectedToIntrenet())
            {
                // A new RestClient<bool> is created on each call, and the request parameters are
                // passed through unchanged.
                var rest = new RestClient<bool>();
                return await rest.GetReturnItemDetails(companyMnemonic, token, appUrl, locMnemonic, endIndex);
            }
            return false;
        }
    }
}
