/*
 * A launcher splash that forwards to MainActivity as soon as it resumes and then finishes itself;
 * with NoHistory it does not stay on the back stack.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;

using AndroidX.AppCompat.App;

using Android.OS;
using Android.Util;


namespace QuasaLio.Droid
{
    /// <summary>
    /// The intent filter also answers VIEW intents with the QuasaLio scheme from browsable links,
    /// so those links open this activity first.
    /// </summary>
    [Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, NoHistory = true)]
    [IntentFilter(new[] { "android.intent.action.VIEW" }, Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" }, DataScheme = "QuasaLio")]


    public class SplashActivity : AppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;


        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
            Log.Debug(TAG, "SplashActivity.OnCreate");
        }

        protected override void OnResume()
        {
            base.OnResume();

            Intent mainNavigationIntent = new Intent(this, typeof(talrerio.im.Android.MainActivity));
            // ClearTop together with SingleTop removes any activities above an existing
            // MainActivity and hands the intent to that instance instead of creating a new one.
            mainNavigationIntent.AddFlags(ActivityFlags.ClearTop);
            mainNavigationIntent.AddFlags(ActivityFlags.SingleTop);
            StartActivity(mainNavigationIntent);
            Finish();
        }

        async void SimulateStartup()
        {
            await System.Threading.Tasks.Task.Delay(1000);
            StartActivity(new Intent(Application.Context, typeof(talrerio.im.Android.MainActivity)));
            Finish();
        }
    }
}
