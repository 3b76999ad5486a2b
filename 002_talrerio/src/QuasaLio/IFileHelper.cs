/*
 * Platform file contract: database and log file paths, file checks and deletion, log writing,
 * error reporting, app lookup by package name, and closing.
 */
using System;

namespace QuasaLio
{
    public interface IFileHelper
    {
        string GetDatabaseFilePath();
        string GetLoggerFilePath();
        bool FileExists(string path);
        void DeleteFile(string path);
        void writeLogs(string log);
        void Error(Exception e);
        bool IsAppAvailable(string packageName);
        string ReadDatabaseFile();
        void CloseApp();
    }
}
