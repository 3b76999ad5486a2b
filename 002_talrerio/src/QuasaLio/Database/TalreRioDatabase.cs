/*
 * Opens the app's SQLite database through one lazily created shared instance, and defines how its
 * tables, views and indexes are created, dropped or emptied. The first read of Instance runs the
 * constructor, which calls GetConnection: it takes the file path from the platform IFileHelper
 * service and opens an async connection. On the first launch of a new app version, it stops
 * periodic sync, clears settings and drops the tables. It then creates the tables, two views and
 * the indexes before returning the connection. ResetTables clears rows but keeps the schema. Both
 * the DeltaEntities aliases and the same-named Db_Entity types go through every create, drop and
 * delete step.
 */
using System;
using System.Diagnostics;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DataLayer;
using talrerio.im.Db_Entity;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using talrerio.im.Helpers;
using QuasaLio.BusinessLayer.Helpers;
using Company = QuasaLio.BusinessLayer.Entity.DeltaEntities.Company;
using Reference = QuasaLio.BusinessLayer.Entity.DeltaEntities.Reference;
using Udf = QuasaLio.BusinessLayer.Entity.DeltaEntities.Udf;
using Location = QuasaLio.BusinessLayer.Entity.DeltaEntities.Location;
using ComponentItem = QuasaLio.BusinessLayer.Entity.DeltaEntities.ComponentItem;
using Supplier = QuasaLio.BusinessLayer.Entity.DeltaEntities.Supplier;
using ItemAlias = QuasaLio.BusinessLayer.Entity.DeltaEntities.ItemAlias;
using Inventory = QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory;
using InventoryBin = QuasaLio.BusinessLayer.Entity.DeltaEntities.InventoryBin;
using ItemAttachments = QuasaLio.BusinessLayer.Entity.DeltaEntities.ItemAttachments;

namespace QuasaLio.Database
{
    /// <summary>
    /// Sealed, with a private constructor, so Instance is the only way to obtain an object and its
    /// database connection.
    /// </summary>
    public sealed class TalreRioDatabase
    {
        #region Initialization 

        static object locker = new object();

        //--for singleton implementation 
        private static TalreRioDatabase instance = null;
        /// <summary>
        /// Lock object that serializes the first construction in Instance, so concurrent first
        /// callers cannot build two connections.
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// The database path
        /// </summary>
        public string DatabasePath { get; set; }

        //--for database 
        public SQLiteAsyncConnection database;

        //--constructor for singleton TalreRioDatabase
        TalreRioDatabase()
        {
            // Construction does all schema work synchronously. The first read of Instance blocks
            // until the tables, views and index statements have been issued.
            database = GetConnection();
        }

        //--singleton property instance of TalreRioDatabase
        public static TalreRioDatabase Instance
        {
            get
            {
                // First check without the lock keeps later reads cheap once the instance exists.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        // Second check inside the lock: a thread that waited on padlock while
                        // another built the instance sees it is no longer null and does not build
                        // another.
                        if (instance == null)
                        {
                            instance = new TalreRioDatabase();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Inilializes the database
        /// </summary>
        /// <returns>The connection.</returns>
        SQLiteAsyncConnection GetConnection()
        {
            // DatabasePath is set here as a side effect of opening the connection, so it is only
            // filled in after Instance has been read once.
            DatabasePath = DependencyService.Get<IFileHelper>().ReadDatabaseFile();
            // The second argument is sqlite-net's storeDateTimeAsTicks flag, so DateTime columns
            // are stored as tick counts rather than text.
            var asyncConnection = new SQLiteAsyncConnection(DatabasePath, true);

            // Runs before CreateTables so that, on the first launch of a new app version, the old
            // tables are dropped and then rebuilt from the current entity classes. The tables and
            // views exist before the connection is handed out; the creation runs off this thread
            // so that its awaits do not need a thread that is blocked here.
            InitiateFirstLaunchForCurrentVersion(asyncConnection);
            // Wait blocks until every awaited CreateTables step finishes. A failure there surfaces
            // from Wait as an AggregateException and stops the constructor, leaving instance null.
            System.Threading.Tasks.Task.Run(() => CreateTables(asyncConnection)).Wait();
            return asyncConnection;
        }




        /// <summary>
        /// Creates the session tables.
        /// </summary>
        private async System.Threading.Tasks.Task CommonTables(SQLiteAsyncConnection db)
        {
            // The session tables are created first, ahead of the rest of the schema in
            // CreateTables.
            await db.CreateTableAsync<ActiveSession>();
            await db.CreateTableAsync<Session>();
        }

        public void InitiateFirstLaunchForCurrentVersion(SQLiteAsyncConnection db)
        {
            // Drops happen only once per installed version. Later launches of the same version
            // keep their data and only run the create steps, which leave existing tables in place.
            if (VersionTracking.IsFirstLaunchForCurrentVersion)
            {
                // Periodic sync is stopped and settings are cleared before the drop. Sync
                // therefore does not run against tables being removed, and settings tied to the
                // old data are not carried over.
                DependencyService.Get<IPeriodicSync>().StopPeriodicSync();
                talrerio.im.Helpers.Settings.ClearEverything();
                // DeleteTables contains no await, so its body runs to completion synchronously
                // here. Every drop has finished before GetConnection moves on to CreateTables.
                DeleteTables(db);
            }
        }

        /// <summary>
        /// Creating Tables
        /// </summary>
        public async System.Threading.Tasks.Task CreateTables(SQLiteAsyncConnection db)
        {
            // Each table must exist before later steps such as the views and indexes refer to it,
            // which is why the creates are awaited one by one in this order.
            await CommonTables(db);
            await db.CreateTableAsync<Setting>();
            await db.CreateTableAsync<Users>();
            await db.CreateTableAsync<UserDetail>();
            await db.CreateTableAsync<Permission>();
            await db.CreateTableAsync<Notification>();
            await db.CreateTableAsync<Company>();
            await db.CreateTableAsync<Reference>();
            await db.CreateTableAsync<ReferenceValues>();
            await db.CreateTableAsync<Udf>();
            await db.CreateTableAsync<Location>();
            await db.CreateTableAsync<UserList>();
            await db.CreateTableAsync<ComponentItem>();
            await db.CreateTableAsync<Supplier>();
            await db.CreateTableAsync<ItemAlias>();
            await db.CreateTableAsync<Inventory>();
            await db.CreateTableAsync<Kit>();
            await db.CreateTableAsync<KitComponent>();
            await db.CreateTableAsync<InventoryBin>();
            await db.CreateTableAsync<OfflineBundleComponent>();
            await db.CreateTableAsync<OfflineTransaction>();
            await db.CreateTableAsync<FailedTransaction>();
            await db.CreateTableAsync<CodeType>();
            await db.CreateTableAsync<CodeTypeSystem>();
            await db.CreateTableAsync<FailTransactionReason>();
            await db.CreateTableAsync<OfflineReferences>();
            await db.CreateTableAsync<OfflineUdf>();
            await db.CreateTableAsync<RestockRequisition>();
            await db.CreateTableAsync<RestockRequisitionLine>();
            await db.CreateTableAsync<TransferRequistion >();
            await db.CreateTableAsync<TransferRequisitionLine>();
            await db.CreateTableAsync<OfflineLine>();
            await db.CreateTableAsync<TransactionDetail>();
            await db.CreateTableAsync<ItemAttachments>();
            await db.CreateTableAsync<KitAttachments>();
            await db.CreateTableAsync<KitInventory>();
            // The Db_Entity types with the same names as the DeltaEntities aliases above are
            // created as well. Any change to the entity list has to be mirrored in DeleteTables
            // and ResetTables.
            await db.CreateTableAsync<talrerio.im.Db_Entity.Company>();
            await db.CreateTableAsync<talrerio.im.Db_Entity.Reference>();
            await db.CreateTableAsync<talrerio.im.Db_Entity.Udf>();
            await db.CreateTableAsync<talrerio.im.Db_Entity.Location>();
            await db.CreateTableAsync<talrerio.im.Db_Entity.ComponentItem>();
            await db.CreateTableAsync<talrerio.im.Db_Entity.Supplier>();
            await db.CreateTableAsync<talrerio.im.Db_Entity.ItemAlias>();
            await db.CreateTableAsync<talrerio.im.Db_Entity.Inventory>();
            await db.CreateTableAsync<talrerio.im.Db_Entity.InventoryBin>();
            await db.CreateTableAsync<talrerio.im.Db_Entity.ItemAttachments>();
            // Views are defined by SQL text in SqlQueries and run after all tables exist, so the
            // tables they read are already present.
            await db.ExecuteAsync(SqlQueries.V_GetAllInventoryItems);

            await db.ExecuteAsync(SqlQueries.V_GetAllCatalog);

            // CreateIndexes returns void and is not awaited. The task from CreateTables can
            // complete before the index statements finish, and index errors are logged inside
            // CreateIndexes rather than reaching the Wait in GetConnection.
            CreateIndexes(db);



        }

        // Deleting Tables
        public async void DeleteTables(SQLiteAsyncConnection db)
        {
            // A failing drop throws from Wait and skips every drop after it. The exception is
            // written to debug output and not rethrown, so CreateTables still runs afterwards.
            try
            {
                #region common
                // Each Wait finishes one drop before the next begins. The order matches
                // CreateTables, and the two views are not dropped here.
                db.DropTableAsync<ActiveSession>().Wait();
                db.DropTableAsync<Session>().Wait();
                db.DropTableAsync<Setting>().Wait();
                db.DropTableAsync<Users>().Wait();
                db.DropTableAsync<UserDetail>().Wait();
                db.DropTableAsync<Permission>().Wait();
                db.DropTableAsync<Notification>().Wait();
                db.DropTableAsync<Company>().Wait();
                db.DropTableAsync<Reference>().Wait();
                db.DropTableAsync<ReferenceValues>().Wait();
                db.DropTableAsync<Udf>().Wait();

                db.DropTableAsync<Location>().Wait();
                db.DropTableAsync<UserList>().Wait();
                db.DropTableAsync<ComponentItem>().Wait();

                db.DropTableAsync<Supplier>().Wait();

                db.DropTableAsync<ItemAlias>().Wait();
                db.DropTableAsync<Inventory>().Wait();
                db.DropTableAsync<Kit>().Wait();
                db.DropTableAsync<KitComponent>().Wait();
                db.DropTableAsync<InventoryBin>().Wait();


                db.DropTableAsync<OfflineBundleComponent>().Wait();
                db.DropTableAsync<OfflineTransaction>().Wait();
                db.DropTableAsync<FailedTransaction>().Wait();
                db.DropTableAsync<CodeType>().Wait();
                db.DropTableAsync<CodeTypeSystem>().Wait();
                db.DropTableAsync<FailTransactionReason>().Wait();
                db.DropTableAsync<OfflineReferences>().Wait();
                db.DropTableAsync<OfflineUdf>().Wait();

                db.DropTableAsync<RestockRequisition>().Wait();
                db.DropTableAsync<RestockRequisitionLine>().Wait();

                db.DropTableAsync<TransferRequistion>().Wait();
                db.DropTableAsync<TransferRequisitionLine>().Wait();

                db.DropTableAsync<OfflineLine>().Wait();
                db.DropTableAsync<TransactionDetail>().Wait();
                db.DropTableAsync<ItemAttachments>().Wait();
                db.DropTableAsync<KitAttachments>().Wait();
                db.DropTableAsync<KitInventory>().Wait();
                // The Db_Entity tables are dropped as well, keeping this list aligned with the one
                // in CreateTables.
                db.DropTableAsync<talrerio.im.Db_Entity.Company>().Wait();
                db.DropTableAsync<talrerio.im.Db_Entity.Reference>().Wait();
                db.DropTableAsync<talrerio.im.Db_Entity.Udf>().Wait();
                db.DropTableAsync<talrerio.im.Db_Entity.Location>().Wait();
                db.DropTableAsync<talrerio.im.Db_Entity.ComponentItem>().Wait();
                db.DropTableAsync<talrerio.im.Db_Entity.Supplier>().Wait();
                db.DropTableAsync<talrerio.im.Db_Entity.ItemAlias>().Wait();
                db.DropTableAsync<talrerio.im.Db_Entity.Inventory>().Wait();
                db.DropTableAsync<talrerio.im.Db_Entity.InventoryBin>().Wait();
                db.DropTableAsync<talrerio.im.Db_Entity.ItemAttachments>().Wait();

                #endregion
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

        }






        /// <summary>
        /// Empties the tables without dropping them, so the schema, views and indexes stay in
        /// place. ActiveSession and Session are not in this list, so their rows are kept.
        /// </summary>
        public async System.Threading.Tasks.Task ResetTables(SQLiteAsyncConnection db)
        {
            // The first delete that fails ends the method. Tables later in the list keep their
            // rows, and the error is only written to debug output.
            try
            {

                #region Comman
                // Each delete is awaited before the next starts, so the tables are cleared one at
                // a time in this order.
                await db.DeleteAllAsync<Setting>();
                await db.DeleteAllAsync<Users>();
                await db.DeleteAllAsync<UserDetail>();
                await db.DeleteAllAsync<Permission>();
                await db.DeleteAllAsync<Notification>();
                await db.DeleteAllAsync<Company>();
                await db.DeleteAllAsync<Reference>();
                await db.DeleteAllAsync<ReferenceValues>();
                await db.DeleteAllAsync<Udf>();

                await db.DeleteAllAsync<Location>();
                await db.DeleteAllAsync<UserList>();
                await db.DeleteAllAsync<ComponentItem>();

                await db.DeleteAllAsync<Supplier>();

                await db.DeleteAllAsync<ItemAlias>();
                await db.DeleteAllAsync<Inventory>();
                await db.DeleteAllAsync<Kit>();
                await db.DeleteAllAsync<KitComponent>();
                await db.DeleteAllAsync<InventoryBin>();


                await db.DeleteAllAsync<OfflineBundleComponent>();
                await db.DeleteAllAsync<OfflineTransaction>();
                await db.DeleteAllAsync<FailedTransaction>();
                await db.DeleteAllAsync<FailTransactionReason>();
                await db.DeleteAllAsync<OfflineReferences>();
                await db.DeleteAllAsync<OfflineUdf>();

                await db.DeleteAllAsync<RestockRequisition>();
                await db.DeleteAllAsync<RestockRequisitionLine>();

                await db.DeleteAllAsync<TransferRequistion>();
                await db.DeleteAllAsync<TransferRequisitionLine>();

                await db.DeleteAllAsync<OfflineLine>();
                await db.DeleteAllAsync<TransactionDetail>();

                await db.DeleteAllAsync<ItemAttachments>();
                await db.DeleteAllAsync<CodeType>();
                await db.DeleteAllAsync<CodeTypeSystem>();
                await db.DeleteAllAsync<KitAttachments>();
                await db.DeleteAllAsync<KitInventory>();
                // The Db_Entity tables are cleared too, matching the set built by CreateTables.
                await db.DeleteAllAsync<talrerio.im.Db_Entity.Company>();
                await db.DeleteAllAsync<talrerio.im.Db_Entity.Reference>();
                await db.DeleteAllAsync<talrerio.im.Db_Entity.Udf>();
                await db.DeleteAllAsync<talrerio.im.Db_Entity.Location>();
                await db.DeleteAllAsync<talrerio.im.Db_Entity.ComponentItem>();
                await db.DeleteAllAsync<talrerio.im.Db_Entity.Supplier>();
                await db.DeleteAllAsync<talrerio.im.Db_Entity.ItemAlias>();
                await db.DeleteAllAsync<talrerio.im.Db_Entity.Inventory>();
                await db.DeleteAllAsync<talrerio.im.Db_Entity.InventoryBin>();
                await db.DeleteAllAsync<talrerio.im.Db_Entity.ItemAttachments>();
                #endregion

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }


        /// <summary>
        /// Runs on every launch after CreateTables. Because each statement uses IF NOT EXISTS, a
        /// database that already has these indexes is left unchanged.
        /// </summary>
        public async void CreateIndexes(SQLiteAsyncConnection db)
        {
            // One failing statement skips the remaining index statements, and the error is only
            // logged.
            try
            {
                #region Comman

                // The index names are fixed strings, so renaming an index here creates a new one
                // beside the old rather than replacing it.
                await db.ExecuteAsync("CREATE INDEX If Not EXISTS codetypesystem_idx_id ON CodeTypeSystem(ID);");

                await db.ExecuteAsync("CREATE INDEX If Not EXISTS company_idx_id ON Company(ID);");

                await db.ExecuteAsync("CREATE INDEX If Not EXISTS componentitem_idx_id ON ComponentItem(ID);");

                await db.ExecuteAsync("CREATE INDEX If Not EXISTS inventory_idx_inventorylocationid ON Inventory(InventoryLocationID);");

                // Composite index with DeleteDate first, usable for lookups filtering on
                // DeleteDate alone or on DeleteDate together with ID.
                await db.ExecuteAsync("CREATE INDEX If Not EXISTS kit_idx_deletedate_id ON Kit(DeleteDate, ID);");

                // Same pattern: usable for filters on DeleteDate, or on DeleteDate with
                // InventoryLocationID.
                await db.ExecuteAsync("CREATE INDEX If Not EXISTS kitinventory_idx_deletedate_inventorylocati ON KitInventory(DeleteDate, InventoryLocationID);");

                // Usable for filters on IsDeleted alone or on IsDeleted with Restricted, but not
                // for a filter on Restricted alone.
                await db.ExecuteAsync("CREATE INDEX If Not EXISTS location_idx_isdeleted_restricted ON Location(IsDeleted, Restricted);");

                #endregion
            }
            catch (Exception ex)
            {
                // Index failures end here and are not passed back to CreateTables.
                Debug.WriteLine(ex.ToString());
            }
        }

        #endregion
    }
}
