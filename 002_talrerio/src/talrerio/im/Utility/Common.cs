/*
 * Gathers the app's shared helpers around one JSON command protocol. A family of builders
 * concatenates request envelopes: a fixed Envelope header, then a Body with a Cmd whose @-prefixed
 * attributes name the Type and Command. GetHttpContentResponse posts such text and turns the reply
 * into ResponseDetails, mapping transport and parse failures to the app's own exceptions. The sync
 * methods instead post a DeltaFetchRequest and read back a typed list. The permission checks all
 * read the map that GetAllPermissions loads into the shared configuration, gated by
 * CanAccessMobile, and several builders embed CanResolveAlias, so before that map is loaded
 * ResolveAlias goes out as false. The rest parses login-name suffixes into an app mode, filters
 * and sorts locations, walks the Xamarin.Forms navigation stack and converts numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using QuasaLio;
using QuasaLio.BusinessLayer.Helpers;
using QuasaLio.Helpers;
using QuasaLio.Logger;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace talrerio.im.Utility
{
    /// <summary>
    /// Instance members keep no state of their own; everything they read or write lives in the
    /// ConfigurationManager, TampConfigration, Settings and DataManager singletons, so any instance
    /// behaves the same. The two static envelope prefixes are built once, when the class is first
    /// initialized, so the Timestamp and Version inside them stay fixed for the life of the
    /// process.
    /// </summary>
    public class Common
    {
        //Envelops
        static string EnvelopConst = "{\"nXML\":{\"Envelope\":{\"@SourceDomain\":\"http://www.obtabex.com\",\"@Timestamp\":\"" + Common.TimeStampFormatteString() + "\",\"@Version\":\"" + Common.GetAppVersion() + "\"}";
        /// <summary>
        /// Same Envelope header as EnvelopConst above, with XML-schema namespace attributes added;
        /// within this class only GetNotificationChangeEnvelope uses it. Each prefix leaves the
        /// root object and the nXML object open, so every builder must append ,"Body":{...} and
        /// then close Body, nXML and the root, hence the run of closing braces at the end of each
        /// envelope.
        /// </summary>
        static string NotificationEnvelopeConst = "{\"nXML\":{  \"@xmlns:xsi\": \"http://www.w3.org/2001/XMLSchema-instance\",\"@xmlns:xsd\": \"http://www.w3.org/2001/XMLSchema\",\"@xmlns\": \"http://api.obtabex.com/xsd/ObtabexAPI.xsd\",\"Envelope\":{\"@SourceDomain\":\"http://www.obtabex.com\",\"@Timestamp\":\"" + Common.TimeStampFormatteString() + "\",\"@Version\":\"" + Common.GetAppVersion() + "\"}";


        /// <summary>
        /// Gets the user restriction.
        /// </summary>
        /// <returns>The user restriction.</returns>
        public string GetUserRestriction()
        {
            // Returns the text "true" or "false" rather than a bool, because
            // GetCompanyLocationEnvelope splices the result straight into its UserRestriction
            // attribute. Both branches compare the parent company with TampConfigration's current
            // company case-insensitively through ToLower; only the source of the parent differs,
            // Settings once the user is logged in and the shared configuration before that. A null
            // parent or current company throws on ToLower.
            if (ConfigurationManager.Instance.Configuration.IsUserLoggedIn)
            {
                //ifparent is selected
                if (Settings.ParentCompany.ToLower().Equals(TampConfigration.Instance.configration.CurrentCompany.ToLower()))
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
            else
            {
                if (ConfigurationManager.Instance.Configuration.ParentCompany.ToLower().Equals(TampConfigration.Instance.configration.CurrentCompany.ToLower()))
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
        }


        #region String Envelop

        /// <summary>
        /// Builds the Timestamp attribute as weekday name, comma, full month name, two-digit day,
        /// comma, four-digit year, using local time and the current culture's names; day 4 is
        /// written as "04". The static prefixes read it once, and GetUdfDetailsEnvelope reads it
        /// again on every call.
        /// </summary>
        public static string TimeStampFormatteString()
        {
            var mothName = DateTime.Now.ToString("MMMM");
            var yearString = DateTime.Now.Year.ToString();
            var day = DateTime.Now.ToString("dddd");
            var currentDate = DateTime.Now.ToString("dd");
            var timestampString = string.Format("{0}, {1} {2}, {3}", day, mothName, currentDate, yearString);
            return timestampString;
        }

        /// <summary>
        /// Asks the IAppInformation implementation registered with the Xamarin.Forms
        /// DependencyService for the version string; if none is registered, Get returns null and
        /// this call throws, and because the static prefixes call it, that would surface when the
        /// class is first initialized.
        /// </summary>
        public static string GetAppVersion()
        {
            return DependencyService.Get<IAppInformation>().GetVersion();
        }

        #endregion

        #region Http Response functions for get transaction parameters, getlocations, getgetcompanies

        /// <summary>
        /// Gets the http post response.
        /// </summary>
        /// <returns>The http post response.</returns>
        /// <param name="appUrl">App URL.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public async Task<List<T>> GetHttpPostResponseSyncApis<T>(string token, string appUrl, DeltaFetchRequest requestContent)
        {
            // Stays null unless a reply was received and parsed, so callers get null alike for a
            // non-OK status, a null body and any exception.
            List<T> responseObject = null;
            try
            {
                App.LoggingService.Debug("RequestUrl Sync: \n" + appUrl, caller: nameof(GetHttpPostResponseSyncApis));
                // Serialized up front for the non-iOS branch; the iOS service is handed the
                // request object itself.
                string jsonEnvp = JsonConvert.SerializeObject(requestContent);

                // On iOS the request goes through the platform INetworkUtility service, whose text
                // result is checked for null; other platforms use HttpClient directly.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var myType =
            DependencyService.Get<INetworkUtility>().PostAsyncForDelta(token, appUrl, requestContent);
                    string response = await myType;

                    if (response != null)
                    {
                        // The body must be a JSON array of T; an object or malformed text throws
                        // here, ends in the catch below and leaves the result null.
                        responseObject = JsonConvert.DeserializeObject<List<T>>(response);
                        App.LoggingService.Debug("ResponseData Sync: \n" + response, caller: nameof(GetHttpPostResponseSyncApis));
                    }
                }
                else
                {
                    // A new HttpClient per call, disposed at the end of the using block. The
                    // timeout is 360 seconds instead of the default 100, and when it expires the
                    // exception lands in the catch below and the method returns null.
                    using (HttpClient httpClient = new HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromSeconds(360);//Default is 100 Seconds

                        if (token != null)
                        {
                            // The token goes in verbatim as the whole Authorization value;
                            // TryAddWithoutValidation skips header parsing, so any scheme word
                            // must already be part of the token string.
                            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", token);

                        }
                        // UTF-8 JSON body; the explicit ContentType replaces the one StringContent
                        // set, leaving plain application/json without a charset parameter.
                        HttpContent requestBody = new StringContent(jsonEnvp, Encoding.UTF8, "application/json");
                        requestBody.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        HttpResponseMessage response = await httpClient.PostAsync(appUrl, requestBody);
                        // Only 200 is accepted; any other status, other 2xx codes included, leaves
                        // the result null without the body being read.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            string jsonString_raw = await response.Content.ReadAsStringAsync();
                            if (jsonString_raw != null)
                            {
                                responseObject = JsonConvert.DeserializeObject<List<T>>(jsonString_raw);
                                App.LoggingService.Debug("ResponseData Sync: \n" + jsonString_raw, caller: nameof(GetHttpPostResponseSyncApis));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception is logged at Info level with its type and message and then
                // swallowed, so nothing propagates to the caller.
                App.LoggingService.Info(string.Format("{0} {1}", e.GetType(), e.Message), null, caller: nameof(GetHttpPostResponseSyncApis));
            }
            return responseObject;
        }
        /// <summary>
        /// Gets the http response.
        /// </summary>
        /// <returns>The http response.</returns>
        /// <param name="appUrl">App URL.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public async Task<Tuple<List<T>, bool>> GetHttpResponseSyncApis<T>(string token, string appUrl, DeltaFetchRequest requestContent)
        {
            // Same request path as GetHttpPostResponseSyncApis; the difference is the returned
            // pair, whose second item tells a failure apart from an empty outcome.
            List<T> responseObject = null;
            try
            {
                App.LoggingService.Debug("RequestUrl Sync: \n" + appUrl, caller: nameof(GetHttpResponseSyncApis));
                string jsonEnvp = JsonConvert.SerializeObject(requestContent);
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var myType = DependencyService.Get<INetworkUtility>().PostAsyncForDelta(token, appUrl, requestContent);
                    string response = await myType;

                    if (response != null)
                    {
                        responseObject = JsonConvert.DeserializeObject<List<T>>(response);
                        App.LoggingService.Debug("ResponseData Sync: \n" + response, caller: nameof(GetHttpResponseSyncApis));
                    }
                }
                else
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromSeconds(360);//Default is 100 Seconds

                        if (token != null)
                        {
                            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", token);

                        }
                        HttpContent requestBody = new StringContent(jsonEnvp, Encoding.UTF8, "application/json");
                        requestBody.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        HttpResponseMessage response = await httpClient.PostAsync(appUrl, requestBody);
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            string jsonString_raw = await response.Content.ReadAsStringAsync();
                            if (jsonString_raw != null)
                            {
                                responseObject = JsonConvert.DeserializeObject<List<T>>(jsonString_raw);
                                App.LoggingService.Debug("ResponseData Sync: \n" + jsonString_raw, caller: nameof(GetHttpResponseSyncApis));
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                App.LoggingService.Info(string.Format("{0} {1}", ex.GetType(), ex.Message), null, caller: nameof(GetHttpResponseSyncApis));
                // A thrown exception yields (null, true); a non-OK status or null body yields
                // (null, false), and a parsed list yields (list, false). Callers must test Item2
                // before reading a null list as an empty result.
                return new Tuple<List<T>, bool>(null, true);

            }

            return new Tuple<List<T>, bool>(responseObject, false);
        }

        /// <summary>
        /// Gets the http content response.
        /// </summary>
        /// <returns>The http content response.</returns>
        /// <param name="requestContent">Request content.</param>
        /// <param name="appUrl">App URL.</param>
        public async Task<ResponseDetails> GetHttpContentResponse(string token, string appUrl, string requestContent, string loggingName = "")
        {

            // Returns the parsed ResponseDetails, or null when no response text was obtained.
            // Application-level failures come back as a parsed object for MPValidation to judge,
            // while transport and parse failures are rethrown below as the app's own exceptions.
            ResponseDetails responseObject = null;
                       
            try
            {
                

                // When loggingName is "Login", the request body is masked in the log, because it
                // carries the password written by GetLoginEnvelope.
                App.LoggingService.Debug("RequestData: \n" + (loggingName == "Login" ? "******" : requestContent), caller: nameof(GetHttpContentResponse));
                string jsonString_raw = null;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the platform service posts the raw JSON text.
                    var myType = DependencyService.Get<INetworkUtility>().PostAsync(token, appUrl, requestContent);
                    jsonString_raw = await myType;

                }
                else
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromSeconds(360);//Default is 100 Seconds


                        if (token != null)
                        {
                            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", token);
                        }
                        HttpContent requestBody = new StringContent(requestContent, Encoding.UTF8);
                        requestBody.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                        // Unlike the sync methods, the body is read whatever the status code, so
                        // error text from the server reaches the parser below; a non-JSON body
                        // then fails in DeserializeObject and turns into MPExceptionJsonParsing.
                        jsonString_raw = await (await httpClient.PostAsync(appUrl, requestBody)).Content.ReadAsStringAsync();
                    }
                }
                App.LoggingService.Debug("ResponseData: \n" + jsonString_raw, caller: nameof(GetHttpContentResponse));
                // Null text skips parsing and validation, and the method returns null.
                if (jsonString_raw != null)
                {
                    // The server names attributes with a leading @, as the envelopes do, which
                    // cannot start a C# identifier, so every quote followed by @ becomes a quote
                    // followed by an underscore to match properties such as _Code and _Text. The
                    // swap is textual: a string value that begins with @ is rewritten too, so
                    // "@abc" arrives as "_abc".
                    jsonString_raw = jsonString_raw.Replace("\"@", "\"_");
                    responseObject = JsonConvert.DeserializeObject<ResponseDetails>(jsonString_raw);


                    // A response that MPValidation rejects is still returned to the caller. For
                    // any call other than Login, both the request and the response text are also
                    // passed through AddUsername at this point.
                    if (!MPValidation.IsResponseMessageOK(responseObject))
                    {
                        if (loggingName != "Login")
                        {
                            requestContent = AddUsername(requestContent);
                            jsonString_raw = AddUsername(jsonString_raw);
                        }
                    }
                }
            }
           
            catch (TimeoutException t)
                {
                    // TimeoutException, HttpRequestException and WebException all become
                    // MPExceptionRequestTimeOut with the same localized timeout text, so the UI
                    // shows one message for any connectivity failure.
                    App.LoggingService.Info("Timeout Exception: " + t.Message, null, caller: nameof(GetHttpContentResponse));
                    throw new MPExceptionRequestTimeOut(AppResources.TimeOutMessage);
                }
                catch (TaskCanceledException tc)
                {
                    // HttpClient reports its own timeout expiring as a TaskCanceledException, so
                    // this is the usual path when the 360-second limit is hit; it maps to
                    // MPExceptionTaskCancel, which carries the same timeout text.
                    App.LoggingService.Info("TaskCanceledException Exception: " + tc.Message, null, caller: nameof(GetHttpContentResponse));
                    throw new MPExceptionTaskCancel(AppResources.TimeOutMessage);
                }
                catch (HttpRequestException h)
                {
                    
                    App.LoggingService.Info("HttpRequestException Exception: " + h.Message, null, caller: nameof(GetHttpContentResponse));
                    throw new MPExceptionRequestTimeOut(AppResources.TimeOutMessage);
                }
                catch (JsonException j)
                {
                    
                    App.LoggingService.Info("Json reader Exception: " + j.Message, null, caller: nameof(GetHttpContentResponse));
                    // A malformed response body becomes MPExceptionJsonParsing with the
                    // JSON-reader message; JsonException here is the Newtonsoft.Json type, the
                    // only JSON library this file imports.
                    throw new MPExceptionJsonParsing(AppResources.JsonReaderMsg);
                }
                catch (WebException w)
                {
                
                    App.LoggingService.Info("Timeout Exception: " + w.Message, null, caller: nameof(GetHttpContentResponse));
                    throw new MPExceptionRequestTimeOut(AppResources.TimeOutMessage);
                }
                catch (Exception e)
                {
                    // Any exception type not mapped above propagates to the caller with its type
                    // unchanged.
                    throw e;
                }

            return responseObject;
        }
        #endregion

        /// <summary>
        /// Returns dictionary used for logging for a particular name
        /// </summary>
        /// <returns>The logging dict.</returns>
        /// <param name="loggingName">Logging name.</param>
        private Dictionary<string, string> GetLoggingDict(string loggingName)
        {
            // Keys keep the @ prefix used on the wire; Type is always User and Command is the
            // given name.
            return new Dictionary<string, string>() { { "@Type", "User" }, { "@Command", loggingName } };
        }

        /// <summary>
        /// Returns the text escaped for use inside a JSON string literal.
        /// </summary>
        private static string EscapeJsonText(string value)
        {
            // Null becomes an empty string, so a missing value is sent as an empty attribute
            // instead of breaking the envelope text.
            if (value == null)
            {
                return string.Empty;
            }
            // JsonConvert.ToString returns the value as a complete JSON string literal, quotes and
            // escapes included; Substring strips only the first and last character. For the text
            // a"b\c this gives a\"b\\c, ready to sit between the quotes the builders write
            // themselves.
            string quoted = JsonConvert.ToString(value);
            return quoted.Substring(1, quoted.Length - 2);
        }

        #region Mode

        /// <summary>
        /// Reads a mode marker from the end or middle of the typed user name, strips it, records it
        /// in UserNameSuffix and AppMode, and stores the mode in the shared configuration. The
        /// checks run in an order that matters: a name ending in @@@ also ends in @@, so testing @@
        /// first would pick Test and leave a stray @. UserNameIdentifier must end with the same
        /// suffix as UserName, because Remove cuts its last two or three characters without
        /// checking them; a shorter identifier throws.
        /// </summary>
        public LoginDetails GetAppMode(LoginDetails logindetails)
        {
            if (logindetails.UserName.EndsWith("@@@", StringComparison.Ordinal))
            {
                // Example: "clerk@@@" gives Dev, suffix "@@@" and UserName "clerk". Replace
                // removes every @@@ in the name, not only the trailing one, and Trim drops spaces
                // left around it.
                logindetails.UserNameSuffix = "@@@";
                logindetails.AppMode = "Dev";
                logindetails.UserNameIdentifier = logindetails.UserNameIdentifier.Remove(logindetails.UserNameIdentifier.Length - 3).Trim();
                logindetails.UserName = logindetails.UserName.Replace("@@@", string.Empty).Trim();
            }
            else if (logindetails.UserName.EndsWith("@@", StringComparison.Ordinal))
            {
                logindetails.UserNameSuffix = "@@";
                // Example: "clerk@@" gives Test with UserName "clerk"; a single trailing @ is no
                // marker and falls through to Production.
                logindetails.AppMode = "Test";
                logindetails.UserNameIdentifier = logindetails.UserNameIdentifier.Remove(logindetails.UserNameIdentifier.Length - 2).Trim();
                logindetails.UserName = logindetails.UserName.Replace("@@", string.Empty).Trim();
            }
            else if (logindetails.UserName.EndsWith("###", StringComparison.Ordinal))
            {
                logindetails.UserNameSuffix = "###";
                // Example: "clerk###" gives QA with UserName "clerk".
                logindetails.AppMode = "QA";
                logindetails.UserNameIdentifier = logindetails.UserNameIdentifier.Remove(logindetails.UserNameIdentifier.Length - 3).Trim();
                logindetails.UserName = logindetails.UserName.Replace("###", string.Empty).Trim();
            }
            else if (logindetails.UserName.Contains("#@#"))
            {
                // The #@# marker may appear anywhere: the part before it is the user name and the
                // part after it a server host. Split keeps empty parts, so index 1 always exists
                // once Contains has succeeded; any text after a second #@# is dropped.
                string[] splittedUserName = logindetails.UserName.Split(new string[] { "#@#" }, StringSplitOptions.None);
                logindetails.AppMode = "Custom";

                // Nothing after the marker, as in "clerk#@#", falls back to Production; UserName
                // is then left as typed, marker included.
                if (string.IsNullOrWhiteSpace(splittedUserName.ElementAt(1)))
                {
                    logindetails.AppMode = "Production";
                    logindetails.UserNameSuffix = string.Empty;

                }
                else
                {
                    // Example: "clerk#@#host" gives UserName "clerk", suffix "#@#host" and Custom
                    // mode.
                    logindetails.UserName = splittedUserName.ElementAt(0);
                    logindetails.UserNameSuffix = "#@#" + splittedUserName.ElementAt(1);

                    if (splittedUserName.ElementAt(1).Contains("http://"))
                    {
                        logindetails.CustomAppUrl = splittedUserName.ElementAt(1) + "/ObtabexApi.svc/ProcessJson";
                    }
                    else
                    {
                        logindetails.CustomAppUrl = "http://" + splittedUserName.ElementAt(1) + "/ObtabexApi.svc/ProcessJson";
                    }
                }
            }
            else
            {
                // No marker at all means Production with an empty suffix; UserName and
                // UserNameIdentifier are left untouched.
                logindetails.AppMode = "Production";
                logindetails.UserNameSuffix = string.Empty;
            }

            // Side effect on shared state: every call overwrites the configured environment, the
            // lookup for the forgot-password OTP flow included.
            ConfigurationManager.Instance.Configuration.Enviroment = logindetails.AppMode;

            return logindetails;
        }

        /// <summary>
        /// Reads a typed login name as GetAppMode does and gives the bare user name (Item1) and the
        /// Mobile API address its suffix selects (Item2): "jdoe###" gives "jdoe" and the QA address,
        /// "jdoe#@#host" gives "jdoe" and the custom address on host.
        /// </summary>
        public (string, string) GetUserNameAndURLForForgotPasswordOTP(string loginName)
        {
            // Both UserName and UserNameIdentifier start as the typed name, so GetAppMode can
            // strip the same suffix from each.
            var loginDetails = GetAppMode(new LoginDetails { UserName = loginName, UserNameIdentifier = loginName });
            // Custom mode carries its own address; every other mode name (Dev, Test, QA,
            // Production) is used as the key into the business-layer configuration to fetch its
            // MobileAPI address.
            var url = loginDetails.AppMode == "Custom" ? loginDetails.CustomAppUrl : QuasaLio.BusinessLayer.ConfigurationService.Configuration[loginDetails.AppMode].MobileAPI;
            return (loginDetails.UserName, url);
        }

        #endregion

        /// <summary>
        /// Get locations/group table location for a given mnemonic.
        /// </summary>
        /// <returns>The location.</returns>
        /// <param name="item">Item.</param>
        /// <param name="locationMnemonic">Location mnemonic.</param>
        public Loc GetLoc(Item item, string locationMnemonic)
        {
            // Linear scan returning the first location whose _Mnemonic equals the argument
            // exactly, ordinal and case-sensitive. A null item or a missing Locs list counts as no
            // match; a location whose _Mnemonic is null throws on Equals.
            if (item != null && item.Locs != null && item.Locs.Loc != null)
            {
                foreach (var loc in item.Locs.Loc)
                {
                    if (loc._Mnemonic.Equals(locationMnemonic) == true)
                    {
                        return loc;

                    }
                }

            }

            // Reached both when nothing matched and when the item carries no locations at all.
            App.LoggingService.Debug("Item not available in selected location", caller: nameof(GetLoc));

            return null;
        }
        /// <summary>
        /// Returns the given text with {"Username":"&lt;stored name&gt;" ,  placed in front of it;
        /// Settings.Username is inserted as is, without JSON escaping.
        /// </summary>
        public string AddUsername(string json)
        {
           string   jsonString = "{\"Username\":\"" + Settings.Username + "\" , " + json;

            return jsonString;
        }
        /// <summary>
        /// Pop up to a particular screen
        /// </summary>
        /// <returns>The to page.</returns>
        /// <param name="targetPage">Target page.</param>
        public async Task PopToPage(INavigation navigation, Type targetPage)
        {
            // targetPage?.ToString() keeps the log line from throwing when no type is given.
            App.LoggingService.Debug("PopToPage() type: " + targetPage?.ToString(), caller: nameof(PopToPage));

            // Starts at the page just below the visible one (Count - 2) and walks down toward the
            // root. A null navigation hands Convert.ToInt32 a null, which gives 0, so the start is
            // -2 and the loop is skipped.
            var length = Convert.ToInt32(navigation?.NavigationStack.Count) -2;
            for (var i = length; i >= 0; i--)
            {
                var lastPage = navigation.NavigationStack.ElementAtOrDefault(i);

                // Pages between the target and the top are removed one by one, then PopAsync
                // removes the top page, leaving the target visible. Example: for stack A,B,C,D
                // with target B, the loop starts at index 2, removes C, finds B at index 1 and
                // pops D, leaving A,B. Removing at index i only shifts pages above it, so lower
                // indexes stay valid as the loop descends. Matching is by exact runtime type, so a
                // subclass does not match.
                if (lastPage?.GetType() == targetPage)
                {
                    await navigation.PopAsync();
                    break;
                }
                else
                    navigation.RemovePage(lastPage);
            }
        }
        public void RemovePageFromStack(INavigation navigation, Type targetPage)
        {
            App.LoggingService.Debug("PopToPage() type: " + targetPage?.ToString(), caller: nameof(RemovePageFromStack));

            // Removes only the lowest page whose exact type is targetPage, scanning from the root;
            // the break also keeps the loop off the indexes that shift after the removal. If no
            // page matches, the stack is unchanged.
            var length = navigation.NavigationStack.Count;
            for (var i = 0; i < length; i++)
            {
                var lastPage = navigation.NavigationStack.ElementAtOrDefault(i);

                if (lastPage?.GetType() == targetPage)
                {
                    navigation.RemovePage(lastPage);
                    break;
                }

            }
        }

        /// <summary>
        /// Pages the exists in navigation stack.
        /// </summary>
        /// <returns><c>true</c>, if exists in navigation stack was paged, <c>false</c> otherwise.</returns>
        /// <param name="navigation">Navigation.</param>
        /// <param name="targetPage">Target page.</param>
        public bool DoesPageExistsInNavigationStack(INavigation navigation, Type targetPage)
        {
            // Uses the same exact type comparison as the two methods above; a null navigation
            // throws.
            return navigation.NavigationStack.Any(e => e.GetType() == targetPage);
        }


        /// <summary>
        ///  After filtering we receive sorted results in alphabetical order
        /// </summary>
        /// <returns>The sorted filtered location list.</returns>
        /// <param name="originalList">Original list.</param>
        public List<Loc> GetSortedFilteredLocationList(List<Loc> originalList)
        {
            App.LoggingService.Debug("GetSortedFilteredLocationList() " +
                                     "SafetyLocationEnabled: " + Settings.SafetyLocationEnabled +
                                     "SentryLocationEnabled: " + Settings.SentryLocationEnabled,
                                     caller: nameof(GetSortedFilteredLocationList));
            // Null input gives null; any non-null list, even one that filters down to nothing,
            // gives a sorted list that may be empty, so the closing log line runs only for null
            // input.
            List<Loc> filteredLocationList = null;

            if (originalList != null)
            {
                
                filteredLocationList = new List<Loc>();
                foreach (Loc loc in originalList)
                {
                    // StoreRoom and MobileStore locations are always kept. FreeIssue ones are kept
                    // only when the user holds the free-issue permission, and Safety Express and
                    // Sentry ones only when their Settings switches are on. CanFreeIssue runs
                    // again for every location, before its type is tested.
                    if ((CanFreeIssue() && loc._Type.Equals(LocationType.FreeIssue)) ||
                        loc._Type.Equals(LocationType.StoreRoom) ||
                        loc._Type.Equals(LocationType.MobileStore) ||
                        (Settings.SafetyLocationEnabled && loc._Type.Equals(Constants.LOCATION_SAFETY_EXPRESS)) ||
                        (Settings.SentryLocationEnabled && loc._Type.Equals(Constants.LOCATION_SENTRY)))
                    {
                        
                        filteredLocationList.Add(loc);
                    }
                    else
                    {
                        App.LoggingService.Debug("Ignoring location: " + loc._Name + " of type: " + loc._Type,
                                                     caller: nameof(GetSortedFilteredLocationList));
                    }
                }
            }
            if (filteredLocationList != null)
            {
                // Sorted by name with the type appended in parentheses, so two locations sharing a
                // name are ordered by type; OrderBy is stable and uses the current culture's
                // string comparison.
                return filteredLocationList.OrderBy(x => x._Name + "(" + x._Type + ")").ToList();
            }


            App.LoggingService.Debug("All locations invalid after filtering",
                                     caller: nameof(GetSortedFilteredLocationList));
            return null;
        }

        /// <summary>
        /// Gets the preferred supplier.
        /// </summary>
        /// <returns>The preferred supplier.</returns>
        /// <param name="item">Item.</param>
        public Supplier GetPreferredSupplier(Item item)
        {

            // Returns the first non-null supplier flagged _PrefSupplier, in list order, so a later
            // preferred supplier is never returned. A null item, Suppliers or Supplier list ends
            // in the log line and null.
            if (item != null)
            {
                if (item?.Suppliers != null)
                {
                    if (item?.Suppliers?.Supplier != null)
                    {
                        foreach (var supplier in item.Suppliers.Supplier)
                        {
                            if (supplier != null && supplier._PrefSupplier == true)
                            {
                                return supplier;
                            }
                        }
                    }

                }
            }

            App.LoggingService.Debug("No preferred supplier for item", caller: nameof(GetPreferredSupplier));

            return null;
        }

        /// <summary>
        /// Converts string  to int..
        /// </summary>
        /// <returns>The int.</returns>
        /// <param name="number">Number.</param>
        public int ConvertInt(string number)
        {
            // Null or empty text yields 0, the same value as unparsable text, so callers cannot
            // tell "0" from bad input.
            if (string.IsNullOrEmpty(number))
            {
                return 0;
            }
            int n;
            // int.TryParse uses the current culture; text it rejects gets a second chance as a
            // decimal.
            bool isNumeric = int.TryParse(number, out n);
            if (isNumeric)
            {
                return n;
            }
            else
            {
                decimal d;
                // The cast truncates toward zero: "12.7" gives 12 and "-3.9" gives -3. A decimal
                // outside the int range, such as "5000000000", makes the cast throw
                // OverflowException instead of returning 0.
                bool isDecimal = decimal.TryParse(number, out d);
                if (isDecimal)
                {
                    return (int)d;
                }
                return 0;
            }
        }

        /// <summary>
        /// Converts string  to Decimal..
        /// </summary>
        /// <returns>The int.</returns>
        /// <param name="number">Number.</param>
        public Decimal ConverDecimal(string number)
        {
            // Null, empty or unparsable text all give 0. Parsing follows the current culture, so
            // the decimal separator depends on the device's settings.
            if (string.IsNullOrEmpty(number))
            {
                return 0;
            }
            decimal d;
            bool isNumeric = decimal.TryParse(number, out d);
            if (isNumeric)
            {
                return d;

            }
            else
            {
                return 0;
            }
        }

        #region Empty response
        /// <summary>
        /// Gets an empty response object
        /// </summary>
        /// <returns>The empty response.</returns>
        public ResponseDetails GetEmptyResponse()
        {
            // Fills ResponseMessage, Status and Body with fresh objects, so callers can read
            // response.ResponseMessage.Status or .Body without null checks when no server reply
            // exists; members not set here keep their defaults.
            ResponseDetails emptyResponse = new ResponseDetails();

            //Assign empty values and avoid NPE
            emptyResponse.ResponseMessage = new ResponseMessage();
            emptyResponse.ResponseMessage.Status = new Status();
            emptyResponse.ResponseMessage.Body = new Body();

            return emptyResponse;
        }
        #endregion


        #region Getting Permission

        /// <summary>
        /// Get all the permissions assigned to the current logged in user and store them in configuration
        /// </summary>
        public async Task GetAllPermissions()
        {
            // Loads once: after a successful load the map is non-null and later calls return at
            // once. If the database returns null, Permissions stays null and the next call tries
            // again. Until the map is set, every check guarded by CanAccessMobile answers false.
            if (ConfigurationManager.Instance.Configuration.Permissions == null)
            {
                var permissionList = await DataManager.Instance.GetAllPermissionFromDatabase();

                Dictionary<string, bool> permissionDictionary = new Dictionary<string, bool>();
                if (permissionList != null)
                {
                    foreach (var permission in permissionList)
                    {
                        // Add throws ArgumentException on a duplicate code, which aborts the load
                        // before the assignment and leaves Permissions null.
                        permissionDictionary.Add(permission.code, permission.value);
                    }
                    ConfigurationManager.Instance.Configuration.Permissions = permissionDictionary;
                }
            }
        }

        public async Task UpdateNotifications(List<Db_Entity.Notification> notificationList = null)
        {
            // Without a list, the stored notifications are read from the database; a list that is
            // passed in is used as given.
            if (notificationList == null)
            {
                notificationList = await DataManager.Instance.GetAllNotifications();
            }

            // A fresh map keyed by name with the subscribed flag replaces the configured one
            // entirely. A null list leaves the previous map in place, and a duplicate name throws
            // before anything is replaced.
            Dictionary<string, bool> notification = new Dictionary<string, bool>();
            if (notificationList != null)
            {
                foreach (var notif in notificationList)
                {
                    notification.Add(notif.name, notif.subscribed);
                }

                ConfigurationManager.Instance.Configuration.Notifications = notification;
            }
        }
        #endregion

        /// <summary>
        /// Reloads the data after a location change and updates the location level data.
        /// </summary>
        /// <returns>The error of the data loading, or null.</returns>

        public async Task<MPError> UpdateDataOnLocationChange()
        {

            // Two stages in order: reload the location's data, and only if that returned no error,
            // refresh the location-level item data. A failure of the first stage is returned to
            // the caller; a failure of the second is only logged, and the method still returns
            // null.
            var error = await DataManager.Instance.LoadDataAfterLocationChange(UserLoginState.notFirstTime, null);
            if (error == null)
            {
                App.LoggingService.Debug("location level data updates",
                                                caller: nameof(UpdateDataOnLocationChange));
                //load Item data
                bool isSuccessFul = await DataManager.Instance.UpdateLocationLevelData();

                if (isSuccessFul)
                {
                    App.LoggingService.Debug("location data updated",
                                                    caller: nameof(UpdateDataOnLocationChange));

                }
                else
                {
                    App.LoggingService.Debug("location data update failed",
                                                    caller: nameof(UpdateDataOnLocationChange));
                }
            }
            else
            {
                App.LoggingService.Debug("location data loading failed",
                                         caller: nameof(UpdateDataOnLocationChange));
                return error;

            }
            return null;

        }

        #region getTimeStamp
        public DateTime GetCurrentTransDateTime()
        {
            DateTime istTime = DateTime.UtcNow;
            istTime.AddMinutes(200);

            return istTime;

        }
        #endregion

        #region Networ Connection
        /// <summary>
        /// Reports the Plugin.Connectivity IsConnected flag, which tells whether the device has an
        /// active network connection; no server is contacted.
        /// </summary>
        public bool IsConnectedToInternet()
        {

            return CrossConnectivity.Current.IsConnected;

        }
        #endregion

        #region Replace Specialchar

        /// <summary>
        /// Each key of Constants.ReplaceableCharactersDict is compiled as a case-insensitive
        /// regular expression, and all its matches are replaced by the paired value, key by key in
        /// the dictionary's enumeration order, so later patterns see the output of earlier ones.
        /// Because keys are patterns, a metacharacter in a key acts as one, and a $ in a value is
        /// read as a substitution. A null input throws once the first pattern runs.
        /// </summary>
        public string ReplaceSpecialCharacters(string inputString)
        {
            string result = inputString;
            foreach (var key in Constants.ReplaceableCharactersDict.Keys.ToArray())
            {
                var regex = new Regex(key.ToString(), RegexOptions.IgnoreCase);
                result = regex.Replace(result, Constants.ReplaceableCharactersDict[key].ToString());
            }
            return result;
        }
        #endregion

        #region If settings page needs to be displayed show it to user other wise directly take them to AvailableMenu page
        /// <summary>
        /// Returns true, so the settings page is shown, when SyncedLocationList is null or empty;
        /// any synced location lets the app skip it.
        /// </summary>
        public static bool ShouldShowSettingPage(Configuration configuration)
        {
            if (configuration.SyncedLocationList != null)
            {
                if (configuration.SyncedLocationList.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True only when LocationList holds at least one entry; null counts as none.
        /// </summary>
        public static bool CheckIfLocationsExists(Configuration configuration)
        {
            if (configuration.LocationList != null)
            {
                if (configuration.LocationList.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region validate if url for attchements is image or webpage
        /// <summary>
        /// Decides only by whether Path.GetExtension finds an extension: "manual.pdf" gives true,
        /// while a path whose last segment has no dot gives false.
        /// </summary>
        public static bool isAttachmentIsLinkToURl(string url)
        {
            string extension = Path.GetExtension(url);

            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }
            return true;
        }

        public static Task RemoveLastFromBackStackAsync()
        {
            // Acts only when the application's main page is a NavigationPage; otherwise nothing
            // happens.
            var mainpage = Application.Current.MainPage as NavigationPage;

            if (mainpage != null)
            {
                // Removes the page directly below the visible one (index Count - 2). The stack
                // must hold at least two pages; with one page the index is -1 and the access
                // throws.
                mainpage.Navigation.RemovePage(
                    mainpage.Navigation.NavigationStack[mainpage.Navigation.NavigationStack.Count - 2]);
            }

            // Returns an already-completed task, so callers can await this synchronous work.
            return Task.FromResult(true);
        }

        #endregion

        #region Logger indiviual nodes


        /// <summary>
        /// Builds the same Login command shape as GetLoginEnvelope, but with the password replaced
        /// by asterisks and without company or location flags, so the text can go to the log; it
        /// writes UserNameIdentifier instead of UserName.
        /// </summary>
        public string GetLoginForEncryptPWDEnvelope(LoginDetails loginDetails)
        {
            string requestData = EnvelopConst + ",\"Body\":" +
                "{\"Cmd\":" +
                "{\"@Type\":\"User\"," +
                "\"@Command\":\"Login\"," +
                "\"@UserName\":\"" + EscapeJsonText(loginDetails.UserNameIdentifier) + "\"," +
                "\"@Password\":\"" + "******" + "\"," +
                "\"@GetPrivileges\":\"true\",\"@GetNotifications\":\"true\"" +

                "},\"Users\":" +
                "null" +
                "}}}";
            return requestData;
        }

        public string GetLoginEncryptPWDEnvelopeResponse(ResponseDetails response)
        {
            // Rebuilds a ResponseMessage fragment from a failed login response for the log, with
            // the detail message fixed to an invalid-credentials text in place of the server's. It
            // reads ResponseMessage.Error and its first ErrorDetail directly, so a response
            // without an Error, or with an empty detail list, throws here.
            string responsePostData = "\"ResponseMessage\":{\"Status\":{\"_Code\":\"" + response.ResponseMessage.Status._Code + "\",\"_Text\":\"" + response.ResponseMessage.Status._Text + "}" +
                ",\"Error\":{\"ErrorDetails\":{\"ErrorDetail\":{\"_ErrorCode\":\"" + response.ResponseMessage.Error.ErrorDetails.ErrorDetail[0]._ErrorCode + "}" +
                ",\"_ErrorMsg\":\"" + "Username/Password is invalid" + "\",\"_RecordRef\":\"" + response.ResponseMessage.Error.ErrorDetails.ErrorDetail[0]._RecordRef + "}}," +
                "\"_ErrorCode\":\"" + response.ResponseMessage.Error._ErrorCode + "\"," +
                "\"_ErrorMsg\":\"" + response.ResponseMessage.Error._ErrorMsg + "}," +
                "\"Body\":" + "{}" + "}}}";
            return responsePostData;
        }

        public string GetTransactionEncryptPWDEnvelopeResponse(ResponseDetails response)
        {
            // Same fragment as the login variant, but it keeps the server's own first detail
            // message.
            string responsePostData = "\"ResponseMessage\":{\"Status\":{\"_Code\":\"" + response.ResponseMessage.Status._Code + "\",\"_Text\":\"" + response.ResponseMessage.Status._Text + "}" +
                ",\"Error\":{\"ErrorDetails\":{\"ErrorDetail\":{\"_ErrorCode\":\"" + response.ResponseMessage.Error.ErrorDetails.ErrorDetail[0]._ErrorCode + "}" +
                ",\"_ErrorMsg\":\"" + response.ResponseMessage.Error.ErrorDetails.ErrorDetail.ElementAt(0)._ErrorMsg + "}} ,\"_RecordRef\":\"" + response.ResponseMessage.Error.ErrorDetails.ErrorDetail[0]._RecordRef + "}}," +
                "\"_ErrorCode\":\"" + response.ResponseMessage.Error._ErrorCode + "\"," +
                "\"_ErrorMsg\":\"" + response.ResponseMessage.Error._ErrorMsg + "}," +
                "\"Body\":" + "{}" + "}}}";

            return responsePostData;
        }

        #endregion

        #region Requests

        public string GetLoginEnvelope(LoginDetails loginDetails)
        {
            // Starts from the stored company; it is cleared below when a different user logs in,
            // so the server is not asked for the previous user's company.
            string companymnemonic = Settings.CurrentCompany;

            if (!string.IsNullOrEmpty(Settings.Username))
            {
                // Settings.Username is compared with the bare name plus its mode suffix,
                // case-insensitively: stored "clerk@@" matches UserName "clerk" with suffix "@@".
                // When no user name is stored, the stored company is kept.
                if (!Settings.Username.ToLower().Equals(loginDetails.UserName?.ToLower() + loginDetails.UserNameSuffix))
                {
                    companymnemonic = string.Empty;
                }
            }

            // User name, password and company pass through EscapeJsonText, so quotes or
            // backslashes in them stay inside their strings. The Get flags ask for privileges,
            // locations, companies and notifications together with the login reply.
            string requestData = EnvelopConst + ",\"Body\":" +
                "{\"Cmd\":" +
                "{\"@Type\":\"User\"," +
                "\"@Command\":\"Login\"," +
                "\"@UserName\":\"" + EscapeJsonText(loginDetails.UserName) + "\"," +
                "\"@Password\":\"" + EscapeJsonText(loginDetails.Password) + "\"," +
                "\"@CompanyMnemonic\":\"" + EscapeJsonText(companymnemonic) + "\"," +
                "\"@GetPrivileges\":\"true\"," +
                "\"@GetLocations\":\"true\"," +
                "\"@GetCompanies\":\"true\"," +
                "\"@GetNotifications\":\"true\"" +

                "},\"Users\":" +
                "null" +
                "}}}";
            return requestData;
        }

       

        /// <summary>
        /// User/ChangePassword: sets a new password for the user, as in the forgot-password flow.
        /// </summary>
        public string GetChangePasswordEnvelope(string userName, string password)
        {
            // Only the user name and password travel, both escaped.
            string requestData = EnvelopConst + ",\"Body\":" +
                "{\"Cmd\":" +
                "{\"@Type\":\"User\"," +
                "\"@Command\":\"ChangePassword\"," +
                "\"@UserName\":\"" + EscapeJsonText(userName) + "\"," +
                "\"@Password\":\"" + EscapeJsonText(password) + "\"}}}}";

            return requestData;
        }

        /// <summary>
        /// Company/GetBranding: the support e-mail and phone of the company with this id, answered
        /// as Companies.Company[0].Branding.
        /// </summary>
        public string GetBrandingInfoEnvelope(string companyId)
        {
            // Unlike most builders below, which insert mnemonics raw, this one escapes its only
            // argument.
            string requestData = EnvelopConst + ",\"Body\":" +
                "{\"Cmd\":" +
                "{\"@Type\":\"Company\"," +
                "\"@Command\":\"GetBranding\"," +
                "\"@CompanyID\":\"" + EscapeJsonText(companyId) + "\"}}}}";

            return requestData;
        }

        public string GetCompanyEnvelope(string CompanyMnemonic)
        {
            // Always writes the configured ParentCompany as the mnemonic, with Hierarchical,
            // ExcludeCompanyWithoutLocations and UserRestriction true and GetUDFs false.
            string requestData = EnvelopConst + ",\"Body\":" +
                "{\"Cmd\":" +
                "{\"@Type\":\"Company\"," +
                "\"@Command\":\"Get\"," +
                "\"@CompanyMnemonic\":\"" + ConfigurationManager.Instance.Configuration.ParentCompany + "\"," +
                "\"@Hierarchical\":\"true\"," +
                "\"@ExcludeCompanyWithoutLocations\":\"true\"," +
                "\"@UserRestriction\":\"" + "true" + "\"," +
                "\"@GetUDFs\":\"false\"}}}}";

            return requestData;
        }

        public string GetCompanyLocationEnvelope(string CompanyMnemonic, string isUserRestriction)
        {
            // UserRestriction comes from GetUserRestriction, so it is "true" only when the current
            // company is the parent company; Hierarchical and PatternMatch are both false.
            string requestData = EnvelopConst + ",\"Body\":" +
                "{ \"Cmd\":" +
                "{ \"@Type\":\"Location\"," +
                "\"@Command\":\"Get\"," +
                "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                "\"@Hierarchical\":\"false\"," +
                "\"@UserRestriction\":\"" + GetUserRestriction() + "\"," +
                "\"@PatternMatch\":\"false\"" +
                "}," +
                "\"Locs\":null}}}";

            return requestData;
        }

        //Reference in a GetReferenceEnvelope
        public string GetReferenceEnvelope(string CompanyMnemonic)
        {
            // Reference data for one company, always non-hierarchical and restricted to the user.
            string requestData = EnvelopConst + ",\"Body\":" +
                                    "{\"Cmd\":" +
                                        "{\"@Type\":\"Reference\"," +
                                        "\"@Command\":\"Get\"," +
                                        "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                        "\"@Hierarchical\":\"false\"," +
                                        "\"@UserRestriction\":\"true\"}}}}";


            return requestData;
        }


        public string GetUdfDetailsEnvelope(string CompanyMnemonic, string objectName)
        {
            // Writes the Envelope header inline instead of using EnvelopConst, so its Timestamp
            // and Version are computed on each call instead of being fixed at class
            // initialization.
            string udfEnvelope = "{\"nXML\":{\"Envelope\":{\"@SourceDomain\":\"http://www.obtabex.com\",\"@Timestamp\":\"" + Common.TimeStampFormatteString() + "\",\"@Version\":\"" + Common.GetAppVersion() + "\"},\"Body\":{\"Cmd\":{\"@Type\":\"UDF\",\"@Command\":\"Get\",\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                    "\"@Hierarchical\":\"false\"," +
                                    "\"@TradingPartner\":\"false\"," +
                                    "\"@ObjectName\":\"" + objectName + "\"" +
                                    "}}}}";

            return udfEnvelope;
        }

        #region Item

        public string GetInventoryDetailsEnvelope(string CompanyMnemonic, string LocMnemonic, bool getBundles = false)
        {
            // getBundles is lowercased because bool.ToString gives "True" or "False"; the flag
            // stays a quoted string like the other attributes. Items is sent as null, with no item
            // filter.
            string requestData = EnvelopConst + ",\"Body\":" +
               "{\"Cmd\":" +
               "{\"@Type\":\"Inventory\"," +
               "\"@Command\":\"Get\"," +
               "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
               "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
               "\"@CreateIfNotExist\":\"false\"," +
               "\"@Hierarchical\":\"true\"," +
               "\"@GetAttachments\":\"true\"," +
               "\"@PatternMatch\":\"false\",  \"@GetBundles\": \"" + getBundles.ToString().ToLower() + "\"},\"Items\":null}}}";


            return requestData;
        }

        public string GetInventoryDetailsEnvelopePerformance(string CompanyMnemonic, string LocMnemonic, int start, int Limit, bool getBundles = false)
        {
            // Paged request on the InventoryLite type: Start and Limit select the window, so start
            // 200 with limit 100 asks for the third page of 100.
            string requestData = EnvelopConst + ",\"Body\":" +
               "{\"Cmd\":" +
               "{\"@Type\":\"InventoryLite\"," +
               "\"@Command\":\"Get\"," +
               "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
               "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
               "\"@Start\": \"" + start.ToString() + "\"," +
               "\"@Limit\": \"" + Limit.ToString() + "\"," +
               "\"@GetBundles\":\"true\"}}}}";

            return requestData;
        }

        public string GetItemAliasDetailsEnvelope(string CompanyMnemonic, List<RequestItem> ItemList)
        {
            // The alias list is serialized through the ItemRootRequestObject wrapper and placed
            // raw as the Items value.
            string objectRequestList = JsonConvert.SerializeObject(new ItemRootRequestObject<List<RequestItem>>(ItemList));
            string requestData = EnvelopConst + ",\"Body\":" +
                                 "{\"Cmd\":" +
                                 "{ \"@Type\":\"ItemAlias\"," +
                                 "\"@Command\":\"Get\"," +
                                 "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                 "\"@Hierarchical\":\"true\"" +
                                  "},\"Items\":" + objectRequestList + "}}}";

            return requestData;
        }




        public string GetCatlogDetailsEnvelope(string CompanyMnemonic)
        {
            // Catalog for the company hierarchy with supplier items, no item filter and
            // ResolveAlias written as the quoted string "false".
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"Catalog\"," +
                                "\"@Command\":\"Get\"," +
                                "\"@GetSupplierItems\":\"true\"," +
                                "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                "\"@Hierarchical\":\"true\"," +
                                "\"@PatternMatch\":\"false\"," +
                                "\"@ResolveAlias\":\"false\"},\"Items\":null}}}";
            return requestData;
        }
        public string GetCatlogDetailsEnvelopeV2(string CompanyMnemonic, List<CatlogRequestItem> ItemList)
        {
            // Unlike GetCatlogDetailsEnvelope, ResolveAlias follows the user's permission and is
            // written as a bare JSON boolean, not a quoted string, and the items to look up are
            // sent.
            string objectRequestList = JsonConvert.SerializeObject(new ItemRootRequestObject<List<CatlogRequestItem>>(ItemList));
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"Catalog\"," +
                                "\"@Command\":\"Get\"," +
                                "\"@GetSupplierItems\":\"true\"," +
                                "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                "\"@Hierarchical\":\"true\"," +
                                "\"@PatternMatch\":\"false\"," +
                                "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() + "},\"Items\":" + objectRequestList + "}}}";
            return requestData;
        }
        #endregion

        public string CreateTransferReqEnvelope(string CompanyMnemonic, List<CreateTransferReq> transferReqs)
        {

            // Inverse of the mapping in GetHttpContentResponse: properties serialized with a
            // leading underscore become @ attributes. The swap is textual, so a string value
            // starting with an underscore gets an @ as well.
            string jsonTransferReqs = JsonConvert.SerializeObject(new TransferReqRootRequestObject<List<CreateTransferReq>>(transferReqs));
            jsonTransferReqs = jsonTransferReqs.Replace("\"_", "\"@");

            App.LoggingService.Debug("Json " + jsonTransferReqs, caller: nameof(CreateTransferReqEnvelope));
            string createReqEnvelope = EnvelopConst + ",\"Body\":" +
                                       "{\"Cmd\":" +
                                       "{\"@Type\":\"TransferReq\"," +
                                       "\"@Command\":\"Create\"," +
                                       "\"@CreateIfNotExist\":\"true\"," +
                                       "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"}," +
                                       "\"TransferReqs\":" + jsonTransferReqs + "}}}";


            return createReqEnvelope;
        }
        #endregion

        #region Items
        public string GetIssuedItemDetailsEnvelope(string CompanyMnemonic, string LocMnemonic,
                                                   int startIndex, int range, string searchstr = null, bool getBundles = false, bool isBarCodeScan = false)
        {
            // Three request shapes: a barcode scan wins over search text and asks for an exact
            // match on the code, search text alone asks for a pattern match, and neither sends
            // Items as null. All three page with Start and Limit.
            if (isBarCodeScan)
            {
                // The scanned code goes into both Id and sDesc of the search item, so it can match
                // either field; PatternMatch stays false.
                string objectRequestList = JsonConvert.SerializeObject(new ItemRootRequestObject<SearchItem>(new SearchItem() { Id = searchstr, sDesc = searchstr }));

                string requestData = EnvelopConst + ",\"Body\":" + "{\"Cmd\":{\"@Type\":" +
                        "\"Inventory\"," + "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() + ",\"@Command\":\"Get\"," +
                        "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                        "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                        "\"@CreateIfNotExist\":\"false\"," +
                        "\"@Hierarchical\":\"true\"," +
                        "\"@GetAttachments\":\"true\"," +
                        "\"@PatternMatch\":\"false\"," +
                        "\"@GetBundles\":\"" + getBundles.ToString().ToLower() + "\"," +
                        "\"@Start\":\"" + startIndex.ToString() + "\"," +
                        "\"@Limit\":\"" + range.ToString() + "\"" +
                        "},\"Items\":" + objectRequestList + "}  } }";

                return requestData;
            }
            else if ((!string.IsNullOrEmpty(searchstr)))
            {
                // Same search item as the scan branch, but with PatternMatch true, so the term is
                // matched as a pattern.
                string objectRequestList = JsonConvert.SerializeObject(new ItemRootRequestObject<SearchItem>(new SearchItem() { Id = searchstr, sDesc = searchstr }));

                string requestData = EnvelopConst + ",\"Body\":" + "{\"Cmd\":{\"@Type\":" +
                                      "\"Inventory\"," +
                                      "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() + "," +
                                      "\"@Command\":\"Get\"," +
                                      "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                      "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                                      "\"@CreateIfNotExist\":\"false\"," +
                                      "\"@Hierarchical\":\"true\"," +
                                      "\"@GetAttachments\":\"true\"," +
                                      "\"@PatternMatch\":\"true\",\"@GetBundles\":\"" + getBundles.ToString().ToLower() + "\"," +
                                      "\"@Start\":\"" + startIndex.ToString() + "\"," +
                                       "\"@Limit\":\"" + range.ToString() + "\"" +
                                       "},\"Items\":" + objectRequestList + "}  } }";

                return requestData;
            }
            else
            {
                // A null or empty search string lands here, and no item filter is sent.
                string requestData = EnvelopConst + ",\"Body\":" + "{\"Cmd\":{\"@Type\":" +
                       "\"Inventory\"," +
                       "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() + "," +
                       "\"@Command\":\"Get\"," +
                       "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                       "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                       "\"@CreateIfNotExist\":\"false\"," +
                       "\"@Hierarchical\":\"true\"," +
                       "\"@GetAttachments\":\"true\"," +
                       "\"@PatternMatch\":\"false\"" + ",\"@GetBundles\":\"" + getBundles.ToString().ToLower() + "\"," +
                       "\"@Start\":\"" + startIndex.ToString() + "\"," +
                       "\"@Limit\":\"" + range.ToString() + "\"" +
                       "},\"Items\":null} } }";

                return requestData;
            }
        }
        #endregion

        #region Users

        public string GetUserDetailsEnvelope(string CompanyMnemonic, string LocMnemonic, int startIndex, int Limit, string itemSearchStr = null)
        {
            // Whitespace-only text counts as no search here, unlike GetIssuedItemDetailsEnvelope,
            // whose IsNullOrEmpty test treats whitespace as a search term.
            if (!string.IsNullOrWhiteSpace(itemSearchStr))
            {
                // The term is copied into user name, e-mail, first name and last name, so a
                // pattern match on any one of them can hit.
                string objectRequestList = JsonConvert.SerializeObject(new UserRootRequestObject<SearchUser>(new SearchUser() { UserName = itemSearchStr, Email=itemSearchStr,FN=itemSearchStr,LN=itemSearchStr }));
              
                string requestData = EnvelopConst + ",\"Body\":" +
                    "{\"Cmd\":" +
                    "{\"@Type\":\"User\"," +
                    "\"@Command\":\"Get\"," +
                    "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                    "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                    "\"@Hierarchical\":\"false\"," +
                    "\"@PatternMatch\":\"true\"," +
                    "\"@Start\":\"" + startIndex.ToString() + "\"," +
                    "\"@Limit\":\"" + Limit.ToString() + "\"" +
                    "},\"Users\":" +  objectRequestList + "}}}";
                return requestData;
            }
            else
            {
                string requestData = EnvelopConst + ",\"Body\":" +
                                   "{\"Cmd\":" +
                                   "{\"@Type\":\"User\"," +
                                   "\"@Command\":\"Get\"," +
                                   "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                   "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                                   "\"@Hierarchical\":\"false\"," +
                                   "\"@PatternMatch\":\"false\"," +
                                   "\"@Start\":\"" + startIndex.ToString() + "\"," +
                                    "\"@Limit\":\"" + Limit.ToString() + "\"" +
                                   "},\"Users\":" + "null" + "}}}";
                return requestData;
            }
        }

        public string GetIssueItemsEnvelope(string CompanyMnemonic, string LocMnemonic, int Limit)
        {
            // Same User/Get request as the unsearched form of GetUserDetailsEnvelope, always
            // starting at 0.
            string requestData = EnvelopConst + ",\"Body\":" +
                                 "{\"Cmd\":" +
                                 "{\"@Type\":\"User\"," +
                                 "\"@Command\":\"Get\"," +
                                 "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                 "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                                "\"@Hierarchical\":\"false\"," +
                                 "\"@PatternMatch\":\"false\"," +
                                 "\"@Start\":\"" + "0" + "\"," +
                                 "\"@Limit\":\"" + Limit.ToString() + "\"}," +
                                 "\"Users\":null}}}";

            return requestData;
        }

        public string GetIssueItemEnvelope(string CompanyMnemonic, string InventoryData)
        {
            // InventoryData is inserted raw as the Invs value, so it must already be a complete
            // JSON value; IgnoreLimits is always true for issues. ResolveAlias, as in the builders
            // below, is a bare boolean taken from the permission map.
            string requestData = EnvelopConst + ",\"Body\":" +
                                 "{\"Cmd\":" +
                                 "{\"@Type\":\"Inventory\"," +
                                 "\"@Hierarchical\":\"true\"," +
                                 "\"@Command\":\"Issue\"," +
                                 "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                 "\"@IgnoreLimits\":\"true\"," +
                                                               "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() +
                                 "},\"Invs\":" +
                                  InventoryData +
                                 "}}}";


            return requestData;
        }

        public string GetItemInfoEnvelope(string CompanyMnemonic, string LocMnemonic)
        {
            // Asks for all items of one location with attachments and bundles;
            // GetItemInfoEnvelopeV2 sends a specific item list instead.
            string requestData = EnvelopConst + ",\"Body\":" +
                                     "{\"Cmd\":" +
                                     "{\"@Type\":\"Inventory\"," +
                                     "\"@Command\":\"Get\"," +
                                     "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                     "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                                     "\"@Hierarchical\":\"true\"," +
                                     "\"@PatternMatch\":\"false\"," +
                                   "\"@GetAttachments\":\"true\"," +
                                   "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() + "," +
                                   "\"@GetBundles\":\"" + "true" + "\"}," +
                                     "\"Items\":null}}}";

            return requestData;
        }

        public string GetItemInfoEnvelopeV2(string CompanyMnemonic, List<ItemInfoRequestItem> itemInfoReqItems, string LocMnemonic)
        {
            string objectRequestList = JsonConvert.SerializeObject(new ItemRootRequestObject<List<ItemInfoRequestItem>>(itemInfoReqItems));
            // A null LocMnemonic drops the LocMnemonic attribute altogether; an empty string still
            // takes the second branch and sends an empty value.
            if (LocMnemonic == null)
            {

                string requestData = EnvelopConst + ",\"Body\":" +
                                     "{\"Cmd\":" +
                                     "{\"@Type\":\"Inventory\"," +
                                     "\"@Command\":\"Get\"," +
                                     "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                     "\"@Hierarchical\":\"true\"," +
                                     "\"@PatternMatch\":\"false\"," +
                                   "\"@GetAttachments\":\"true\"," +
                                   "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() + "," +
                                   "\"@GetBundles\":\"" + "true" + "\"},\"Items\":" + objectRequestList + "}}}";
                return requestData;
            }
            else
            {
                string requestData = EnvelopConst + ",\"Body\":" +
                                     "{\"Cmd\":" +
                                     "{\"@Type\":\"Inventory\"," +
                                     "\"@Command\":\"Get\"," +
                                     "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                     "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                                     "\"@Hierarchical\":\"true\"," +
                                     "\"@PatternMatch\":\"false\"," +
                                   "\"@GetAttachments\":\"true\"," +
                                   "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() + "," +
                                   "\"@GetBundles\":\"" + "true" + "\"},\"Items\":" + objectRequestList + "}}}";
                return requestData;
            }
        }


        public string GetReturnItemEnvelope(string CompanyMnemonic, string InventoryData)
        {
            // Return, CycleCount, Destock and Restock share one shape and differ only in Command;
            // each takes pre-serialized inventory JSON as the Invs value.
            string requestData = EnvelopConst + ",\"Body\":" +
                                 "{\"Cmd\":" +
                                 "{\"@Type\":\"Inventory\"," +
                                 "\"@Hierarchical\":\"true\"," +
                                 "\"@Command\":\"Return\"," +
                                 "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                 "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() +
                                 "},\"Invs\":" +
                                  InventoryData +
                                 "}}}";

            return requestData;
        }

        public string GetCycleCountEnvelope(string companyMnemonic, string inventoryData)
        {
            string requestData = EnvelopConst + ",\"Body\":" +
                                 "{\"Cmd\":" +
                                 "{\"@Type\":\"Inventory\"," +
                                 "\"@Hierarchical\":\"true\"," +
                                 "\"@Command\":\"CycleCount\"," +
                                 "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"," +
                                 "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() +
                                 "},\"Invs\":" +
                                  inventoryData +
                                 "}}}";

            return requestData;
        }

        public string GetDestockEnvelope(string companyMnemonic, string inventoryData)
        {
            string requestData = EnvelopConst + ",\"Body\":" +
                                 "{\"Cmd\":" +
                                 "{\"@Type\":\"Inventory\"," +
                                 "\"@Hierarchical\":\"true\"," +
                                 "\"@Command\":\"Destock\"," +
                                 "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"," +
                                 "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() +
                                 "},\"Invs\":" +
                                  inventoryData +
                                 "}}}";

            return requestData;
        }

        public string GetRestockEnvelope(string companyMnemonic, string inventoryData)
        {
            string requestData = EnvelopConst + ",\"Body\":" +
                                 "{\"Cmd\":" +
                                 "{\"@Type\":\"Inventory\"," +
                                 "\"@Hierarchical\":\"true\"," +
                                 "\"@Command\":\"Restock\"," +
                                 "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"," +
                                 "\"@ResolveAlias\":" + CanResolveAlias().ToString().ToLower() +
                                 "},\"Invs\":" +
                                  inventoryData +
                                 "}}}";

            return requestData;
        }

        public string GetAllRequisitionEnvelope(string companyMnemonic, string LocMnemonic, string reqType, string reqBound)
        {
            // Type and bound strings are passed through unchanged and unescaped.
            string requestData = EnvelopConst + ",\"Body\":" +
                            "{\"Cmd\":" +
                            "{\"@Type\":\"Requisitions\"," +
                            "\"@Command\":\"Get\"," +
                            "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"," +
                            "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                            "\"@RequisitionType\":\"" + reqType + "\"," +
                            "\"@RequisitionBoundType\":\"" + reqBound + "\"}}}}";

            return requestData;
        }

    

        //-------REQUISITION AND ORDERS
        public string GetRestockRequisitionEnvelope(string companyMnemonic, string LocMnemonic, string reqNum)
        {
            // Restock requisitions in state Released or InProgress, sent as one comma-separated
            // string, for a location, looked up by requisition number with PatternMatch false.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"RestockReq\"," +
                                "\"@State\":\"Released,InProgress\"," +
                                "\"@Command\":\"Get\"," +
                                "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"," +
                                "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                                "\"@PatternMatch\":\"false\"," +
                                "\"@ReqNum\":\"" + reqNum + "\"}}}}";

            return requestData;
        }
        public string GetTransferRequisitionEnvelope(string companyMnemonic, string LocMnemonic, string reqNum)
        {
            // Inbound transfers: filtered by destination location and only the InProgress state.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"TransferReq\"," +
                                "\"@State\":\"InProgress\"," +
                                "\"@Command\":\"Get\"," +
                                "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"," +
                                "\"@DestLocMnemonic\":\"" + LocMnemonic + "\"," +
                                "\"@PatternMatch\":\"false\"," +
                                "\"@ReqNum\":\"" + reqNum + "\"}}}}";

            return requestData;
        }
        public string GetOutboundTransferRequisitionEnvelope(string companyMnemonic, string LocMnemonic, string reqNum)
        {
            // Outbound transfers: filtered by source location and the Released or InProgress
            // states.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"TransferReq\"," +
                                "\"@State\":\"Released,InProgress\"," +
                                "\"@Command\":\"Get\"," +
                                "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"," +
                                "\"@SourceLocMnemonic\":\"" + LocMnemonic + "\"," +
                                "\"@PatternMatch\":\"false\"," +
                                "\"@ReqNum\":\"" + reqNum + "\"}}}}";

            return requestData;
        }
        public string PostRestockRequisitionEnvelope(string companyMnemonic, string restockData)
        {
            // Receive command for restock requisitions; restockData is inserted raw as the
            // RestockReqs value.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"RestockReq\"," +
                                "\"@Command\":\"Receive\"," +
                                "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"},\"RestockReqs\":" +
                                restockData +
                                "}}}";

            return requestData;
        }
        public string PostTransferRequisitionEnvelope(string companyMnemonic, string transferData)
        {
            // Receive command on transfer requisitions; transferData goes in raw as TransferReqs.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"TransferReq\"," +
                                "\"@Command\":\"Receive\"," +
                                "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"},\"TransferReqs\":" +
                                transferData +
                                "}}}";

            return requestData;
        }
        public string PostOutBoundTransferRequisitionEnvelope(string companyMnemonic, string transferData)
        {
            // Transfer command for outbound requisitions, with the same raw TransferReqs value as
            // the receive form.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"TransferReq\"," +
                                "\"@Command\":\"Transfer\"," +
                                "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"},\"TransferReqs\":" +
                                transferData +
                                "}}}";

            return requestData;
        }
        public string GetFreeIssueEnvelope(string companyMnemonic, string inventoryData)
        {
            // Free issue is posted under the RestockReq type with its own FreeIssue command and a
            // raw FreeIssues list.
            string requestData = EnvelopConst + ",\"Body\":" +
                                 "{\"Cmd\":" +
                                 "{\"@Type\":\"RestockReq\"," +
                                 "\"@Command\":\"FreeIssue\"," +
                                 "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"},\"FreeIssues\":" +
                                                               inventoryData +
                                                               "}}}";

            return requestData;
        }

        /// <summary>
        /// Gets the requisition/get call envelope.
        /// </summary>
        /// <returns>The requisition/get call envelope.</returns>
        /// <param name="CompanyMnemonic">Company mnemonic.</param>
        /// <param name="LocMnemonic">Loc mnemonic.</param>
        /// <param name="ReqType">Requisition type.</param>
        /// <param name="States">Requisition states.</param>
        public string GetRequisitionEnvelope(string CompanyMnemonic, string LocMnemonic, string ReqType, string States)
        {
            // ReqType becomes the Cmd @Type, so one builder serves several requisition types;
            // States is sent as given.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"" + ReqType + "\"," +
                                "\"@Command\":\"Get\"," +
                                "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"," +
                                "\"@State\":\"" + States + "\"," +
                                "\"@LocMnemonic\":\"" + LocMnemonic + "\"," +
                                "\"@Hierarchical\":\"false\"," +
                                "\"@PatternMatch\":\"false\"}}}}";
            return requestData;
        }
        #endregion

        #region Notification

        public string GetNotificationChangeEnvelope(string command, string companyMnemonic, string userName, string jsonData)
        {
            // The only builder on the namespaced notification prefix; jsonData goes in raw as the
            // Notifications value, and userName is not escaped.
            string loginEnveleope = NotificationEnvelopeConst + ",\"Body\":" +
                                      "{\"Cmd\":" +
                                      "{\"@Type\":\"Notification\"," +
                                      "\"@Command\":\"" + command + "\"," +
                                      "\"@CompanyMnemonic\":\"" + companyMnemonic + "\"," +
                                      "\"@UserName\":\"" + userName + "\"}," +
                                      "\"Notifications\":" + jsonData + "}}}";

            return loginEnveleope;
        }

        #endregion

        #region getTermsandConditions
        public string GetTermsAndCondtions(string CompanyMnemonic, string username)
        {


            // Only the user name is escaped; the company mnemonic is written as given.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"TermsConditions\"," +
                                "\"@Command\":\"Get\"," +
                                "\"@UserName\":\"" + EscapeJsonText(username) + "\"," +
                                "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"},\"Users\":" +
                                "null" +
                                "}}}";
            return requestData;
        }
        #endregion

        #region OTP
        public string GetOTP(string CompanyMnemonic, string username, string email)
        {

            // Requests a one-time password tied to the given e-mail; user name and e-mail are
            // escaped, the company mnemonic is not.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"OneTimePassword\"," +
                                "\"@Command\":\"Get\"," +
                                "\"@UserName\":\"" + EscapeJsonText(username) + "\", " +
                                "\"@CompanyMnemonic\":\"" + CompanyMnemonic + "\"},\"OneTimePasswords\":" +
                                "{\"OneTimePassword\":[{\"@EmailId\":\"" + EscapeJsonText(email) + "" + "\"}]}}}}";
            return requestData;
        }
        #endregion

        #region Submit OTP
        public string SubmitOTP(string CompanyMnemonic, string username, string email, string id, string otp)
        {

            // Verify step: the terms-and-conditions id and the entered code travel with the user
            // name and e-mail, all escaped; the embedded newlines are JSON whitespace and change
            // nothing.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"OneTimePassword\"," +
                                "\"@Command\":\"Verify\"," +
                                "\"@UserName\":\"" + EscapeJsonText(username) + "\", " +
                                "\"@CompanyMnemonic\": \"" + CompanyMnemonic + "\"},\"OneTimePasswords\":{\"OneTimePassword\":[{\"@EmailId\":\"" + EscapeJsonText(email) + "\"," +
                                "\n\"@TermsConditionId\": \"" + EscapeJsonText(id) + "\",\n\"@OTP\": \"" + EscapeJsonText(otp) + "\"}]}}}}";
            return requestData;
        }
        #endregion

        #region bestsellers

        public string GetRecentTransactions(string CompanyMnemonic, string LocationMnemonic, string txTypes, string fromDate, string toDate, int start, int Limit)
        {
            // Transaction history for one location between the given dates, inserted exactly as
            // the caller formatted them, paged by Start and Limit; txTypes is sent as a single
            // string.
            string requestData = EnvelopConst + ",\"Body\":" +
                                "{\"Cmd\":" +
                                "{\"@Type\":\"InvTxHistory\"," +
                                "\"@Command\":\"Get\"," +
                                 "\"@LocMnemonic\":\"" + LocationMnemonic + "\", " +
                                "\"@CompanyMnemonic\": \"" + CompanyMnemonic + "\", " +
                                 "\"@TxTypes\": \"" + txTypes + "\", " +
                                  "\"@FromDate\": \"" + fromDate + "\", " +
                                  "\"@ToDate\": \"" + toDate + "\", " +
                                  "\"@Start\": \"" + start.ToString() + "\", " +
                                  "\"@Limit\": \"" + Limit.ToString() + "\", " +
                                "}}}}";
            return requestData;
        }
        #endregion






        #region All permissions
        /// <summary>
        /// Gate for the other checks: with no permission map loaded, or no CAN_ACCESS_MOBILE entry,
        /// the answer is false. Once it returns true the map is known to be non-null, which is why
        /// the checks below can call TryGetValue right after it.
        /// </summary>
        public bool CanAccessMobile()
        {
            if (ConfigurationManager.Instance.Configuration.Permissions != null)
            {

                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_ACCESS_MOBILE, out Boolean value))
                {
                    return value;
                }
                return false;
            }

            return false;


        }

        public bool CanViewInventory()
        {
            if (CanAccessMobile())
            {
                // A missing key means no permission; the same default holds in every check below.
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_VIEW_INVENTORY, out Boolean value))
                {
                    return value;
                }

                return false;
            }
            return false;
        }

        public bool CanCycleCount(string locationType)
        {
            // Safety Express and Sentry locations use the safety cycle-count permission; any other
            // type, null included, follows the storeroom rule.
            if (locationType == LocationType.SafetyExpress || locationType == LocationType.Sentry)
            {
                return CanCycleCountInSafetyType();
            }
            return CanCycleCountInStoreroomType();
        }

        public bool CanCycleCountInStoreroomType()
        {
            // Storeroom counting is allowed when either the blind or the non-blind permission is
            // set.
            if (CanAccessMobile())
            {
                if (CanBlindCycleCount() || CanNonBlindCycleCount())
                {
                    return true;
                }
            }
            return false;
        }

        public bool CanBlindCycleCount()
        {

            // Reads the map without the CanAccessMobile gate, so Permissions must already be
            // loaded, or this line throws; CanCycleCountInStoreroomType calls it only after the
            // gate.
            if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_CYCLE_COUNT_STOREROOM, out Boolean value))
            {
                return value;
            }

            return false;

        }

        public bool CanNonBlindCycleCount()
        {

            // Same precondition as CanBlindCycleCount: the permission map must already be loaded.
            if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_NON_BLIND_CYLCLE_COUNT_STOREROOM, out Boolean value))
            {
                return value;
            }

            return false;

        }

        public bool CanCycleCountInSafetyType()
        {

            // CanCycleCount reaches this without the CanAccessMobile gate, so the permission map
            // must be loaded before counting in Safety Express or Sentry locations.
            if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_CYCLE_COUNT_SAFETY, out Boolean value))
            {
                return value;
            }

            return false;

        }

        public bool CanDestockPOU_StoreRoom()
        {
            if (CanAccessMobile())
            {
                // Any of the three destock permissions (plain, POU secure, POU safety) grants the
                // combined right; each of them checks mobile access again by itself.
                if (CanDestock() || CanPOU_SecureDestock() || CanPOU_SafetyDestock())
                {
                    return true;
                }
            }
            return false;
        }

        public bool CanDestock()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_DESTOCK, out Boolean value))
                {
                    return value;
                }
            }

            return false;

        }

        public bool CanPOU_SecureDestock()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_POU_SECURE_DESTOCK, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanPOU_SafetyDestock()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_POU_SAFETY_DESTOCK, out Boolean value))
                {
                    return value;
                }
            }
            return false;


        }

        public bool CanRestockPOU_StoreRoom()
        {
            if (CanAccessMobile())
            {
                // Mirror of CanDestockPOU_StoreRoom for restock: plain, POU secure supplemental or
                // POU safety supplemental.
                if (CanRestock() || CanPOU_SecureRestock() || CanPOU_SafetyRestock())
                {
                    return true;
                }
            }
            return false;

        }

        public bool CanRestock()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_RESTOCK, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanPOU_SecureRestock()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_POU_SECURE_SUPPLEMENTALRESTOCK, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanPOU_SafetyRestock()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_POU_SAFETY_SUPPLEMENTALRESTOCK, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanIssue()
        {

            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_ISSUE, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanReturn()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_RETURN, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }


        public bool CanReceiveRestockRequisitionsReturn()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_RECEIVE_RESTOCK_REQUISITION, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanReceiveTransferRequisitions()
        {

            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_RECEIVE_TRANS_REQUISITION, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanViewRestockRequisitions()
        {

            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_VIEW_RESTOCK_REQUISITIONS, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanViewTransferRequisitions()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_VIEW_TRANS_REQUISITIONS, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanViewOutBoundTransferRequisitions()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_VIEW__OUTBOUND_TRANS_REQUISITIONS, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        /// <summary>
        /// same permission for viewing transfer,restock req will be used for receiving req
        /// </summary>
        /// <returns></returns>
        public bool CanReceive()
        {
            if (CanAccessMobile())
            {
                // Either view permission grants receiving.
                if (CanViewRestockRequisitions() || CanViewTransferRequisitions())
                {
                    return true;
                }
            }
            return false;


        }
        public bool CanTransfer()
        {
            // Transferring needs only the outbound-view permission, which checks mobile access
            // itself.
            if (CanViewOutBoundTransferRequisitions())
            {
                return true;
            }
            return false;
        }
        public bool CanIssueTo()
        {
            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_ISSUE_TO, out Boolean value))
                {
                    return value;
                }
            }
            return false;
        }

        public bool CanReceivedBy()
        {
            if (CanAccessMobile())
            {
                // Reads CAN_ISSUE_TO, the same key as CanIssueTo, so the two always give the same
                // answer.
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_ISSUE_TO, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanFreeIssue()
        {
            if (CanAccessMobile())
            {
                // GetSortedFilteredLocationList also calls this for each location to keep or drop
                // FreeIssue locations.
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_FREE_ISSUE, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanResolveAlias()
        {
            if (CanAccessMobile())
            {
                // Its result is written into the ResolveAlias attribute of the inventory and
                // catalog envelopes as a bare true or false.
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_RESOLVE_ALIAS, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanCreateTransferRequisitions()
        {

            if (CanAccessMobile())
            {
                if (ConfigurationManager.Instance.Configuration.Permissions.TryGetValue(PermissionDesc.CAN_CREATE_TRANS_REQUISITIONS, out Boolean value))
                {
                    return value;
                }
            }
            return false;

        }

        public bool CanCreateAndViewOutBoundTransferRequisitions()
        {
            // True with either the create permission or the outbound-view permission.
            if (CanCreateTransferRequisitions() || CanViewOutBoundTransferRequisitions())
            {
                return true;
            }
            return false;
        }

        #endregion
    }

}
