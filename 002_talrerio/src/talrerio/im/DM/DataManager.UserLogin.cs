/*
 * Handles sign-in and company retrieval for the data manager. Each method takes an online path
 * through the REST client or an offline path through local repositories, depending on
 * IsConnectedToIntrenet. A successful online login fills the shared _configuration, Settings and
 * ConfigurationManager values and resets local tables when a different user ID signs in. It then
 * saves locations and companies, and finally persists the user detail, permissions and
 * notifications through SaveUserPermissions. GetCompanyDetails relies on state that login sets,
 * such as _userDatabase.UserDetail and IsSameUser, so it is meant to run after UserLoginAsync. The
 * remaining members pass straight through to the session and reference repositories.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Forms;
using talrerio.im.Helpers;
using Newtonsoft.Json;
using talrerio.im.Entity;
using talrerio.im.Db_Entity;
using talrerio.im.Utility;
using Plugin.Connectivity;
using System.Net.Http;
using System.Net.Http.Headers;
using Environment = System.Environment;
using QuasaLio;
using QuasaLio.DataAccessLayer;
using QuasaLio.DAL; using QuasaLio.Sync.DAL; using QuasaLio.BusinessLayer.Entity.DeltaEntities; using QuasaLio.Logger; using QuasaLio.Extensions; using QuasaLio.Database; using Plugin.LatestVersion;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {
        #region "Users"

        /// <summary>
        /// Function for Authenticating Users
        /// </summary>
        /// <param name="loginDetails">Username and Password</param>
        /// <returns>Returns login success status</returns>
        public async Task<ResponseDetails> UserLoginAsync(LoginDetails loginDetails)
        {
            // Stays null when online login gets no response, and also after a SQLiteException
            // because that catch does not assign it, so callers must handle a null result.
            ResponseDetails responseDetails = null;
            try
            {
                // The TampConfigration snapshot is cleared before anything else; Cloan() is called
                // again only on the success paths of online and offline login.
                Entity.TampConfigration.Instance.configration = null;
                if (IsConnectedToIntrenet())
                {
                    // Built here from the typed credentials, completed below with profile fields
                    // from the response, and stored in _userDatabase for SaveUserPermissions to
                    // write.
                    var userDetail = new UserDetail { user_name = loginDetails.UserName, password = loginDetails.Password };

                    var restClient = new Plugin.RestClient.RestClient<LoginDetails>();
                    responseDetails = await restClient.UserLoginAsync(loginDetails);
                    if (responseDetails != null)
                    {
                        // Success is detected by comparing the status text with the enum name "OK"
                        // using an ordinal, case-sensitive Equals; any other text falls to the
                        // failure log and the raw response is returned.
                        if (responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                        {
                            // The comparison uses the UserID stored by the previous login, since
                            // Settings.UserID is only overwritten further down; a different ID
                            // clears the logged-in flag and resets the tables before this user's
                            // data is written.
                            if (responseDetails.ResponseMessage?.Body?.User?._UserId != Settings.UserID)
                            {
                                Settings.IsLoggedIn = false;
                                await TalreRioDatabase.Instance.ResetTables(TalreRioDatabase.Instance.database);
                            }
                            var user = responseDetails.ResponseMessage.Body.User;
                            userDetail.first_name = user._Firstname;
                            userDetail.last_name = user._Lastname;
                            userDetail.email = user._Email;
                            userDetail.user_Id = user._UserId;
                            loginDetails.Email = user._Email;
                            _userDatabase.UserDetail = userDetail;

                            // Both repositories build their default dictionaries here, and the
                            // loops below index those dictionaries with mapped codes, so these
                            // calls must come first.
                            _permissionRepo.InitDefaultPermissions(userDetail.user_name);
                            _notificationRepo.InitDefaultNotifications(userDetail.user_name);

                            if (user.UserNotifications != null)
                            {
                                foreach (var item in user.UserNotifications.UserNotification)
                                {
                                    string permCode;

                                    // Server notification names are mapped through
                                    // Constants.NotificationCodeDict; a name without a mapping is
                                    // only logged and leaves that notification at its default.
                                    if (Constants.NotificationCodeDict.TryGetValue(item._Name, out permCode))
                                    {
                                        _notificationRepo.DefaultNotificationDict[permCode].subscribed = true;
                                    }
                                    else
                                    {
                                        App.LoggingService.Debug("Ignoring New Notification : " + item._Name);
                                    }

                                }
                            }
                            else
                            {
                                App.LoggingService.Debug("No User Notifications Received");
                            }

                            // The full default set, with the subscribed flags just applied,
                            // becomes the user's notification list and is passed to _utility;
                            // SaveUserPermissions writes it to storage later.
                            _userDatabase.Notifications = new List<Notification>(_notificationRepo.DefaultNotificationDict.Values);
                            await _utility.UpdateNotifications(_userDatabase.Notifications);

                            if (user.Privs != null)
                            {
                                foreach (var item in user.Privs.Priv)
                                {
                                    string permCode;

                                    if (Constants.PermissionCodeDict.TryGetValue(item._Code, out permCode))
                                    {

                                        _permissionRepo.DefaultPermissionDict[permCode].value = true;

                                        // A granted code also grants its "x"-suffixed variant when
                                        // that variant is mapped: a privilege code C with both C
                                        // and C+"x" in PermissionCodeDict sets two permissions to
                                        // true, while an unmapped C sets none. The variant is
                                        // looked up only after C itself maps.
                                        if (Constants.PermissionCodeDict.TryGetValue(item._Code + "x", out permCode))
                                        {
                                            _permissionRepo.DefaultPermissionDict[permCode].value = true;
                                        }
                                    }
                                    else
                                    {
                                        App.LoggingService.Debug("Ignoring New Permission : " + item._Code);
                                    }

                                }
                            }
                            else
                            {
                                App.LoggingService.Debug("No User Permissions Received");
                            }

                            // Every default permission is kept, granted or not, so the stored list
                            // holds the full set of codes, each with true or false.
                            _userDatabase.Permissions = new List<Permission>(_permissionRepo.DefaultPermissionDict.Values);

                            if (user.Locations != null)
                            {
                                var locations = new List<QuasaLio.BusinessLayer.Entity.DeltaEntities.Location>();

                                foreach (var l in user.Locations.LocationLite)
                                {
                                    locations.Add(new QuasaLio.BusinessLayer.Entity.DeltaEntities.Location()
                                    {
                                        ID = l._ID,
                                        ConfigurationID = l._ConfigurationID,
                                        DeleteDate = l._DeleteDate,
                                        Description = l._Description,
                                        InventoryLocationTypeID = l._InventoryLocationTypeID,
                                        IsDeleted = l._IsDeleted,
                                        IsIdentifyUserByBadge = l._IsIdentifyUserByBadge,
                                        IsNonStockLocation = l._IsNonStockLocation,
                                        LocationManagementTypeID = l._LocationManagementTypeID,
                                        ManagedByCompanyID = l._ManagedByCompanyID,
                                        Mnemonic = l._Mnemonic,
                                        Name = l._Name,
                                        ParentLocationID = l._ParentLocationID,
                                        PrimaryContactID = l._PrimaryContactID,
                                        Restricted = l._Restricted
                                    });


                                }
                                // Entries with duplicate IDs in the response are collapsed before
                                // anything is deleted or saved.
                                locations = locations.DistinctBy(x => x.ID).ToList();

                                // Locations flagged IsDeleted are removed with their children from
                                // storage and dropped from the list, so only live ones reach Save.
                                // For example, 3 distinct locations with one flagged gives one
                                // delete and a save of 2.
                                var deletelocations = locations.Where(x => x.IsDeleted).ToList();
                                if (deletelocations != null && deletelocations.Count() > 0)
                                {
                                    await Instance.LocationRepository.DeleteAllWithChildren(deletelocations);
                                    locations.RemoveAll(x => x.IsDeleted);
                                }
                                await Instance.LocationRepository.Save(locations);
                            }
                            else
                            {
                                App.LoggingService.Debug("No User Location Received");
                            }

                            if (user.Companies != null)
                            {
                                var companies = new List<QuasaLio.BusinessLayer.Entity.DeltaEntities.Company>();

                                foreach (var l in user.Companies.CompanyLite)
                                {
                                    companies.Add(new QuasaLio.BusinessLayer.Entity.DeltaEntities.Company()
                                    {
                                        ID = l._ID,
                                        Abbreviation = l._Abbreviation,
                                        BrandingID = l._BrandingID,
                                        DeleteDate = l._DeleteDate,
                                        Division = l._Division,
                                        IsDeleted = l._IsDeleted,
                                        Hierarchy = l._Hierarchy,
                                        IsAccessible = l._IsAccessible,
                                        Logo = l._Logo,
                                        Mnemonic = l._Mnemonic,
                                        Name = l._Name
                                    });


                                }

                                // Companies go through the same dedupe, delete and save sequence
                                // as the locations above.
                                companies = companies.DistinctBy(x => x.ID).ToList();

                                var deleteCompanies = companies.Where(x => x.IsDeleted).ToList();
                                if (deleteCompanies != null && deleteCompanies.Count() > 0)
                                {
                                    await Instance.CompanyRepository.DeleteAllWithChildren(deleteCompanies);
                                    companies.RemoveAll(x => x.IsDeleted);
                                }

                                await Instance.CompanyRepository.Save(companies);
                            }
                            else
                            {
                                App.LoggingService.Debug("No User Company Received");
                            }

                            // Rebuilds a code-to-value map for ConfigurationManager;
                            // Dictionary.Add throws on a repeated code, and that exception reaches
                            // the general catch.
                            Dictionary<string, bool> permissions = new Dictionary<string, bool>();

                            if (_userDatabase.Permissions != null)
                            {
                                foreach (var item in _userDatabase?.Permissions)
                                {
                                    permissions.Add(item.code, item.value);
                                }

                                ConfigurationManager.Instance.Configuration.Permissions = permissions;
                            }
                            // The token is split on every '=', so tokenDetail[1] is the text
                            // between the first and second '='; it is used only in the
                            // different-user branch below. For example, "k=ACME&n=1" gives
                            // ["k","ACME&n","1"], and splitting "ACME&n" on '&' yields "ACME".
                            var tokenDetail = responseDetails.ResponseMessage.Body.User._Token.Split('=');
                            _configuration.Token = responseDetails.ResponseMessage.Body.User._Token.ToString();
                            _configuration.AppEndPoint = responseDetails.APPEndpoint.ToString();
                            _configuration.DefaultIndex = 10;
                            // An empty or missing sync period falls back to
                            // Constants.PeriodicSyncDefaultTime. Otherwise Convert.ToInt32 parses
                            // the text, and a non-numeric value throws FormatException into the
                            // general catch, which logs it and rethrows.
                            _configuration.PeriodicSyncTime = (string.IsNullOrEmpty(responseDetails?.ResponseMessage?.Body?.User?._MobileAppSyncPeriod)? Constants.PeriodicSyncDefaultTime :Convert.ToInt32( responseDetails?.ResponseMessage?.Body?.User?._MobileAppSyncPeriod));

                            _configuration.UserID = responseDetails.ResponseMessage.Body.User._UserId;
                            _configuration.UserIndex = 10;
                            _configuration.UserDetails = responseDetails.ResponseMessage.Body.User;
                            _configuration.CurrentUser = responseDetails.ResponseMessage.Body.User._Userfullname;
                            _configuration.LoginId = responseDetails.ResponseMessage.Body.User._UserName;

                            // These values are stored in Settings so the offline branch can
                            // rebuild the configuration from them on a later login without
                            // network.
                            Settings.Token = _configuration.Token;
                            Settings.PeriodicSyncTime = _configuration.PeriodicSyncTime;
                            Settings.AppEndPoint = _configuration.AppEndPoint;
                            Settings.Email = loginDetails.Email != string.Empty ? loginDetails.Email : user._Email;

                            // Settings keeps the username with its suffix, so the comparison and
                            // storage below use UserName plus UserNameSuffix, and the comparison
                            // ignores case.
                            string userNameWithSuffix = loginDetails.UserName + loginDetails.UserNameSuffix;

                            // The stored user ID is replaced only here, after the earlier
                            // comparison has decided whether to reset the tables.
                            Settings.UserID = _configuration.UserID;
                            // For the same user, company and location choices are restored from
                            // Settings. For a different user, the company comes from the token,
                            // the credentials are saved and those Settings values are rewritten.
                            if (Settings.Username.ToLower() == userNameWithSuffix.ToLower())
                            {
                                // GetCompanyDetails reads IsSameUser later to decide whether to
                                // choose a current company.
                                ConfigurationManager.Instance.Configuration.IsSameUser = true;
                                _configuration.CurrentCompany = Settings.CurrentCompany;
                                _configuration.CompanyID = Settings.CurrentCompanyID;
                                _configuration.DefaultLocation = Settings.CurrentLocation;
                                _configuration.DefaultLocationID = Settings.CurrentLocationID;
                                _configuration.ParentCompany = Settings.ParentCompany;
                                _configuration.OtherDefaultLocation = Settings.OtherLocationStore;
                                _configuration.InvLocIDs = Settings.InvLocIds;
                            }
                            else
                            {
                                ConfigurationManager.Instance.Configuration.IsSameUser = false;


                                // ParentCompany and CurrentCompany both receive the token segment
                                // before the first '&', as in the split example above.
                                ConfigurationManager.Instance.Configuration.ParentCompany = _configuration.CurrentCompany = tokenDetail[1].Split('&')[0].ToString();
                                Settings.Username = loginDetails.UserName + loginDetails.UserNameSuffix;
                                Settings.Password = loginDetails.Password;
                                _configuration.CompanyID = responseDetails.ResponseMessage.Body.User._CompanyId;
                                Settings.CurrentCompany = _configuration.CurrentCompany;
                                Settings.ParentCompany = ConfigurationManager.Instance.Configuration.ParentCompany;
                                Settings.Email = loginDetails.Email != string.Empty ? loginDetails.Email : user._Email;
                                Settings.UsernameWithFailedTran = loginDetails.UserName + loginDetails.UserNameSuffix;

                            }
                            Entity.TampConfigration.Instance.Cloan();
                            // Runs last so that it sees the user detail, permissions and
                            // notifications filled in above.
                            await SaveUserPermissions();
                        }
                        else
                        {
                            App.LoggingService.Debug($"UserLoginAsync() Failed to login");
                        }

                    }
                    else
                    {
                        App.LoggingService.Debug($"UserLoginAsync() Failed to login");
                    }

                }
                else
                {
                    // On the offline path, credentials are checked against the locally stored user
                    // and Settings instead of the server.
                    App.LoggingService.Debug($"UserLoginAsync() Not Connected to internet");
                    responseDetails = _utility.GetEmptyResponse();
                    // The local user row is looked up by name without the suffix, ignoring case,
                    // while the Settings check below uses the suffixed name.
                    var user = await _userRepo.Get(x => x.user_name.ToLower().Equals(loginDetails.UserName.ToLower()));
                    // A missing user or password becomes an empty string, so the comparison below
                    // does not dereference null.
                    var pass = string.IsNullOrEmpty(user?.password) ? "" : user?.password;
                    string userNameWithSuffix = loginDetails.UserName + loginDetails.UserNameSuffix;
                    // Both conditions must hold: the suffixed name equals the stored Settings
                    // username, and the password equals the stored one in an ordinal comparison.
                    // Offline login therefore succeeds only for the user whose name Settings last
                    // recorded.
                    if (Settings.Username.ToLower() == userNameWithSuffix.ToLower() && pass.Equals(loginDetails.Password))
                    {
                        if (user != null)
                        {
                            if (user.password.Equals(loginDetails.Password))
                            {
                                App.LoggingService.Debug("Offline user search : " + user.user_name);
                                // The stored row is converted to the response user type, so the
                                // rest of the app receives the same shape as after an online
                                // login.
                                var userInfo = _dAL2SALConverter.DAL2SALUserDetail(user);
                                _configuration.UserDetails = userInfo;
                                _configuration.CurrentUser = userInfo._Userfullname;
                                _configuration.LoginId = userInfo._UserName;
                                _configuration.DefaultIndex = 10;
                                _configuration.UserIndex = 10;
                                _configuration.CurrentCompany = Settings.CurrentCompany;
                                _configuration.DefaultLocation = Settings.CurrentLocation;
                                _configuration.DefaultLocationID = Settings.CurrentLocationID;
                                _configuration.OtherDefaultLocation = Settings.OtherLocationStore;
                                _configuration.InvLocIDs = Settings.InvLocIds;
                                _configuration.CompanyID = Settings.CurrentCompanyID;
                                _configuration.UserID = Settings.UserID;
                                _configuration.PeriodicSyncTime = Settings.PeriodicSyncTime;
                                // The empty response is made to look like a successful server
                                // reply, with status text "OK" and the local user in the body.
                                responseDetails.ResponseMessage.Body.User = userInfo;
                                responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                                ConfigurationManager.Instance.Configuration.AppEndPoint = Settings.AppEndPoint;
                                ConfigurationManager.Instance.Configuration.Token = Settings.Token;
                                ConfigurationManager.Instance.Configuration.ParentCompany = Settings.ParentCompany;
                                ConfigurationManager.Instance.Configuration.IsSameUser = true;
                                ConfigurationManager.Instance.Configuration.PeriodicSyncTime = Settings.PeriodicSyncTime;
                                Entity.TampConfigration.Instance.Cloan();
                                // Permissions and notifications are loaded from local storage
                                // through _utility instead of from a server response;
                                // UpdateNotifications receives null here.
                                await _utility.GetAllPermissions();
                                await _utility.UpdateNotifications(null);
                                
                                return responseDetails;
                            }
                            else
                            {
                                App.LoggingService.Debug("Offline user search : " + user);
                                // Signals failure with the InternalServerError status name on the
                                // empty response.
                                responseDetails.ResponseMessage.Status._Text = HttpStatusCode.InternalServerError.ToString();
                            }
                        }
                        else
                        {
                            App.LoggingService.Debug("Offline user search : " + user);
                            responseDetails.ResponseMessage.Status._Text = HttpStatusCode.InternalServerError.ToString();
                        }
                    }
                    else
                    {
                        App.LoggingService.Debug("Offline user search : " + user);
                        responseDetails.ResponseMessage.Status._Text = HttpStatusCode.InternalServerError.ToString();
                        // The status set just above is replaced by a custom error response that
                        // carries the invalid-credentials message.
                        responseDetails = GetCustomError("Invalid Username or Password.", "1212");
                    }

                }
            }
            catch (MPException ex)
            {
                // The MPException is shown to the user first, then replaced by a network-error
                // response whose code is the integer value of WSExceptions.MPException.
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(AppResources.NetworkError, ((int)Constants.WSExceptions.MPException).ToString());
            }
            catch (SQLiteException ex)
            {
                // Database errors are only logged here, and responseDetails keeps whatever it
                // held, which may be null.
                App.LoggingService.Info("Database exception in UserLoginAsync API : " + ex.Message);
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in UserLoginAsync API :" + ex.Message);
                // Any other exception is logged and rethrown to the caller.
                throw ex;
            }
            return responseDetails;
        }

        /// <summary>
        /// Function for Clearing Database
        /// </summary>
        /// <returns>Returns clearing database success</returns>
        async Task ClearDatabase()
        {
            // Deletes in this order: user data, companies, company-level data, then location-level
            // data.
            await DeleteUserLevelData();
            await DeleteCompaniesFromDB();
            await DeleteCompanyLevelData();
            await DeleteLocationLevelData();
        }

        /// <summary>
        /// Function for Saving User Permissions
        /// </summary>
        /// <returns></returns>
        async Task SaveUserPermissions()
        {
            // When this user name already exists locally, DeleteSyncDeltaData runs with the flags
            // false, false, true before the detail is saved again.
            if (await _userRepo.Get(x => x.user_name.Equals(_userDatabase.UserDetail.user_name)) != null)
            {
                await DeleteSyncDeltaData(false, false, true);
            }
            // Stops the shared stopwatch and logs the time since it was last started as the
            // database-clear time, then restarts it so each save below is timed on its own.
            _dbStopWatch.Stop();
            App.LoggingService.Debug(" ElapsedTime database cleared : " + _dbStopWatch.ElapsedMilliseconds);

            _dbStopWatch.Restart();

            await _userRepo.saveUserDetail(_userDatabase.UserDetail);

            _dbStopWatch.Stop();

            App.LoggingService.Debug(" ElapsedTime saveUserDetail : " + _dbStopWatch.ElapsedMilliseconds);

            // Permissions and notifications are saved only when set; the online login path always
            // sets both before calling this method.
            if (_userDatabase.Permissions != null)
            {
                App.LoggingService.Debug("Saving permissions");
                _dbStopWatch.Restart();
                await _permissionRepo.SavePermissions(_userDatabase.Permissions);
                _dbStopWatch.Stop();
                
                App.LoggingService.Debug(" ElapsedTime SavePermissions : " + _dbStopWatch.ElapsedMilliseconds);
            }

            if (_userDatabase.Notifications != null)
            {
                App.LoggingService.Debug("Saving Notifications");
                _dbStopWatch.Restart();
                await _notificationRepo.SaveNotifications(_userDatabase.Notifications);
                _dbStopWatch.Stop();
                App.LoggingService.Debug(" ElapsedTime SaveNotifications : " + _dbStopWatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Function for Getting User Login Sessions
        /// </summary>
        /// <returns>Returns user login sessions</returns>
        public async Task<Session> UserLoginSession()
        {
            return await _sessionRepository.GetUserInfoInDb();
        }

        /// <summary>
        /// Function for Updating Stock Location
        /// </summary>
        /// <param name="mnemonic">Stock Location Mnemonic</param>
        /// <returns>Returns login success or invalid mnemonic</returns>
        public async Task<int> UpdateStockLocation(string mnemonic)
        {
            return await _sessionRepository.UpdateStockLocation(mnemonic);
        }

        /// <summary>
        /// Function for Saving User Login Sessions
        /// </summary>
        /// <param name="session">User Login Session object</param>
        public async void UserLoginSaveSession(Session session)
        {
            await _sessionRepository.SaveUserInfoInDb(session);
        }

        /// <summary>
        /// Function for Deleting User Login Sessions
        /// </summary>
        /// <returns></returns>
        public async Task DeleteUserLoginSession()
        {
            await _sessionRepository.DeleteUserInfoInDb();
        }

        /// <summary>
        /// Function for User Active Sessions
        /// </summary>
        /// <returns>Returns active user sessions</returns>
        public async Task<List<ActiveSession>> UserLoginActiveSession()
        {
            return await _activeSessionRepository.GetActiveSessionInDb();
        }

        /// <summary>
        /// Function for Getting User Sessions
        /// </summary>
        /// <param name="token">User token</param>
        /// <returns>Returns user sessions</returns>
        public async Task<Session> GetSession(string token)
        {
            // Returns the session whose Token equals the given token exactly, as found by the
            // repository query.
            return await _sessionRepository.Get(x => x.Token == token);
        }

        /// <summary>
        /// Function for Saving User Active Sessions
        /// </summary>
        /// <param name="activeSession">User Active session object</param>
        /// <returns>Returns integer ID for saving active session status</returns>
        public async Task<int> UserSaveActiveSession(ActiveSession activeSession)
        {
            return await _activeSessionRepository.SaveActiveSessionInDb(activeSession);
        }

        /// <summary>
        /// Function for Deleting User Active Sessions
        /// </summary>
        /// <param name="activeSession">User Active session object</param>
        /// <returns>Returns integer ID for deletion of active session status</returns>
        public async Task<int> UserDeleteActiveSession(ActiveSession activeSession)
        {
            return await _activeSessionRepository.DeleteActiveSession(activeSession);
        }

        /// <summary>
		/// Function for Deleting all active session in db
		/// </summary>
        /// <returns></returns>
		public async Task UserDeleteAllActiveSession()
        {
            await _activeSessionRepository.DeleteAllActiveSession();
        }

        #endregion

        #region "User References"

        /// <summary>
        /// Function for Getting User Reference
        /// </summary>
        /// <returns>Returns user references</returns>
        public async Task GetReferences()
        {
            // Delegates to the singleton DataManager Instance rather than to this object.
            await Instance.GetReferenceDetails();
        }

        /// <summary>
        /// Function for Adding a Reference and its child references to the database list
        /// </summary>
        /// <param name="dbRefList">Database reference list</param>
        /// <param name="reference">Reference to add</param>
        private static void AddRefCodes(List<talrerio.im.Db_Entity.Reference> dbRefList, Entity.Ref reference)
        {
            // Name and value are copied directly. Mandatory is set only when _Mandatory parses
            // with bool.TryParse, which ignores case, so missing or other text leaves the field at
            // its default.
            var dbReference = new talrerio.im.Db_Entity.Reference { name = reference._Name, value = reference._Value };
            bool mandatory;
            if (bool.TryParse(reference._Mandatory, out mandatory))
            {
                dbReference.mandatory = mandatory;
            }
            // Reads the company current in Settings at call time, so every reference added in one
            // chain gets the same company.
            dbReference.company_mnemonic = Settings.CurrentCompany;
            dbRefList.Add(dbReference);
            // Recurses down the single ChildRef chain and appends each level after its parent; for
            // example, A with child B with child C adds A, B, C in that order.
            if (reference.ChildRef != null && reference.ChildRef.Ref != null)
            {
                AddRefCodes(dbRefList, reference.ChildRef.Ref);
            }
        }
        #endregion

        #region "Company"

        /// <summary>
        /// Function for Getting Company
        /// </summary>
        /// <returns>Returns list of companies</returns>
        public async Task<ResponseDetails> GetCompanyDetails(string companyMnemonic, string token, string appUrl)
        {
            ResponseDetails responseDetails = null;
            try
            {
                if (IsConnectedToIntrenet())
                {
                    var restClient = new Plugin.RestClient.RestClient<Companies>();
                    responseDetails = await restClient.GetCompanyDetails(companyMnemonic, token, appUrl);
                    // Success needs a non-null response whose status text is "OK"; anything else
                    // goes to the error branch.
                    if (responseDetails != null && responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                    {

                        var companies = responseDetails.ResponseMessage.Body.Companies;
                        if (companies != null)
                        {
                            // Each server company becomes a local row tagged with the logged-in
                            // user's name taken from _userDatabase.UserDetail, so login must have
                            // set that detail.
                            var _companies = new List<talrerio.im.Db_Entity.Company>();
                            foreach (var r in companies.Company)
                            {
                                var _company = new talrerio.im.Db_Entity.Company()
                                {
                                    name = r._Name,
                                    company_mnemonic = r._Mnemonic,
                                    user_name = _userDatabase.UserDetail.user_name
                                };
                                _companies.Add(_company);
                            }

                            _userDatabase.Companies = _companies;
                        }
                        else
                        {
                            App.LoggingService.Debug("Failed to get Companies");
                        }
                        
                        // When companies is null, the ?. chain yields null, and null is what
                        // _configuration.Companies receives.
                        var CompanyList = companies?.Company?.OrderBy(x => x._Name).ToList();
                        _configuration.Companies = CompanyList;

                        // For a new user, the current company is the one whose ID matches
                        // ParentCompanyId; if none matches, both the configuration and Settings
                        // receive null.
                        if (!ConfigurationManager.Instance.Configuration.IsSameUser)
                        {
                            ConfigurationManager.Instance.Configuration.CurrentCompany = Settings.CurrentCompany = CompanyList?.FirstOrDefault(c => c.ID == _configuration.ParentCompanyId)?._Mnemonic;
                        }
                        Entity.TampConfigration.Instance.Cloan();

                        return responseDetails;
                    }
                    else
                    {
                        // When the reply carries error details, the first detail's code and
                        // message are copied onto the top-level Error; an empty detail list leaves
                        // Error unchanged.
                        if (responseDetails != null && responseDetails.ResponseMessage != null && responseDetails.ResponseMessage.Error != null  && responseDetails.ResponseMessage.Error.ErrorDetails != null  && responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail!=null) {
                            if (responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.Count > 0)
                            {
                                var errorDetails = responseDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail[0];

                                responseDetails.ResponseMessage.Error._ErrorCode = errorDetails._ErrorCode;
                                responseDetails.ResponseMessage.Error._ErrorMsg = errorDetails._ErrorMsg;
                            }
                        }
                        else
                        {
                            // A null response is returned as null. Otherwise an Error is created
                            // if absent and filled with the code "101" and the AppResources
                            // generic message.
                            if (responseDetails == null) return null;
                            if (responseDetails.ResponseMessage.Error == null) responseDetails.ResponseMessage.Error = new Error();
                            responseDetails.ResponseMessage.Error._ErrorCode = "101";
                            responseDetails.ResponseMessage.Error._ErrorMsg = AppResources.MPSomethingWrongMessage;
                        }
                    
                    
                        return responseDetails;
                    }
                }
                else
                {
                    //Check Loacal DB
                    responseDetails = _utility.GetEmptyResponse();
                    // Offline, companies come from the local repository; any non-null result, even
                    // an empty list, is reported as OK with its count as the total-record text.
                    var companies = await _companyRepo.Get();
                    if (companies != null)
                    {
                        responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                        responseDetails.ResponseMessage.Status._TotalRecords = companies.Count.ToString();
                        responseDetails.ResponseMessage.Body.Companies = _dAL2SALConverter.DAL2SALCompanies(companies);
                        _configuration.Companies = responseDetails.ResponseMessage.Body.Companies.Company.OrderBy(x => x._Name).ToList();
                        return responseDetails;
                    }

                    // When the repository returns null, the empty response gets a blank Error and
                    // no body, and falls through to the final return.
                    responseDetails.ResponseMessage.Error = new Error();
                    responseDetails.ResponseMessage.Body = null;
                }
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(AppResources.NetworkError, ((int)Constants.WSExceptions.MPException).ToString());
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in GetCompanyDetails API : " + ex.Message);
                // Unlike UserLoginAsync, a database error here becomes a custom error response
                // with the DBException code instead of a bare log entry.
                responseDetails = GetCustomError(ex.Message, ((int)Constants.WSExceptions.DBException).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetCompanyDetails API:" + ex.Message);
                throw ex;
            }

            return responseDetails;
        }
        #endregion
    }
}
