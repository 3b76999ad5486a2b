/*
 * Holds the app's single in-memory Configuration behind a lazily created, lock-guarded singleton.
 * Callers read it through Configuration or the static GetCurrentAppConfigration shortcut, and
 * ClearConfiguration resets it in place.
 */
namespace talrerio.im.Helpers
{
    public class ConfigurationManager
    {
        #region setting configuration
        talrerio.im.Entity.Configuration _configuration;
        private static ConfigurationManager _instance = null;
        private static readonly object padlock = new object();

        public talrerio.im.Entity.Configuration Configuration { get { return _configuration; } }

        /// <summary>
        /// Private, so Instance is the only way to get a manager; the Configuration is created here
        /// once and the field is never reassigned.
        /// </summary>
        ConfigurationManager()
        {
            _configuration = new talrerio.im.Entity.Configuration();

        }

        public static ConfigurationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (padlock)
                    {

                        if (_instance == null)
                        {
                            _instance = new ConfigurationManager();
                        }


                    }
                }
                return _instance;
            }
        }




        #endregion
        /// <summary>
        /// Resets the existing object instead of replacing it, so references already handed out see
        /// the reset state.
        /// </summary>
        public void ClearConfiguration()
        {
            _configuration.Reset();
        }
        public static talrerio.im.Entity.Configuration GetCurrentAppConfigration()
        {
            return ConfigurationManager.Instance.Configuration;
        }
    }
}
