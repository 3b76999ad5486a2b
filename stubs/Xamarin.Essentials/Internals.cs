// Stand-in for Xamarin.Essentials (its netstandard build throws on every device call): shared internals, the network switch and a JSON file store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The one connectivity state, read by Xamarin.Essentials.Connectivity and by Plugin.Connectivity's CrossConnectivity
    /// (which is where the host switches it). Connected = not forced offline and the machine has a loopback or an up interface.
    /// QUASALIO_OFFLINE=1 (or true) starts the process offline.
    /// </summary>
    internal static class NetworkState
    {
        static readonly object gate = new object();
        static bool forcedOffline = IsSet(Environment.GetEnvironmentVariable("QUASALIO_OFFLINE"));

        /// <summary>Raises Connectivity.ConnectivityChanged (on the caller's thread) when the switch changes IsConnected.</summary>
        internal static bool ForcedOffline
        {
            set
            {
                bool before, after;
                lock (gate) { before = IsConnected; forcedOffline = value; after = IsConnected; }
                if (before == after) return;
                Connectivity.Raise();
            }
        }

        internal static bool IsConnected => !forcedOffline && MachineHasNetwork();

        static bool MachineHasNetwork()
        {
            try
            {
                return NetworkInterface.GetIsNetworkAvailable()
                    || NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                                                                         || n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            }
            catch { return true; }
        }

        static bool IsSet(string v) => v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>String-keyed values in a JSON file, written after each change so they last between runs.</summary>
    internal sealed class JsonStore
    {
        static readonly JsonSerializer reader = JsonSerializer.Create(new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind });
        readonly object gate = new object();
        readonly string path;
        Dictionary<string, JToken> data;

        internal JsonStore(string fileName) { path = Path.Combine(DataDirectory, fileName); }

        /// <summary>QUASALIO_DATA, or else LocalApplicationData (or the temp folder)/QuasaLio.</summary>
        internal static string DataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("QUASALIO_DATA");
                if (!string.IsNullOrWhiteSpace(dir)) return dir;
                var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "QuasaLio");
            }
        }

        Dictionary<string, JToken> Data
        {
            get
            {
                if (data != null) return data;
                try
                {
                    data = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path),
                              new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                        : null;
                }
                catch (Exception) { data = null; } // an unreadable file starts empty
                return data ?? (data = new Dictionary<string, JToken>());
            }
        }

        internal T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                if (key == null || !Data.TryGetValue(key, out var token)) return defaultValue;
                if (token.Type == JTokenType.Null) return default;
                try { return token.ToObject<T>(reader); } catch (Exception) { return defaultValue; }
            }
        }

        internal void Set<T>(string key, T value)
        {
            lock (gate)
            {
                Data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save();
            }
        }

        internal void Clear()
        {
            lock (gate) { Data.Clear(); Save(); }
        }

        void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(data, Formatting.Indented));
            if (File.Exists(path)) File.Replace(tmp, path, null); else File.Move(tmp, path);
        }
    }

    internal static class Request
    {
        /// <summary>No browser, phone or mail client here: the request is written to the console.</summary>
        internal static void Record(string what) => Console.WriteLine("[Xamarin.Essentials stand-in] " + what);
    }
}
