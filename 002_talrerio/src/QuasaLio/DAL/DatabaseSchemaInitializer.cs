/*
 * Keeps a private reference to the shared TalreRioDatabase.Instance. The constructor does nothing,
 * so the field stays null until initializeDatabase assigns it.
 */
using QuasaLio.Database;
namespace QuasaLio.DAL
{
    #region
    public class DatabaseSchemaInitializer
    {
        #region Fields

        private TalreRioDatabase db;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="QuasaLio.DAL.DatabaseSchemaInitializer" /> class.
        /// </summary>
        public DatabaseSchemaInitializer()
        {

        }
        #endregion

        #region Methods
        public void initializeDatabase()
        {
            db = TalreRioDatabase.Instance;
        }
        #endregion
    }

    #endregion
}
