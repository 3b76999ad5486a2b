/*
 * Configures analytics and sends usage data through the Google Analytics plugin. A caller gets the
 * lazily created MPAnalytics.Shared instance and calls InitAnaLyticsService, which stores the
 * configuration, builds an MPAppInformationModel from platform services and then runs the setup
 * chosen by Mode. Only Google mode initialises the plugin tracker; File, Server and Costum modes
 * just write a debug message. TrackPage and LoggedLoginUserDetail report to that tracker, and
 * LoggedLoginUserDetail also reads AppInformation, so both rely on initialisation having run
 * first.
 */
using System;
using talrerio.im;

namespace QuasaLio.Helpers
{
	public enum MPAnalyticsInformation {
		Main = 0,
		Version,
		OSVersion,
		Device,
		Extra
	}
	public enum MPAnalyticsLoggingMode {
		Debug = 0,
		None
	}
	public enum MPAnalyticsBuildMode {
		Debug = 0,
		Release
	}
	public enum MPAnalyticsMode {
		File = 0,
		Server,
		Google,
		Costum
	}

	/// <summary>
	/// The parameterless constructor sets these defaults: Debug build, Google mode, Extra
	/// information and Debug logging.
	/// </summary>
	public class MPAnalyticsConfiguration
	{
		public MPAnalyticsBuildMode BuildMode { get; set; }
		public MPAnalyticsMode Mode { get; set; }
		public MPAnalyticsInformation Information { get; set; }
		public MPAnalyticsLoggingMode loggingMode { get; set; }

		public MPAnalyticsConfiguration(){
			BuildMode = MPAnalyticsBuildMode.Debug;
			Mode = MPAnalyticsMode.Google;
			Information = MPAnalyticsInformation.Extra;
			loggingMode = MPAnalyticsLoggingMode.Debug;
		}
	}

    internal class MPAnalytics
    {
		private MPAnalyticsConfiguration CurrrentConfiguration;
		private MPAppInformationModel AppInformation;
		static MPAnalytics _analyticsService;
		/// <summary>
		/// The instance is created on the first read and the same one is returned afterwards.
		/// </summary>
		public static MPAnalytics Shared {
			get {
				if(_analyticsService == null) {
					_analyticsService = new MPAnalytics();
				}
				return _analyticsService;
			}
		}
        // Analytics 
		public void InitAnaLyticsService(MPAnalyticsConfiguration configuration = null) {
			// A null argument falls back to a new default configuration, which selects Google
			// mode.
			if (configuration != null) {
				CurrrentConfiguration = configuration;
			}else{
				CurrrentConfiguration = new MPAnalyticsConfiguration();
			}
			// This is built before initMode because InitGoogleAnalytics reads TrackingId, Version
			// and IsLoggingEnabel from it.
			AppInformation = new MPAppInformationModel(CurrrentConfiguration);
			initMode();
		}
		private void initMode() {
			switch (CurrrentConfiguration.Mode) {
				case MPAnalyticsMode.File  :{
					ConfigureFile();
					break;
				}
				case MPAnalyticsMode.Google :{
					InitGoogleAnalytics();
					break;
				}
				case MPAnalyticsMode.Server :{
					ConfigureServer();
					break;
				}
				case MPAnalyticsMode.Costum:{
					ConfigureCostum();
					break;
				}
				default:{
					break;
				}
			}
		}
		void InitGoogleAnalytics() {
			// All config values are set before InitTracker starts the tracker with them. Uncaught
			// exceptions are reported only when the logging mode is Debug.
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.TrackingId = AppInformation.TrackingId;
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.AppName = "TalreRio";
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.AppVersion = AppInformation.Version; // set version
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.ReportUncaughtExceptions = AppInformation.IsLoggingEnabel;
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.InitTracker();
		}
		void ConfigureFile () {
			App.LoggingService.Debug("Configure File");
		}
		void ConfigureServer () {
			App.LoggingService.Debug("Configure Server");
		}
		void ConfigureCostum () {
			App.LoggingService.Debug("Configure Costum");
		}

		public void TrackPage(String pageName){
			
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView(pageName);
		}
		public void LoggedLoginUserDetail() {
			// Sets the tracker UserId from the configured user name, then sends one event for each
			// device and app detail.
			var configuration = talrerio.im.Helpers.ConfigurationManager.Instance.Configuration;
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.UserId = configuration.UserName;
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendEvent("OS Version", AppInformation.OSVersion);
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendEvent("Device Detail", AppInformation.Devicedetail);
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendEvent("Device Type",AppInformation.DeviceType);
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendEvent("Application Name", AppInformation.Name);
			Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendEvent("Application Version", AppInformation.Version);
			if (configuration.UserDetails != null && !string.IsNullOrEmpty(configuration.UserDetails._Userfullname)) {
				// Joins the first two space-separated parts with no space between them. A full
				// name "A B C" is sent as "AB", and a one-part name is sent unchanged.
				var splitNames = configuration.UserDetails._Userfullname.Split(' ');
				var userName = splitNames.Length > 1 ? splitNames[0] + splitNames[1] : splitNames[0];
				Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendEvent("UserName", userName);
			}
		}
    }

	class MPAppInformationModel {
		public string Version;
		public string Name;
		public string TrackingId;
		public string OSVersion;
		public string Devicedetail;
		public string DeviceType;
		public bool IsLoggingEnabel;
		/// <summary>
		/// Fills the fields from the platform IAppInformation service resolved through
		/// DependencyService, then derives TrackingId from BuildMode and IsLoggingEnabel from the
		/// logging mode.
		/// </summary>
		public MPAppInformationModel(MPAnalyticsConfiguration configuration) {
			// Load Dependency
			IAppInformation information = Xamarin.Forms.DependencyService.Get<IAppInformation>();
			Version = information.GetVersion();
			Name = information.GetName();
			OSVersion = information.GetSystemVersionName();
			Devicedetail = information.GetDeviceName();
			DeviceType = information.GetSystemVersionModel();

			// tracking Id for build model
			switch (configuration.BuildMode)
			{
				case MPAnalyticsBuildMode.Debug:
					TrackingId = "UA-XXXXXXXXX-X";
					break;
				case MPAnalyticsBuildMode.Release:
					TrackingId = "UA-XXXXXXXXX-X";
					break;
			}
			//Logging mode
			switch (configuration.loggingMode)
			{
				case MPAnalyticsLoggingMode.Debug:
					IsLoggingEnabel = true;
					break;
				case MPAnalyticsLoggingMode.None:
					IsLoggingEnabel = false;
					break;
			}
		}
	}
}
