/*
 * Periodic background job that keeps local data in step with the server. A single shared instance
 * is created with an interval fixed on first use. StartJob does nothing while a manual sync runs,
 * when no user session or location IDs exist, or when there is no internet connection. Otherwise
 * it runs a delta sync for the trimmed location IDs and then downloads images in the background.
 * It returns true on every path, and exceptions are only written to the console.
 */
using System;
using Matcha.BackgroundService;
using Android.Content;
using Android.OS;
using talrerio.im.DM;
using talrerio.im.Helpers;
using System.Threading.Tasks;
using talrerio.im.Utility;
using Android.App;

namespace talrerio.im.Android
{
    public class PeriodicWebCall : IPeriodicTask
    {

        private static readonly object lockFlag = new object();
        private static PeriodicWebCall instance = null;

        private PeriodicWebCall(int seconds)
        {
            Interval = TimeSpan.FromSeconds(seconds);  // Android cannot run Job at interval of time less than 15mins.
        }

        /// <summary>
        /// Interval - is important, while calling the first time. With the new Java platform changes, Dont do multi-threading manually.
        /// </summary>
        public TimeSpan Interval { get; set; }

        /// <summary>
        /// The seconds argument only matters on the first call; later calls return the existing
        /// instance with its original interval, whatever value they pass.
        /// </summary>
        public static PeriodicWebCall GetInstance(int seconds)
        {
            lock (lockFlag)
            {
                if (instance == null)
                    instance = new PeriodicWebCall(seconds);

                return instance;
            }
        }

        public async Task<bool> StartJob()
        {
            if (!App.IsManualSyncInProgress)
            {
                try
                {
                    System.Console.WriteLine("Service started at " + DateTime.UtcNow.ToLongTimeString());
                    //Run your periodic task
                    //WdRef - https://stackoverflow.com/questions/45302181/xamarin-checking-application-state-if-its-on-background-or-killed
                    if (ConfigurationManager.Instance.Configuration.UserDetails == null || string.IsNullOrEmpty(ConfigurationManager.Instance.Configuration.InvLocIDs))
                    {
                        System.Console.WriteLine("PeriodicWebCall >> StartJob >> User session does not exist.");
                        // An absent session still returns true, exactly like a completed sync.
                        return true;
                    }
                    if ((DataManager.Instance).IsConnectedToIntrenet())
                    {
                        var locationIds = ConfigurationManager.Instance.Configuration.InvLocIDs.Trim();
                        // The image download starts only after the data sync has finished, because
                        // each call is awaited in turn.
                        await BackgroundSyncService.Instance.SyncDataFromServer(Utility.Constants.DeltaSyncType.Manual, locationIds);
                        await DownloadAppResourceService.Instance.DownloadImagesInBackground();
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Periodic Web Call Service failed with exception at " + ex.Message);
                }
            }

            return true;
        }
    }
}
