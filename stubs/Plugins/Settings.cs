// Stand-in for the Plugin.Settings package (not served by NuGet): values kept in a JSON file so they last between runs.
using Xamarin.Essentials;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue = default);
        bool AddOrUpdateValue<T>(string key, T value);
        void Clear();
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        /// <summary>The JSON file is $QUASALIO_DATA/settings.json or LocalApplicationData (or temp)/QuasaLio/settings.json.</summary>
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    internal sealed class SettingsImplementation : ISettings
    {
        internal readonly JsonStore Store = new JsonStore("settings.json");
        public T GetValueOrDefault<T>(string key, T defaultValue = default) => Store.Get(key, defaultValue);
        public bool AddOrUpdateValue<T>(string key, T value) { Store.Set(key, value); return true; }
        public void Clear() => Store.Clear();
    }
}
