/*
 * Starts and stops one periodic background job that runs PeriodicWebCall. A static flag makes
 * repeated start calls in the same process do nothing until StopPeriodicSync clears it.
 */
using Android.App;
using Android.Content;
using talrerio.im.Android;
using talrerio.im.Helpers;
using Matcha.BackgroundService;
using QuasaLio.BusinessLayer.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(QuasaLio.Droid.Helpers.PeriodicSync))]
namespace QuasaLio.Droid.Helpers
{
    public class PeriodicSync : IPeriodicSync
    {
        private static bool IsBackgroundServiceRunning = false;
        public void InitialisePeriodicSync()
        {
            try
            {
                if (!IsBackgroundServiceRunning)
                {
                    // PeriodicSyncTime is treated as minutes, so 15 gives 900 seconds; a missing
                    // manager, configuration or time falls back to 900.
                    var durationInSeconds = ConfigurationManager.Instance?.Configuration?.PeriodicSyncTime * 60 ?? 900;

                    // Clears any queued jobs before adding this one, so only this job runs once
                    // the service starts.
                    BackgroundAggregatorService.Instance?.Clear();
                    BackgroundAggregatorService.Add(() =>
                    PeriodicWebCall.GetInstance(durationInSeconds));

                    BackgroundAggregatorService.StartBackgroundService();

                    // Set only after the service starts; if starting throws, the flag stays false
                    // and a later call tries again.
                    IsBackgroundServiceRunning = true;
                }
            }
            catch (System.Exception e)
            {
                talrerio.im.App.LoggingService.Info("Exception " + e.Message);
            }
        }
        
        public void StopPeriodicSync()
        {
            try
            {
                // Stop the service
                BackgroundAggregatorService.StopBackgroundService();             
            }
            catch (System.Exception e)
            {
                talrerio.im.App.LoggingService.Info("Exception " + e.Message);
            }
            finally
            {
                // Cleared even when stopping throws, so the next InitialisePeriodicSync call
                // starts the service again.
                IsBackgroundServiceRunning = false;
            }
        }
    }
}
