using System;
using System.Collections.Generic;
using talrerio.im.Db_Entity;
using System.Linq;
using talrerio.im.Utility;
using talrerio.im.Helpers;
using static talrerio.im.Utility.Constants;

namespace talrerio.im.Entity
{
    /// <summary>
    /// Configration class contains all the Values of the loggedIn User 
    /// </summary>
    /// <property name="CurrentCompany">Gets Current selected company Name </property>
    /// <property name="InvLocIDs">Gets all the LocationIds seperated by comma</property>
    public class Configuration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:talrerio.im.Entity.Configuration"/> class.
        /// </summary>
        public Configuration()
        {
            // Every list, UDF set and batch starts non-null so a fresh configuration can be read
            // before any server data arrives.
            LocationList = new List<Loc>();
            AllLocationsList = new List<Loc>();
            OtherLocationList = new List<Loc>();
            SyncedLocationList = new List<Loc>();
            ReferenceLevel = new List<Ref>();
            IssueUdfDetails = new UDFs();
            ReturnUdfDetails = new UDFs();
            CreateTransferUdfDetails = new UDFs();
            TransferUdfDetails = new UDFs();
            TransferRecieveUdfDetails = new UDFs();
            RestockRecieveUdfDetails = new UDFs();
            DestockUdfDetails = new UDFs();
            SupplementalRestockUdfDetails = new UDFs();
            CycleCountUdfDetails = new UDFs();
            BatchItems = new BatchItems();
            currentFailedTransactionWithDetail = new FailedTransactionWithDetails();
            // Delta sync starts as Manual, the same value Reset restores.
            deltaSyncType = DeltaSyncType.Manual;
        }
        /// <summary>
        /// Gets the name of Parent  Company
        /// </summary>

        /// <value>The name of the parent  company.</value>
        public String ParentCompany { get; set; }
        /// <summary>
        /// Gets the GUid of Parent Company
        /// </summary>

        /// <value>The identifier of the parent company.</value>
        public Guid ParentCompanyId { get; set; }

        /// <summary>
        /// Gets or sets the name of the current company.
        /// </summary>
        /// <value>The name of the current company.</value>
        public String CurrentCompany { get; set; }
        /// <summary>
        /// Gets the Currently selected Company ID.
        /// </summary>
        /// <value>The Gui of the sync company.</value>
        public Guid SyncCompanyID { get; set; }
        /// <summary>
        /// Gets or sets the sync location identifier.
        /// </summary>
        /// <value>The sync location identifier.</value>
        public Guid SyncLocationID { get; set; }
        /// <summary>
        /// Gets the User token.
        /// </summary>
        /// <value>The token.</value>
        public String Token { get; set; }
        /// <summary>
        /// Gets or sets the App endpoint.
        /// </summary>
        /// <value>The application endpoint.</value>
        public String AppEndPoint { get; set; }
        /// <summary>
        /// Gets or sets the default index.
        /// </summary>
        /// <value>The default index.</value>
        public Nullable<int> DefaultIndex { get; set; }
        /// <summary>
        /// Gets or sets the Company ID.
        /// </summary>
        /// <value>The company identifier.</value>
        public Guid CompanyID { get; set; }

        /// <summary>
        /// Zero after Reset; the unit is not set here.
        /// </summary>
        public int PeriodicSyncTime { get; set; }
        /// <summary>
        /// Gets or sets the Login User ID.
        /// </summary>
        /// <value>The user identifier.</value>
        public Guid UserID { get; set; }
        /// <summary>
        /// Gets the default location identifier.
        /// </summary>
        /// <value>The default location identifier.</value>
        public Nullable<Guid> DefaultLocationID { get; set; }

        /// <summary>
        /// Gets or sets the inventory location i ds.
        /// </summary>
        /// <value>The inventory location i ds.</value>
        public String InvLocIDs { get; set; }

        /// <summary>
        /// Gets or sets the new inventory location i ds.
        /// </summary>
        /// <value>The new inventory location i ds.</value>
        public String newInvLocIDs { get; set; }

        /// <summary>
        /// Gets the name of the default location.
        /// </summary>
        /// <value>The name of the default location.</value>
        public String DefaultLocation { get; set; }
        /// <summary>
        /// Gets or sets the name of the other default location.
        /// </summary>
        /// <value>The name of the other default location.</value>
        public String OtherDefaultLocation { get; set; }

        /// <summary>
        /// Category filter of the item list: quoted category ids joined by commas, e.g. "'id1','id2'".
        /// </summary>
        public String SelectedCategory { get; set; }
        /// <summary>
        /// Names of the categories left out of the category tree.
        /// </summary>
        public List<String> HiddenCategoreis { get; set; } = new List<String>();
        /// <summary>
        /// When true, category counts leave out items with no stock; unset counts them.
        /// </summary>
        public bool? HideOutstockItems { get; set; }
        /// <summary>
        /// Locations picked on the transfer requisition page; category counts of a transfer use them.
        /// </summary>
        public Loc TransferRequisitionSourceLocation { get; set; }
        public Loc TransferRequisitionDestinationLocation { get; set; }
        /// <summary>
        /// Bins of the default location last read back after a receive.
        /// </summary>
        public List<Bin> SelectedInventoryBins { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta sync.
        /// </summary>
        /// <value>The type of the delta sync.</value>
        public DeltaSyncType deltaSyncType { get; set; }
        /// <summary>
        /// Gets or sets the location list.
        /// </summary>
        /// <value>The location list.</value>
        public List<Loc> LocationList { get; set; }
        /// <summary>
        /// List of all Locations which includes Company &amp; Non Company LOactions
        /// </summary>
        /// <value>The locations list.</value>
        public List<Loc> AllLocationsList { get; set; }
        /// <summary>
        /// Gets or sets the non company location list.
        /// </summary>
        /// <value>The non company location list.</value>
        public List<Loc> OtherLocationList { get; set; }
        /// <summary>
        /// Gets or sets the synced location list.
        /// </summary>
        /// <value>The synced location list.</value>
        public List<Loc> SyncedLocationList { get; set; }
        /// <summary>
        /// References having Reason codes ,Request types and Transfer codes
        /// </summary>
        /// <value>The reference details.</value>
        public References RefrenceDetails { get; set; }
        /// <summary>
        /// Gets or sets the companies.
        /// </summary>
        /// <value>The companies.</value>
        public List<Company> Companies { get; set; }
        /// <summary>
        /// Issue UDFs
        /// </summary>
        /// <value>The issue UDF details.</value>
        public UDFs IssueUdfDetails { get; set; }
        /// <summary>
        /// Return UDFs
        /// </summary>
        /// <value>The return UDF details.</value>
        public UDFs ReturnUdfDetails { get; set; }

        public UDFs CreateTransferUdfDetails { get; set; }

        public UDFs TransferUdfDetails { get; set; }

        public UDFs TransferRecieveUdfDetails { get; set; }
        public UDFs RestockRecieveUdfDetails { get; set; }
        public UDFs DestockUdfDetails { get; set; }
        public UDFs SupplementalRestockUdfDetails { get; set; }
        public UDFs CycleCountUdfDetails { get; set; }
        /// <summary>
        /// Checking weather the udf is required or not
        /// </summary>
        /// <returns><c>true</c>, if UDF required was ised, <c>false</c> otherwise.</returns>
        /// <param name="udf">UDF.</param>
        public bool IsUDFRequired(List<UDF> udf)
        {
            // A field counts as required only when _IsReq parses as a boolean true, so null, empty
            // or text like "yes" counts as not required. An empty list returns false; a null list
            // throws.
            return udf.Any((u) => { bool isReq; return Boolean.TryParse(u._IsReq, out isReq) && isReq; });
        }
        /// <summary>
        /// Gets or sets the user details which includes privilages,locations,transaction types,Notifications
        /// </summary>
        /// <value>The user details.</value>
        public User UserDetails { get; set; }
        /// <summary>
        /// Gets the current user.
        /// </summary>
        /// <value>The current user.</value>
        public String CurrentUser { get; set; }
        /// <summary>
        /// Gets or sets the login identifier.
        /// </summary>
        /// <value>The login identifier.</value>
        public String LoginId { get; set; }
        /// <summary>
        /// Gets or sets the user index.
        /// </summary>
        /// <value>The user index.</value>
        public Nullable<int> UserIndex { get; set; }
        /// <summary>
        /// Gets or sets the reference level.
        /// </summary>
        /// <value>The reference level.</value>
        public List<Ref> ReferenceLevel { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:talrerio.im.Entity.Configuration"/> remember me.
        /// </summary>
        /// <value><c>true</c> if remember me; otherwise, <c>false</c>.</value>
        public Boolean RememberMe { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is setting.
        /// </summary>
        /// <value><c>true</c> if this instance is setting; otherwise, <c>false</c>.</value>
        public Boolean IsSetting { get; set; }
        /// <summary>
        /// Gets or sets the type of the transaction.
        /// </summary>
        /// <value>The type of the transaction.</value>
        public TransactionType TransactionType { get; set; }
        /// <summary>
        /// Gets or sets the batch items.
        /// </summary>
        /// <value>The batch items.</value>
        public BatchItems BatchItems { get; set; }
        /// <summary>
        /// Set a Dictionary based on privilages 
        /// </summary>
        /// <value>The permissions.</value>
        public Dictionary<string, bool> Permissions { get; set; }

        /// <summary>
        /// Created non-null by the constructor but set to null by Reset.
        /// </summary>
        public FailedTransactionWithDetails currentFailedTransactionWithDetail { get; set; }

        public bool IsSameUser { get; set; }

        public int FailedTransactionsCount { get; set; }
    // For Login 

        /// <summary>
        /// Gets or sets a value indicating whether this instance is user logged in.
        /// </summary>
        /// <value><c>true</c> if this instance is user logged in; otherwise, <c>false</c>.</value>
        public bool IsUserLoggedIn { get; set; }
        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName { get; set; }
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password { get; set; }
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        public string Email { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is remember me.
        /// </summary>
        /// <value><c>true</c> if this instance is remember me; otherwise, <c>false</c>.</value>
        public bool isRememberMe { get; set; }
        /// <summary>
        /// Gets or sets the notification settings.
        /// </summary>
        /// <value>The notification settings.</value>
        public Dictionary<string, bool> Notifications { get; set; }
        /// <summary>
        /// Gets or sets the enviroment.
        /// </summary>
        /// <value>The enviroment.</value>
        public string Enviroment { get; set; }

        /// <summary>
        /// Resets the selected data on logout
        /// </summary>
        public void Reset()
        {
            // Reset nulls most lists instead of emptying them, so code that runs after logout must
            // handle null where the constructor gave empty lists.
            CurrentCompany = "";
            Token = "";
            AppEndPoint = "";
            // DefaultIndex and UserIndex become 0, not null, although both are nullable.
            DefaultIndex =0;
            DefaultLocation = "";
            InvLocIDs = "";
            OtherDefaultLocation = "";
            // AllLocationsList, TransferUdfDetails, CreateTransferUdfDetails,
            // TransferRecieveUdfDetails, RestockRecieveUdfDetails, SyncedLocationID,
            // SyncCompanyID, ParentCompanyId, newInvLocIDs, Email and Enviroment are not cleared
            // here and keep their values through Reset.
            LocationList = null;
            RefrenceDetails = null;
            Companies = null;
            SyncedLocationList = null;
            OtherLocationList = null;
            IssueUdfDetails = null;
            ReturnUdfDetails = null;
            UserDetails = null;
            CurrentUser = "";
            LoginId = "";
            UserIndex = 0;
            ReferenceLevel = null;
            RememberMe = false;
            IsSetting = false;
            TransactionType = TransactionType.None;
            BatchItems = null;
            Permissions = null;
            currentFailedTransactionWithDetail = null;
            IsSameUser = false;
            FailedTransactionsCount = 0;
            ParentCompany = "";
            IsUserLoggedIn = false;
            UserName = "";
            Password = "";
            isRememberMe = false;
            CompanyID = Guid.Empty;
            UserID = Guid.Empty;
            // Sets the nullable to no value, the same as null.
            DefaultLocationID = new Nullable<Guid>();
            Notifications = null;
            deltaSyncType = DeltaSyncType.Manual;
            DestockUdfDetails = null;
            SupplementalRestockUdfDetails = null;
            CycleCountUdfDetails = null;
            PeriodicSyncTime = 0;
        }

        /// <summary>
        /// A shallow copy: lists, dictionaries, UDF sets and other objects are shared with the
        /// source, so changing their contents through one copy shows in the other. Only reassigning
        /// a property separates them.
        /// </summary>
        public Configuration Clone()
        {
            // Parent company ID, sync IDs, new location IDs, email and environment are not copied
            // and keep their defaults in the clone.
            return new Configuration
            {
                CurrentCompany = this.CurrentCompany,
                CompanyID = this.CompanyID,
                UserID = this.UserID,
                DefaultLocationID = this.DefaultLocationID,
                Token = this.Token,
                AppEndPoint = this.AppEndPoint,
                DefaultIndex = this.DefaultIndex,
                DefaultLocation = this.DefaultLocation,
                InvLocIDs = this.InvLocIDs,
                OtherDefaultLocation = this.OtherDefaultLocation,
                LocationList = this.LocationList,
                AllLocationsList = this.AllLocationsList,
                OtherLocationList = this.OtherLocationList,
                SyncedLocationList = this.SyncedLocationList,
                RefrenceDetails = this.RefrenceDetails,
                Companies = this.Companies,
                IssueUdfDetails = this.IssueUdfDetails,
                ReturnUdfDetails = this.ReturnUdfDetails,
                UserDetails = this.UserDetails,
                CurrentUser = this.CurrentUser,
                LoginId = this.LoginId,
                UserIndex = this.UserIndex,
                ReferenceLevel = this.ReferenceLevel,
                RememberMe = this.RememberMe,
                IsSetting = this.IsSetting,
                TransactionType = this.TransactionType,
                BatchItems = this.BatchItems,
                Permissions = this.Permissions,
                currentFailedTransactionWithDetail = this.currentFailedTransactionWithDetail,
                IsSameUser = this.IsSameUser,
                FailedTransactionsCount = this.FailedTransactionsCount,
                IsUserLoggedIn = this.IsUserLoggedIn,
                UserName = this.UserName,
                Password = this.Password,
                isRememberMe = this.isRememberMe,
                ParentCompany = this.ParentCompany,
                Notifications = this.Notifications,
                deltaSyncType = this.deltaSyncType,
                TransferUdfDetails = this.TransferUdfDetails,
                CreateTransferUdfDetails = this.CreateTransferUdfDetails,
                TransferRecieveUdfDetails = this.TransferRecieveUdfDetails,
                DestockUdfDetails = this.DestockUdfDetails,
                SupplementalRestockUdfDetails = this.SupplementalRestockUdfDetails,
                CycleCountUdfDetails = this.CycleCountUdfDetails,
                RestockRecieveUdfDetails = this.RestockRecieveUdfDetails,
                PeriodicSyncTime=this.PeriodicSyncTime
                
            };
        }
    }
    /// <summary>
    /// Holds one process-wide copy of the configuration, taken by Cloan.
    /// </summary>
    public class TampConfigration
    {
        /// <summary>
        /// Created lazily on first access to Instance.
        /// </summary>
        private static TampConfigration _instance = null;
        /// <summary>
        /// A public mutable field that stays null until Cloan is called.
        /// </summary>
        public Configuration configration;

        // An object to hold the lock value
        private static readonly object padlock = new object();
        public static TampConfigration Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists.
                // The inner check stops two threads that both passed the outer check from each
                // creating an instance.
                if (_instance == null)
                {
                    lock (padlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new TampConfigration();
                        }
                    }
                }
                return _instance;
            }
        }

        public void Cloan()
        {
            // Replaces the stored copy with a shallow clone of the current configuration. Nested
            // lists and objects stay shared with ConfigurationManager's configuration.
            Instance.configration = ConfigurationManager.Instance.Configuration.Clone();
        }
    }
}
