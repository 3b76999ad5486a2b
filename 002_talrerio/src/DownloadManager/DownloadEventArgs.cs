using System;

namespace DownloadManager
{
    /// <summary>
    /// Outcome of an IDownloader download: whether the file was saved, and under which name.
    /// </summary>
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved { get; }
        public string FileName { get; }

        public DownloadEventArgs(bool fileSaved, string fileName)
        {
            FileSaved = fileSaved;
            FileName = fileName;
        }
    }
}
