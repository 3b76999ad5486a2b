/*
 * Defines the log destinations behind a common abstract Log method. Each destination is a
 * singleton with a private constructor, reached through its internal Instance method. FileLogger
 * resolves the platform IFileHelper service on every call and passes it either the message or the
 * exception.
 */
using System;
using QuasaLio.Helpers;

namespace QuasaLio.Logger
{
    public abstract class LogBase
    {
        public abstract void Log(string message);
    }
    // Destination
    public class FileLogger : LogBase
    {
        private FileLogger()
        { }
        /// <summary>
        /// Static readonly initialisation creates exactly one shared instance for each logger type.
        /// </summary>
        static readonly FileLogger shared = new FileLogger();
        internal static FileLogger Instance()
        {
            return shared;
        }
        public override void Log(string message)
        {
             var file = Xamarin.Forms.DependencyService.Get<IFileHelper>();
             file.writeLogs(message);
        }
        public void LogException(Exception e)
        {
			var file = Xamarin.Forms.DependencyService.Get<IFileHelper>();
			file.Error(e);
        }
    }
    public class DBLogger : LogBase
    {
        private DBLogger()
        { }
        static readonly DBLogger shared = new DBLogger();
        internal static DBLogger Instance()
        {
            return shared;
        }
        public override void Log(string message)
        {
            
        }
    }

    public class ConsoleLogger : LogBase
    {
        private ConsoleLogger()
        { }
        static readonly ConsoleLogger shared = new ConsoleLogger();
        internal static ConsoleLogger Instance()
        {
            return shared;
        }
        public override void Log(string message)
        {
        }
    }
}
