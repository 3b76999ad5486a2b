using System.Collections.Generic;
using QuasaLio.BusinessLayer;

namespace QuasaLio.BusinessLayer
{
	static public class ConfigurationService
	{		
		/// <summary>
		/// Server addresses keyed by environment name; null until something assigns it.
		/// </summary>
		public static Dictionary<string, ServerURLs> Configuration { get; set; }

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
