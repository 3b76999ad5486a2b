using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using QuasaLio.BusinessLayer;

namespace QuasaLio.BusinessLayer
{
	static public class ConfigurationService
	{		
		/// <summary>
		/// Server addresses keyed by environment name, read on first use from the ServerURLs.json
		/// embedded next to this file.
		/// </summary>
		public static Dictionary<string, ServerURLs> Configuration { get; set; } = Load();

		static Dictionary<string, ServerURLs> Load()
		{
			using (var stream = typeof(ConfigurationService).Assembly.GetManifestResourceStream("QuasaLio.BusinessLayer.ServerURLs.json"))
			using (var reader = new StreamReader(stream))
				return JsonConvert.DeserializeObject<Dictionary<string, ServerURLs>>(reader.ReadToEnd());
		}

	}

    /// <summary>
    /// Base addresses for the three server APIs of one environment.
    /// </summary>
    public class ServerURLs
	{
		public string MobileAPI { get; set; }
		public string DeltaAPI { get; set; }
		public string WebAPI { get; set; }

	}
}
