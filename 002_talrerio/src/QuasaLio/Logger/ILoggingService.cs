/*
 * Formats log lines and routes them to the logger singletons. Each text-message method returns
 * early on a null message and stamps the line with DateFormatteString. Info, Error and Warn always
 * write the line to the console logger, while Debug does so only when the configured build mode is
 * Debug. Only Info also passes the line to log, which picks the file, database or console
 * destination from the configuration's mode. The compiler fills in the line number and caller name
 * from the call site.
 */
using System;
using QuasaLio.Helpers;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Xamarin.Forms;
namespace QuasaLio.Logger
{
    class ILoggingService: ILogger
    {
        LoggingConfiguration configuration;
        public ILoggingService()
        {
            configuration = new LoggingConfiguration();
        }

        /// <summary>
        /// With no envelope, Info writes a line such as "[stamp], { Response }, Data: ok" followed
        /// by a newline.
        /// </summary>
        public void Info(string message,Dictionary<string,string> EnvelopDict = null ,[CallerLineNumberAttribute] int lineNumber = 0, [CallerMemberName] string caller = null)
        {
            if (message == null)
                return;
                // A supplied dictionary must hold both the "@Type" and "@Command" keys, or
                // GenrateRequestEnvelop throws KeyNotFoundException.
                string line = EnvelopDict == null?GenrateResponseEnvelop():GenrateRequestEnvelop(EnvelopDict) ;
                string loggingFormate = DateFormatteString() + ", " + line + ", " +  GenrateDataEnvelop(message) + "\n";
            consoleLog(loggingFormate);
            log(loggingFormate);
        }
        public void Error(string message,[CallerLineNumberAttribute] int lineNumber = 0, [CallerMemberName] string caller = null)
        {
            if (message == null)
                return;
                // Error and Warn include the line number but not the caller name, and neither of
                // them reaches the log destinations.
                string loggingFormate = String.Format("[{0}], [\t{1}] Line Number ---> \t{2}  \t{3}", DateFormatteString(), LogLevel.Error.ToString(), lineNumber,message);
            consoleLog(loggingFormate);
        }
        public void Debug(string message,[CallerLineNumberAttribute] int lineNumber = 0, [CallerMemberName] string caller = null)
        {
            if (message == null)
                return;
            if(configuration.BuildMode == BuildMode.Debug)
            {
                string loggingFormate = String.Format("{0},[[\t{1}],[Line Number --> \t{2}],[\t{3}],[\t{4}]]", DateFormatteString(), LogLevel.Debug.ToString(), lineNumber, caller, message);
                consoleLog(loggingFormate);
            }
        }

        public void Warn(string message,[CallerLineNumberAttribute] int lineNumber = 0, [CallerMemberName] string caller = null)
        {
            if (message == null)
                return;
                string loggingFormate = String.Format("[{0}]  [\t{1}] Line Number ---> \t{2}  \t{3}", DateFormatteString(), LogLevel.Warning.ToString(), lineNumber, message); 
            consoleLog(loggingFormate);
        }
        /// <summary>
        /// Reads the clock separately for each part and returns the parts in brackets: weekday
        /// abbreviation, two-digit day, month abbreviation, year, 24-hour time and UTC offset.
        /// </summary>
        public string DateFormatteString()
        {
            string currentMonth = DateTime.Now.ToString("MMM");
            string currentYear = DateTime.Now.Year.ToString();
            string currentDay = DateTime.Now.ToString("ddd");
            string currentDate = DateTime.Now.ToString("dd");
            string currentTime = DateTime.Now.ToString("HH:mm:ss");
            string zone = DateTime.Now.ToString("zzz");
            string timezone = TimeZoneInfo.Local.DisplayName;

            return String.Format("[{0} {1} {2} {3} {4}  {5}]" ,  currentDay,currentDate, currentMonth, currentYear, currentTime,zone);
        }
        public string GenrateRequestEnvelop(Dictionary<string, string> EnvelopDict)
        {
            return  String.Format("[@Type:{0}, @Command: {1}]" , EnvelopDict["@Type"],EnvelopDict["@Command"]);
        }
        public string GenrateResponseEnvelop()
        {
            return "{ Response }";
        }
        void DeleteFiles()
        {
            // Deletes the logger file at the path reported by the platform IFileHelper service.
            var file = DependencyService.Get<IFileHelper>();
            file.DeleteFile(file.GetLoggerFilePath());
        }
        public string GenrateDataEnvelop(string response)
        {
            return String.Format("Data: {0}", response);
        }
        /// <summary>
        /// Exceptions skip formatting and go straight to the file logger, whatever mode is
        /// configured.
        /// </summary>
        public void Error(Exception e)
        {
            FileLogger.Instance().LogException(e);
        }
        public void consoleLog(string message)
        {
            ConsoleLogger.Instance().Log(message);
        }
        public void log(string message)
        {
            // A mode other than file, server or console writes nothing here. In console mode,
            // Info's line reaches the console logger twice.
            switch(configuration.mode){
            
            case LogggingMode.file:
                {
                    FileLogger.Instance().Log(message);
                    break;
                }
            case LogggingMode.server:
                {
                    DBLogger.Instance().Log(message);
                    break;
                }
            case LogggingMode.console:
                {
                    ConsoleLogger.Instance().Log(message);
                    break;
                }
        }
}
    }
}
