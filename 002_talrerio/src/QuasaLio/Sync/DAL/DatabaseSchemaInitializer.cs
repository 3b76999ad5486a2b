/*
 * Holds the shared TalreRioDatabase instance, which it fetches only when initializeDatabase is
 * called; the constructor does nothing.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using SQLiteNetExtensionsAsync.Extensions;
using QuasaLio.Database;

namespace QuasaLio.Sync.DAL
{
    public class DatabaseSchemaInitializer
    {
        private TalreRioDatabase db;

        public DatabaseSchemaInitializer()
        {

        }

        public void initializeDatabase()
        {

            db = TalreRioDatabase.Instance;

        }
    }
}
