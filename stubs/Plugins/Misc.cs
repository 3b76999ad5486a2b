// Stand-in for the small Plugin.* packages (Multilingual, SimpleAudioPlayer, Vibrate, LatestVersion, GoogleAnalytics) and HyperLink.FormsPlugin (not served by NuGet): plain desktop answers.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Multilingual.Abstractions
{
    public interface IMultilingual
    {
        CultureInfo CurrentCultureInfo { get; }
    }
}

namespace Plugin.Multilingual
{
    using Plugin.Multilingual.Abstractions;

    public static class CrossMultilingual
    {
        public static IMultilingual Current { get; } = new MultilingualImplementation();
    }

    internal sealed class MultilingualImplementation : IMultilingual
    {
        public CultureInfo CurrentCultureInfo => CultureInfo.CurrentUICulture;
    }
}

namespace Plugin.SimpleAudioPlayer
{
    /// <summary>No sound device: Load accepts any stream, Play does nothing.</summary>
    public interface ISimpleAudioPlayer
    {
        bool Load(Stream audioStream);
        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer() => new SilentPlayer();
    }

    internal sealed class SilentPlayer : ISimpleAudioPlayer
    {
        public bool Load(Stream audioStream) => audioStream != null;
        public void Play() { }
    }
}

namespace Plugin.Vibrate.Abstractions
{
    public interface IVibrate
    {
        void Vibration(TimeSpan? duration = null);
    }
}

namespace Plugin.Vibrate
{
    using Plugin.Vibrate.Abstractions;

    public static class CrossVibrate
    {
        public static IVibrate Current { get; } = new NoVibration();
    }

    internal sealed class NoVibration : IVibrate
    {
        /// <summary>
        /// Returns at once without any effect, whereas the package's implementation vibrates the
        /// device.
        /// </summary>
        public void Vibration(TimeSpan? duration = null) { }
    }
}

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
        Task<bool> IsUsingLatestVersion();
        Task OpenAppInStore();
    }
}

namespace Plugin.LatestVersion
{
    using Plugin.LatestVersion.Abstractions;

    public static class CrossLatestVersion
    {
        public static ILatestVersion Current { get; } = new NoStore();
    }

    /// <summary>There is no app store here: the running version is the latest.</summary>
    internal sealed class NoStore : ILatestVersion
    {
        /// <summary>
        /// Always answers true without looking anything up, whereas the package compares the
        /// installed version with the one published in the platform's app store.
        /// </summary>
        public Task<bool> IsUsingLatestVersion() => Task.FromResult(true);

        /// <summary>
        /// Only writes a line to the console, whereas the package opens the app's page in the
        /// platform's app store.
        /// </summary>
        public Task OpenAppInStore()
        {
            Console.WriteLine("[Plugin.LatestVersion stand-in] OpenAppInStore: no app store here");
            return Task.CompletedTask;
        }
    }
}

namespace Plugin.GoogleAnalytics
{
    /// <summary>Keeps the configuration and sends nothing.</summary>
    public sealed class GoogleAnalytics
    {
        public static GoogleAnalytics Current { get; } = new GoogleAnalytics();

        public TrackerConfig Config { get; } = new TrackerConfig();
        public AnalyticsTracker Tracker { get; } = new AnalyticsTracker();

        public void InitTracker() { }

        public sealed class TrackerConfig
        {
            public string TrackingId { get; set; }
            public string AppName { get; set; }
            public string AppVersion { get; set; }
            public bool ReportUncaughtExceptions { get; set; }
        }

        public sealed class AnalyticsTracker
        {
            public string UserId { get; set; }
            public void SendView(string screenName) { }
            public void SendEvent(string category, string action) { }
        }
    }
}

namespace HyperLink.FormsPlugin.Abstractions
{
    /// <summary>A plain Label (the package's renderer makes links clickable on the device).</summary>
    public class HyperLinkControl : Xamarin.Forms.Label { }
}
