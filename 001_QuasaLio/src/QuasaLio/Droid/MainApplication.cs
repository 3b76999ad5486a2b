/*
 * Registers the application as its own activity lifecycle listener, so
 * CrossCurrentActivity.Current.Activity follows the most recently created, started or resumed
 * activity; the other callbacks do nothing. It also declares an empty FileProvider subclass.
 */
using System;
using AndroidX.Core.Content;
using Android.App;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;

namespace QuasaLio.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// The (IntPtr, JniHandleOwnership) constructor lets the Android runtime create the managed
        /// application object around its Java instance.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
    /// <summary>
    /// Adds no behavior to FileProvider; it only gives the provider a type of its own in this
    /// assembly.
    /// </summary>
    public class GenericFileProvider : FileProvider
    {
        public GenericFileProvider()
        {
        }
    }
}
