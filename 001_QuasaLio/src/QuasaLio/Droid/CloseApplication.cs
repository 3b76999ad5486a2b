using Android.App;
[assembly: Xamarin.Forms.Dependency(typeof(QuasaLio.Droid.CloseApplication))]

namespace QuasaLio.Droid
{
    // We need something to implement our interface on Android
    public class CloseApplication : ICloseApplication
    {
        /// <summary>
        /// FinishAffinity closes this activity and all below it in the same task.
        /// </summary>
        void ICloseApplication.CloseApplication()
        {
            // Casts the Xamarin.Forms context to the current activity
            // and calls the activity method FinishAffinity()
            ((Activity)Xamarin.Forms.Forms.Context).FinishAffinity();
        }
    }
}
