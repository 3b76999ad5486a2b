/*
 * Wraps the calls an inventory app makes to its mobile API. Most methods first check the company
 * mnemonic. They then ask a fresh Common helper to build a request envelope and send it through
 * GetHttpContentResponse, passing the caller's token and endpoint URL. UserLoginAsync picks the
 * endpoint from the login's app mode and returns it in APPEndpoint; the other envelope methods
 * take the endpoint as an AppUrl argument. Posting methods serialize their items into an Envelope
 * as JSON and rewrite quoted leading underscores to '@' before embedding the text. Two methods
 * split long item lists into batches, drive the shared AppLoaderViewModel progress indicator and
 * merge the items from all responses, and some methods rethrow exceptions while others log them
 * and return null.
 */
using QuasaLio.Logger;
using talrerio.im.Controls;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Newtonsoft.Json;
using QuasaLio.BusinessLayer.Utility;

namespace Plugin.RestClient
{
    /// <summary>
    /// T is used only by GetAsync, PutAsync and DeleteAsync; every envelope-based method returns
    /// ResponseDetails or bool whatever T is.
    /// </summary>
    public class RestClient<T>
    {
        /// <summary>
        /// The four named endpoint URLs are read from the business-layer configuration when each
        /// instance is created; the ?. leaves a URL null when that mode's entry is null, and
        /// UserLoginAsync passes such a null URL on unchanged.
        /// </summary>
        private readonly string ProductionAppUrl = QuasaLio.BusinessLayer.ConfigurationService.Configuration["Production"]?.MobileAPI;
        private readonly string QaAppUrl = QuasaLio.BusinessLayer.ConfigurationService.Configuration["QA"]?.MobileAPI;
        private readonly string DevAppUrl = QuasaLio.BusinessLayer.ConfigurationService.Configuration["Dev"]?.MobileAPI;
        private readonly string TestAppUrl = QuasaLio.BusinessLayer.ConfigurationService.Configuration["Test"]?.MobileAPI;

        /// <summary>
        /// Taken from the ConfigurationManager singleton at construction.
        /// </summary>
        talrerio.im.Entity.Configuration _configuration = ConfigurationManager.Instance.Configuration;

        /// <summary>
        /// Every public envelope method stores a new Common here before building its envelope, so
        /// the field holds the helper of the most recent call on this instance; the duplicate loops
        /// in the two batching methods reuse whatever helper the last batch stored.
        /// </summary>
        Common utility;
        
        /// <summary>
        /// Plain REST read that bypasses the envelope mechanism and always targets the QA URL,
        /// whatever mode the user logged in with.
        /// </summary>
        public async Task<List<T>> GetAsync()
        {
            var httpClient = new HttpClient();
            // The body must be a JSON array of T for the List<T> conversion to succeed; HttpClient
            // throws on a non-success status here.
            var json = await httpClient.GetStringAsync(QaAppUrl);
            var items = JsonConvert.DeserializeObject<List<T>>(json);
            return items;
        }

        /// <summary>
        /// Static, so each closed RestClient&lt;T&gt; type keeps one value shared by all its
        /// instances; only a successful UserLoginAsync writes it.
        /// </summary>
        static string company = string.Empty;
        /// <summary>
        /// Static and shared like company; every login with a recognised mode overwrites it before
        /// the request is sent, whether or not the login then succeeds.
        /// </summary>
        static string Appurl = null;

        /// <summary>
        /// Picks the endpoint from loginDetails.AppMode, posts the login envelope without a token,
        /// and on success records the company from the returned token. It returns null for null
        /// input or an unknown mode, and otherwise returns the server response whether or not it
        /// succeeded.
        /// </summary>
        public async Task<ResponseDetails> UserLoginAsync(LoginDetails loginDetails)
        {
            talrerio.im.App.LoggingService.Debug("UserLoginAsync()");
            ResponseDetails responseObject = null;
            try
            {
                // A null loginDetails skips every step and falls through to return the still-null
                // responseObject.
                if (loginDetails != null)
                {
                    utility = new Common();

                    // Mode names are matched case-sensitively, so "qa" reaches the default branch.
                    // An unknown mode returns null before any request is made, and "Custom" takes
                    // the URL the user typed.
                    switch (loginDetails.AppMode)
                    {
                        case "QA":
                            Appurl = QaAppUrl;
                            break;
                        case "Test":
                           Appurl = TestAppUrl;
                            break;
                        case "Dev":
                            Appurl = DevAppUrl;
                            break;
                        case "Production":
                            Appurl = ProductionAppUrl;
                            break;
                        case "Custom":
                            Appurl = loginDetails.CustomAppUrl;
                            break;
                        default:
                            return null;
                    }
                    #region envelope
                    string envelope = utility.GetLoginEnvelope(loginDetails);
                    // Only the call happens here; its returned envelope is discarded.
                    _ = utility.GetLoginForEncryptPWDEnvelope(loginDetails);
                    #endregion
                    // The token argument is null because no session token exists before login.
                    responseObject = await utility.GetHttpContentResponse(null, Appurl, envelope, "Login");
                    if (MPValidation.IsResponseMessageOK(responseObject))
                    {
                        // Takes the text between the first '=' and the following '&' in the token.
                        // For example, "x=ABC&y=1" splits on '=' into "x", "ABC&y" and "1";
                        // element 1 split on '&' gives "ABC". A token with no '=' makes index 1
                        // throw IndexOutOfRangeException, which the catch logs and rethrows.
                        company = responseObject.ResponseMessage.Body.User._Token.Split(new char[] { '=' })[1].Split(new char[] { '&' })[0].ToString();
                        // Hands the chosen URL back to the caller, which is how later methods
                        // receive their AppUrl.
                        responseObject.APPEndpoint = Appurl;
                        return responseObject;
                    }
                    // An unsuccessful response carrying at least one error detail gets extra text
                    // built from it by Common, and that text is written to the Info log; the
                    // response itself is still returned below.
                    if (responseObject?.ResponseMessage?.Error?.ErrorDetails?.ErrorDetail?.Any() == true)
                    {
                        string envelopeForgotPwd = utility.GetLoginEncryptPWDEnvelopeResponse(responseObject);
                        talrerio.im.App.LoggingService.Info(envelopeForgotPwd);
                    }
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                // Only the message is logged; the exception then propagates to the caller.
                talrerio.im.App.LoggingService.Info(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Requests the company details with the session token. An empty or null mnemonic returns
        /// null without a request, and any exception is rethrown. The getters below follow the same
        /// shape: a new Common, one envelope, one request.
        /// </summary>
        public async Task<ResponseDetails> GetCompanyDetails(string CompanyMnemonic, string Token, string AppUrl)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetCompanyEnvelope(CompanyMnemonic);

                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Company detail");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Same flow as GetCompanyDetails, but the envelope also carries the user name. It passes
        /// the same "Company detail" label text to GetHttpContentResponse.
        /// </summary>
        public async Task<ResponseDetails> GetTermsAndConditions(string CompanyMnemonic, string username, string Token, string AppUrl)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetTermsAndCondtions(CompanyMnemonic, username);

                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Company detail");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Sends an envelope built from company, user name and email; a null or empty mnemonic
        /// returns null with no request, and exceptions are rethrown.
        /// </summary>
        public async Task<ResponseDetails> GetOTP(string companyMnemonic, string username, string email, string token, string appUrl)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(companyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetOTP(companyMnemonic, username, email);

                    responseObject = await utility.GetHttpContentResponse(token, appUrl, envelope, "Getting otp");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Like GetOTP, but the envelope also carries the id and the code the user entered.
        /// </summary>
        public async Task<ResponseDetails> SubmitOTP(string companyMnemonic, string username, string email, string id, string otp, string token, string appUrl)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(companyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.SubmitOTP(companyMnemonic, username, email, id, otp);

                    responseObject = await utility.GetHttpContentResponse(token, appUrl, envelope, "Submitting otp");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Pages through inventory transaction history with Start and Limit and filters it by
        /// location and txTypes. The date range is widened at its start before it is sent.
        /// </summary>
        public async Task<ResponseDetails> GetRecentTransactions(string CompanyMnemonic, string LocationMnemonic, string txTypes, DateTime fromDate, DateTime toDate, Int32 Start, Int32 Limit, string Token, string AppUrl)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    // 'T' and 'Z' are literal characters, so each DateTime is written as it
                    // stands, with no conversion to UTC.
                    string format = "yyyy-MM-dd'T'HH:mm:ss'Z'";
                    utility = new Common();
                    // Only fromDate is shifted, by 72 hours. A fromDate of noon on one day is sent
                    // as noon three days earlier, while toDate goes out unchanged.
                    string envelope = utility.GetRecentTransactions(CompanyMnemonic, LocationMnemonic, txTypes, fromDate.AddHours(-72).ToString(format), toDate.ToString(format), Start, Limit);

                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "InvTxHistory");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                // Adds a method-specific prefix to the Info log before rethrowing, unlike the
                // silent rethrows of the other getters.
                talrerio.im.App.LoggingService.Info("Exception in GetRecentTransactions API :" + ex.Message);
                throw ex;
            }

        }



        /// <summary>
        /// Requests the company's locations, passing the string "false" as the envelope builder's
        /// second argument.
        /// </summary>
        public async Task<ResponseDetails> GetLocationDetails(string CompanyMnemonic, string Token, string AppUrl)
        {
            ResponseDetails responseObject = null;
            try
            {
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetCompanyLocationEnvelope(CompanyMnemonic, "false");
                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Location");
                }
                return responseObject;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        /// <summary>
        /// Same flow as GetCompanyDetails, using the reference envelope.
        /// </summary>
        public async Task<ResponseDetails> GetReferenceDetails(string CompanyMnemonic, string Token, string AppUrl)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetReferenceEnvelope(CompanyMnemonic);

                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Reference detail");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// objectName is passed to the envelope builder along with the company.
        /// </summary>
        public async Task<ResponseDetails> GetUdfDetails(string CompanyMnemonic, string Token, string AppUrl, string objectName)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetUdfDetailsEnvelope(CompanyMnemonic, objectName);

                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "UDF detail");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// getBundles defaults to false and is handed to the envelope builder unchanged.
        /// </summary>
        public async Task<ResponseDetails> GetInventoryDetails(string CompanyMnemonic,
            string Token,
            string AppUrl,
            string LocationMnemonic,
            bool getBundles = false)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetInventoryDetailsEnvelope(CompanyMnemonic, LocationMnemonic, getBundles);
                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Inventory detail");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Paged variant of GetInventoryDetails: Start and Limit go into the envelope, while the
        /// bundle flag is not passed.
        /// </summary>
        public async Task<ResponseDetails> GetInventoryDetailsPerformance(string CompanyMnemonic, string Token, string AppUrl, string LocationMnemonic, int Start, int Limit)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetInventoryDetailsEnvelopePerformance(CompanyMnemonic, LocationMnemonic, Start, Limit);
                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Inventory detail");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The whole reqItemList goes into one envelope, with no batching.
        /// </summary>
        public async Task<ResponseDetails> GetItemAliasDetails(string CompanyMnemonic, string Token, string AppUrl, List<RequestItem> reqItemList)
        {
            ResponseDetails responseObject = null;
            try
            {
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetItemAliasDetailsEnvelope(CompanyMnemonic, reqItemList);
                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Item alias");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Unlike the other getters, the result starts as an empty ResponseDetails, so an empty
        /// mnemonic returns that empty object rather than null.
        /// </summary>
        public async Task<ResponseDetails> GetCatalogDetails(string CompanyMnemonic, string Token, string AppUrl)
        {
            try
            {
                ResponseDetails responseObject = new ResponseDetails();
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetCatlogDetailsEnvelope(CompanyMnemonic);
                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Catalog Details");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fetches catalog details for a possibly long list by sending it in batches of at most
        /// REQUEST_LIST_SIZE_MAX. Repeated Ids are pulled out of each batch and sent one per
        /// request afterwards. Every item returned is merged into the last completed response,
        /// which is what the method returns.
        /// </summary>
        public async Task<ResponseDetails> GetCatalogDetailsV2(string CompanyMnemonic, string Token, string AppUrl, List<CatlogRequestItem> reqItemList)
        {
            try
            {
                ResponseDetails responseObject = null;
                // An empty list sends nothing and returns null; a null list makes Any() throw, and
                // that exception is rethrown.
                if (!string.IsNullOrEmpty(CompanyMnemonic) && reqItemList.Any())
                {
                    // The number of batches, rounded up. If the maximum were 50, a list of 120
                    // items would give 2.4, which rounds up to 3 batches.
                    double totalRequestCount = Math.Ceiling((double)reqItemList.Count / (double)Constants.REQUEST_LIST_SIZE_MAX);
                    var itemSkipped = 0;
                    var elementCount = Constants.REQUEST_LIST_SIZE_MAX;
                    // The progress bar is used only when there is more than one item.
                    var showPrgress = reqItemList.Count > 1;
                    List<CatlogRequestItem> duplicatItems = new List<CatlogRequestItem>();
                    List<Item> finalList = new List<Item>();

                    // The indicator is switched on only if it is not already visible; it is a
                    // shared singleton, so another operation may already be showing it.
                    if (!AppLoaderViewModel.Instance.ProgressPercentVisibility && showPrgress)
                    {
                        AppLoaderViewModel.Instance.ProgressPercentVisibility = true;
                    }

                    for (int i = 0; i < totalRequestCount; i++)
                    {
                        // With a maximum of 50 and 120 items, the offsets are 0, 50 and 100. The
                        // last batch shrinks to 120 - 100 = 20, so GetRange never reads past the
                        // end.
                        itemSkipped = Constants.REQUEST_LIST_SIZE_MAX * i;
                        if (itemSkipped + elementCount > reqItemList.Count)
                        {
                            elementCount = reqItemList.Count - itemSkipped;
                        }
                        List<CatlogRequestItem> subReqItemList = reqItemList.GetRange(itemSkipped, elementCount);

                        // Groups the batch by Id and keeps every occurrence after the first in
                        // each group. Duplicates are found only within one batch, not across
                        // batches.
                        IEnumerable<CatlogRequestItem> duplicates = subReqItemList.GroupBy(s => s.Id).SelectMany(grp => grp.Skip(1)).ToList();
                        // Removes every entry whose Id and company match a duplicate, including
                        // the first occurrence. With a batch of A, B, A for the same company,
                        // duplicates is [A], the batch becomes [B], and A is requested alone
                        // later.
                        subReqItemList.RemoveAll(r => duplicates.Any(d => d.Id == r.Id && d.CompanyMnemonic == r.CompanyMnemonic));
                        duplicatItems.AddRange(duplicates);

                        utility = new Common();
                        string envelope = utility.GetCatlogDetailsEnvelopeV2(CompanyMnemonic, subReqItemList);
                        // A failing batch is logged and skipped, so items from the other batches
                        // are still returned.
                        try
                        {
                            responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Catalog Details");
                            if (responseObject != null)
                            {
                                // Status text is compared with "OK", the name HttpStatusCode.OK
                                // converts to.
                                if (responseObject.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()) && responseObject.ResponseMessage.Body.Items != null)
                                {
                                    finalList.AddRange(responseObject.ResponseMessage.Body.Items.Item);
                                }
                            }
                        }
                        catch(Exception httpRequestException)
                        {
                            talrerio.im.App.LoggingService.Info("HttpRequestException Exception: " + httpRequestException.Message);
                        }

                        if (showPrgress)
                        {
                            // Integer percentage. With 3 batches, progress reads 33, 66 and then
                            // 100.
                            AppLoaderViewModel.Instance.Progress = ((i + 1) * 100) / (int)totalRequestCount;
                        }
                    }

                    // Each held-back duplicate is requested on its own with its Id, company and
                    // bin flag; a failure is logged and the loop moves on.
                    foreach (CatlogRequestItem item in duplicatItems)
                    {
                        try
                        {
                            List<CatlogRequestItem> subItem = new List<CatlogRequestItem>()
                        {
                            new CatlogRequestItem()
                            {
                                Id = item.Id,
                                CompanyMnemonic = item.CompanyMnemonic,
                                GetBinInfo = item.GetBinInfo
                            }
                        };
                            string envelope = utility.GetCatlogDetailsEnvelopeV2(CompanyMnemonic, subItem);
                            responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Catalog Details");

                            if (responseObject != null)
                            {
                                if (responseObject.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()) && responseObject.ResponseMessage.Body.Items != null)
                                {
                                    finalList.AddRange(responseObject.ResponseMessage.Body.Items.Item);
                                }
                            }
                        }
                        catch (Exception httpRequestException)
                        {
                            talrerio.im.App.LoggingService.Info("HttpRequestException Exception: " + httpRequestException.Message);
                        }
                    }

                    // Hidden unconditionally, even if another caller had made it visible before
                    // this method ran.
                    AppLoaderViewModel.Instance.ProgressPercentVisibility = false;

                    // responseObject is whatever the last completed request returned. If that was
                    // null, the method returns null even when earlier batches gathered items.
                    if(responseObject==null)
                    {
                        return null;
                    }

                    // The merged list replaces the items of that last response, so the caller sees
                    // every gathered item in a single response.
                    if (responseObject.ResponseMessage.Body.Items != null)
                    {
                        responseObject.ResponseMessage.Body.Items.Item = finalList;
                    }
                    else
                    {
                        responseObject.ResponseMessage.Body.Items = new Items { Item = finalList };
                    }
                    
                    return responseObject;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Pages issued items between startIndex and endIndex, with an optional search string and
        /// the bundle and barcode-scan flags passed through; Convert.ToInt32 leaves these int
        /// values unchanged.
        /// </summary>
        public async Task<ResponseDetails> GetIssuedItemDetails(string CompanyMnemonic, string Token, string AppUrl, string LocMnemonic, int startIndex, int endIndex, string searchStr = null, bool getBundles = false, bool isBarCodeScan = false)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                   
                    string envelope = utility.GetIssuedItemDetailsEnvelope(CompanyMnemonic, LocMnemonic, Convert.ToInt32(startIndex), Convert.ToInt32(endIndex), searchStr, getBundles, isBarCodeScan);
                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Issued item Detail");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reuses the issued-item envelope from index 0 to endIndex and reduces the reply to
        /// IsResponseMessageOK. It returns false for an empty mnemonic, and the response body is
        /// not handed back.
        /// </summary>
        public async Task<bool> GetReturnItemDetails(string CompanyMnemonic, string Token, string AppUrl, string LocMnemonic, int endIndex, string searchstr = null)
        {
            try
            {
                bool isGetReturnItemSuccess = false;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetIssuedItemDetailsEnvelope(CompanyMnemonic, LocMnemonic, 0, Convert.ToInt32(endIndex), searchstr);
                    isGetReturnItemSuccess =MPValidation.IsResponseMessageOK(await utility.GetHttpContentResponse(Token, AppUrl, envelope, "ReturnItem Detail"));
                }
                return isGetReturnItemSuccess;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Paged user list for a location, filtered by the optional search string.
        /// </summary>
        public async Task<ResponseDetails> GetUserDetailsList(string CompanyMnemonic, string Token, string AppUrl, string LocMnemonic, int startIndex, int endIndex, string searchStr = null)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope = utility.GetUserDetailsEnvelope(CompanyMnemonic, LocMnemonic, startIndex, endIndex, searchStr);
                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "User detail list");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Serializes the issue lines as indented JSON inside an Envelope, using
        /// JsonEnvelopeResolver built with isBundle to shape the output. It then wraps that JSON in
        /// the issue envelope and posts it, rethrowing any exception.
        /// </summary>
        public async Task<ResponseDetails> PostIssueItemInventory(string CompanyMnemonic, string Token, string AppUrl, List<IssueInv> inv, bool isBundle)
        {
            ResponseDetails responseObject = null;
            try
            {
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string issueInventory = JsonConvert.SerializeObject(new Envelope<List<IssueInv>>(inv), Formatting.Indented, new JsonSerializerSettings()
                    {
                        ContractResolver = new JsonEnvelopeResolver(isBundle),
                    });
                    // Replaces every quote followed by an underscore, names and values alike, so a
                    // property written as "_Qty" goes out as "@Qty".
                    issueInventory = issueInventory.Replace("\"_", "\"@");
                    string envelope = utility.GetIssueItemEnvelope(CompanyMnemonic, issueInventory);
                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Post user item");
                }
                return responseObject;

            }
            catch (Exception ex)
            {
                throw ex;
            }
           
        }

        /// <summary>
        /// Same steps as PostIssueItemInventory, ending in the return envelope.
        /// </summary>
        public async Task<ResponseDetails> PostReturnItemInventory(string CompanyMnemonic, string Token, string AppUrl, List<ReturnInv> inv, bool isBundle)
        {
            try
            {
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string returnInventory = JsonConvert.SerializeObject(new Envelope<List<ReturnInv>>(inv), Formatting.Indented, new JsonSerializerSettings()
                    {
                        ContractResolver = new JsonEnvelopeResolver(isBundle),
                    });
                    returnInventory = returnInventory.Replace("\"_", "\"@");
                    string envelope = utility.GetReturnItemEnvelope(CompanyMnemonic, returnInventory);
                    responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Return Item inventory");

                }
                return responseObject;

            }
            catch (Exception ex)
            {
                throw ex;
            }
         }

        /// <summary>
        /// Uses default serializer settings, with no custom resolver and no indentation, before the
        /// same underscore-to-'@' rewrite.
        /// </summary>
        public async Task<ResponseDetails> PostCycleCount(string companyMnemonic, string token, string appUrl, List<CycleCountInv> cycleCountInv)
        {
            ResponseDetails responseObject = null;

            try
            {
                if (!string.IsNullOrEmpty(companyMnemonic))
                {
                    utility = new Common();

                    string cycleCountInventory = JsonConvert.SerializeObject(new Envelope<List<CycleCountInv>>(cycleCountInv));
                    cycleCountInventory = cycleCountInventory.Replace("\"_", "\"@");
                    string envelope = utility.GetCycleCountEnvelope(companyMnemonic, cycleCountInventory);
                    responseObject = await utility.GetHttpContentResponse(token, appUrl, envelope, "Cycle Count");
                }
                return responseObject;

            }
            catch (Exception ex)
            {
                throw ex;
            }
         }

        /// <summary>
        /// Posts destock lines through the same serialize-and-rewrite steps. An empty mnemonic or
        /// any exception ends in null, and exceptions are only logged at Debug.
        /// </summary>
        public async Task<ResponseDetails> PostDestock(string companyMnemonic, string token, string appUrl, List<CycleCountInv> cycleCountInv)
        {
            try
            {
                 if (!string.IsNullOrEmpty(companyMnemonic))
                {
                    utility = new Common();
                    string destockInventory = JsonConvert.SerializeObject(new Envelope<List<CycleCountInv>>(cycleCountInv));
                    destockInventory = destockInventory.Replace("\"_", "\"@");
                    string envelope = utility.GetDestockEnvelope(companyMnemonic, destockInventory);
                    // Logs the target URL and full envelope at Debug level before sending.
                    var payloadToTest = JsonConvert.SerializeObject(new
                    {
                        appUrl,
                        envelope,
                        DESTOCK = "Destock"
                    });
                    talrerio.im.App.LoggingService.Debug("------------Pay Load------------");
                    talrerio.im.App.LoggingService.Debug(payloadToTest);
                    return await utility.GetHttpContentResponse(token, appUrl, envelope, "Destock");

                }
            }
            catch (Exception ex)
            {
                talrerio.im.App.LoggingService.Debug("ex " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Same as PostDestock with the restock envelope and without the payload log.
        /// </summary>
        public async Task<ResponseDetails> PostRestock(string companyMnemonic, string token, string appUrl, List<CycleCountInv> cycleCountInv)
        {
            try
            {
                if (!string.IsNullOrEmpty(companyMnemonic))
                {
                    utility = new Common();
                    string restockInventory = JsonConvert.SerializeObject(new Envelope<List<CycleCountInv>>(cycleCountInv));
                    restockInventory = restockInventory.Replace("\"_", "\"@");
                    string envelope = utility.GetRestockEnvelope(companyMnemonic, restockInventory);
                    return await utility.GetHttpContentResponse(token, appUrl, envelope, "Restock");
                }
            }
            catch (Exception ex)
            {
                talrerio.im.App.LoggingService.Debug("ex " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Serializes a single ReplenishInventory rather than a list; exceptions are logged at
        /// Debug and turn into null.
        /// </summary>
        public async Task<ResponseDetails> PostFreeIssueData(string companyMnemonic, string token, string appUrl, ReplenishInventory replenishInventory)
        {
            try
            {
                if (!string.IsNullOrEmpty(companyMnemonic))
                {
                    utility = new Common();
                    string freeIssueData = JsonConvert.SerializeObject(new Envelope<ReplenishInventory>(replenishInventory));
                    freeIssueData = freeIssueData.Replace("\"_", "\"@");
                    string envelope = utility.GetFreeIssueEnvelope(companyMnemonic, freeIssueData);
                    return await utility.GetHttpContentResponse(token, appUrl, envelope, "Free issue data");
                }
            }
            catch (Exception ex)
            {
                talrerio.im.App.LoggingService.Debug("ex " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// The envelope is built from the company and location mnemonics. Exceptions are logged at
        /// Info and give null, as does an empty mnemonic.
        /// </summary>
        public async Task<ResponseDetails> GetItemInfo(string CompanyMnemonic, string Token, string AppUrl, List<ItemInfoRequestItem> itemInfoRequestItems, string LocMnemonic)
        {
            try
            {
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();

                    string envelope = utility.GetItemInfoEnvelope(CompanyMnemonic, LocMnemonic);

                    return await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Item info");
                }
            }
            catch (Exception exception)
            {
                talrerio.im.App.LoggingService.Info(exception.Message);
            }
            return null;
        }

        /// <summary>
        /// Batched item-info lookup in chunks of at most REQUEST_LIST_SIZE_MAX_INV, with per-batch
        /// duplicates sent afterwards through the catalog envelope. Any failing batch stops the
        /// whole run, and any exception is logged and turns into null.
        /// </summary>
        public async Task<ResponseDetails> GetItemInfoV2(string CompanyMnemonic, string Token, string AppUrl, List<ItemInfoRequestItem> itemInfoRequestItems, string LocMnemonic)
        {
            try
            {
                List<ItemInfoRequestItem> duplicatItems = new List<ItemInfoRequestItem>();
                ResponseDetails responseObject = null;
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    // A null list throws here; the outer catch logs it and the method returns
                    // null.
                    double totalRequestCount = Math.Ceiling((double)itemInfoRequestItems.Count / (double)Constants.REQUEST_LIST_SIZE_MAX_INV);
                    var itemSkipped = 0;
                    var elementCount = Constants.REQUEST_LIST_SIZE_MAX_INV;
                    var showProgress = itemInfoRequestItems.Count > 1;
                    List<Item> finalList = new List<Item>();

                    if (!AppLoaderViewModel.Instance.ProgressPercentVisibility && showProgress)
                    {
                        AppLoaderViewModel.Instance.ProgressPercentVisibility = true;
                    }

                    for (int i = 0; i < totalRequestCount; i++)
                    {
                        itemSkipped = Constants.REQUEST_LIST_SIZE_MAX_INV * i;
                        if (itemSkipped + elementCount > itemInfoRequestItems.Count)
                        {
                            elementCount = itemInfoRequestItems.Count - itemSkipped;
                        }
                        List<ItemInfoRequestItem> subReqItemList = itemInfoRequestItems.GetRange(itemSkipped, elementCount);

                        IEnumerable<ItemInfoRequestItem> duplicates = subReqItemList.GroupBy(s => s.Id).SelectMany(grp => grp.Skip(1)).ToList();
                        // Each extra occurrence is removed one at a time, so one entry per Id
                        // stays in the batch. This differs from the catalog method, which removes
                        // every occurrence.
                        foreach (ItemInfoRequestItem duplicate in duplicates)
                        {
                            subReqItemList.Remove(duplicate);
                        }
                        duplicatItems.AddRange(duplicates);

                        utility = new Common();
                        string envelope = utility.GetItemInfoEnvelopeV2(CompanyMnemonic, subReqItemList, LocMnemonic);

                        responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Item info");
                        // A null or non-OK reply, or one without items, hides the progress bar and
                        // returns that reply at once, which may be null; items from earlier
                        // batches are dropped.
                        if (responseObject != null && responseObject.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()) && responseObject.ResponseMessage.Body.Items != null)
                        {
                            finalList.AddRange(responseObject.ResponseMessage.Body.Items.Item);
                        }
                        else
                        {
                            AppLoaderViewModel.Instance.ProgressPercentVisibility = false;
                            return responseObject;
                        }

                        if (showProgress)
                        {
                            AppLoaderViewModel.Instance.Progress = ((i + 1) * 100) / (int)totalRequestCount;
                        }

                    }

                    // Duplicates are fetched through the catalog envelope with only Id and bin
                    // flag set. There is no per-item catch, so an exception here goes to the outer
                    // handler and the method returns null.
                    foreach (ItemInfoRequestItem item in duplicatItems)
                    {
                        string envelope = utility.GetCatlogDetailsEnvelopeV2(CompanyMnemonic, new List<CatlogRequestItem>()
                        {
                            new CatlogRequestItem()
                            {
                                Id = item.Id,
                                GetBinInfo = item.GetBinInfo
                            }
                        });
                        responseObject = await utility.GetHttpContentResponse(Token, AppUrl, envelope, "Catalog Details");

                        if (responseObject != null)
                        {
                            if (responseObject.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()) && responseObject.ResponseMessage.Body.Items != null)
                            {
                                finalList.AddRange(responseObject.ResponseMessage.Body.Items.Item);
                            }
                        }
                    }

                    AppLoaderViewModel.Instance.ProgressPercentVisibility = false;
                    // The merged list is stored in the last response. With an empty request list
                    // no request is made, responseObject is still null here, and the method ends
                    // in the catch with null.
                    responseObject.ResponseMessage.Body.Items.Item = finalList;
                    return responseObject;
                }
            }
            catch (Exception exception)
            {
                talrerio.im.App.LoggingService.Info(exception.Message);
            }
            return null;
        }
        
        /// <summary>
        /// Chooses a requisition envelope from ReqType and sends it. Any exception, including a
        /// null ReqType, is logged at Debug and leaves the result null.
        /// </summary>
        public async Task<ResponseDetails> GetRequisitionDetails(
            string CompanyMnemonic,
            string Token,
            string AppUrl,
            string LocMnemonic,
            string ReqType,
            string reqNum,
            string reqBoundType = null)
        {
            ResponseDetails responseObject = null;
            try
            {
                if (!string.IsNullOrEmpty(CompanyMnemonic))
                {
                    utility = new Common();
                    string envelope;
                    // Checked in order: restock, transfer, outbound transfer, then every other
                    // value. reqNum is used only by the first three branches, and reqBoundType
                    // only by the last.
                    if (ReqType.Equals(Constants.RESTOCK_REQ))
                    {
                        envelope = utility.GetRestockRequisitionEnvelope
                            (CompanyMnemonic, LocMnemonic, reqNum);
                    }
                    else if (ReqType.Equals(Constants.TRANSFER_REQ))
                    {
                        envelope = utility.GetTransferRequisitionEnvelope
                            (CompanyMnemonic, LocMnemonic, reqNum);
                    }
                    else if (ReqType.Equals(Constants.OUTBOUND_TRANSFER_REQ))
                    {
                        envelope = utility.GetOutboundTransferRequisitionEnvelope
                            (CompanyMnemonic, LocMnemonic, reqNum);
                    }
                    else
                    {
                        envelope = utility.GetAllRequisitionEnvelope
                            (CompanyMnemonic, LocMnemonic, ReqType, reqBoundType);
                    }
 
                    responseObject = await utility.GetHttpContentResponse
                        (Token, AppUrl, envelope, "Requisition Details");
                }
            }
            catch (Exception ex)
            {
                talrerio.im.App.LoggingService.Debug("ex " + ex.Message);
            }
           
            return responseObject;
        }

        /// <summary>
        /// Serializes the restock requisitions, logs the JSON at Debug, and posts it. Exceptions
        /// are logged and leave the result null.
        /// </summary>
        public async Task<ResponseDetails> PostRestockRequisition(string companyMnemonic, string token, string appUrl, List<PostRestockReq> restockReqs)
        {
            ResponseDetails responseObject = null;
            try
            {
                if (!string.IsNullOrEmpty(companyMnemonic))
                {
                    utility = new Common();
                    string restockReqsPostRes = JsonConvert.SerializeObject(new Envelope<List<PostRestockReq>>(restockReqs));
                    restockReqsPostRes = restockReqsPostRes.Replace("\"_", "\"@");
                    talrerio.im.App.LoggingService.Debug("Json " + restockReqsPostRes);
                    string envelope = utility.PostRestockRequisitionEnvelope(companyMnemonic, restockReqsPostRes);
                    responseObject = await utility.GetHttpContentResponse(token, appUrl, envelope, "Restock Requisition");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                talrerio.im.App.LoggingService.Debug("ex " + ex.Message);
            }

            return responseObject;
        }
        /// <summary>
        /// Posts transfer data with an envelope chosen by transactionType. Receive, the default,
        /// uses the standard transfer envelope, and exceptions are logged at Debug and yield null.
        /// </summary>
        public async Task<ResponseDetails> PostTransferRequisition(string companyMnemonic, 
            string token, 
            string appUrl, 
            List<PostTransferReq> transferReqs,
            TransactionType transactionType = TransactionType.Receive,
            List<CreateTransferReq> requisitions = null)
        {
            ResponseDetails responseObject = null;
            try
            {
                if (!string.IsNullOrEmpty(companyMnemonic))
                {
                    utility = new Common();
                    // transferReqs is serialized in every case, though the CreateTransfer branch
                    // builds its envelope from requisitions instead.
                    string transferReqsPostRes = JsonConvert.SerializeObject(new Envelope<List<PostTransferReq>>(transferReqs));
                    transferReqsPostRes = transferReqsPostRes.Replace("\"_", "\"@");
                    talrerio.im.App.LoggingService.Debug("Json " + transferReqsPostRes);
                    string envelope = "";
                    // OutboundTransfer gets its own envelope. CreateTransfer is used only when
                    // requisitions is non-null; otherwise it falls through to the standard
                    // transfer envelope.
                    if (transactionType == TransactionType.OutboundTransfer)
                    {
                        envelope = utility.PostOutBoundTransferRequisitionEnvelope(companyMnemonic, transferReqsPostRes);
                    }
                    else if (transactionType == TransactionType.CreateTransfer && requisitions != null)
                    {
                        envelope = utility.CreateTransferReqEnvelope(companyMnemonic, requisitions);
                    }
                    else
                    {
                         envelope = utility.PostTransferRequisitionEnvelope(companyMnemonic, transferReqsPostRes);
                    }
                    responseObject = await utility.GetHttpContentResponse(token, appUrl, envelope, "Transfer requisition");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                talrerio.im.App.LoggingService.Debug("ex " + ex.Message);
            }
            return responseObject;
        }

        /// <summary>
        /// Posts notification changes; command and userName go into the envelope with the
        /// serialized list, and exceptions are logged at Debug and yield null.
        /// </summary>
        public async Task<ResponseDetails> PostNotificationChange(string companyMnemonic, string token, string appUrl, string command, string userName, List<PostNotificationItem> notificationList)
        {
            ResponseDetails responseObject = null;
            try
            {
                if (!string.IsNullOrEmpty(companyMnemonic))
                {
                    utility = new Common();
                    string postNotification = JsonConvert.SerializeObject(new Envelope<List<PostNotificationItem>>(notificationList));
                    postNotification = postNotification.Replace("\"_", "\"@");
                    talrerio.im.App.LoggingService.Debug("Json " + postNotification);
                    string envelope = utility.GetNotificationChangeEnvelope(command, companyMnemonic, userName, postNotification);
                    responseObject = await utility.GetHttpContentResponse(token, appUrl, envelope, "Notification");
                }
                return responseObject;
            }
            catch (Exception ex)
            {
                talrerio.im.App.LoggingService.Debug("ex " + ex.Message);
            }
            return responseObject;
        }

        /// <summary>
        /// Sends t as a JSON body to the QA URL and reports only whether the status code was a
        /// success one.
        /// </summary>
        public async Task<bool> PutAsync(int id, T t)
        {
            var httpClient = new HttpClient();
            HttpContent content = new StringContent(JsonConvert.SerializeObject(t));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            // The id is appended with no separator: a base ending in "items/" and id 5 give
            // "items/5", so the configured URL must end with its own separator.
            var response = await httpClient.PutAsync(QaAppUrl + id.ToString(), content);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes at the QA URL plus the id, appended as in PutAsync. A non-success status returns
        /// false rather than throwing.
        /// </summary>
        public async Task<bool> DeleteAsync(int id, T t)
        {
            var httpClient = new HttpClient();
            var response = await httpClient.DeleteAsync(QaAppUrl + id.ToString());
            return response.IsSuccessStatusCode;
        }
    }

}
