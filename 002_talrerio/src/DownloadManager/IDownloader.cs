/*
 * Contract for downloading a URL to a named file, checking whether a name exists, and raising
 * download events.
 */
using System;

namespace DownloadManager
{
    public interface IDownloader
    {
        void DownloadFile(string url, string fileName);
        bool iFFileExists(string name);
        event EventHandler<DownloadEventArgs> OnFileDownloaded;
    }
}
