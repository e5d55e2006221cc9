/*
 * Starts a download into a folder; OnFileDownloaded reports completion, since DownloadFile returns
 * void.
 */
using System;

namespace MobileTicket.Forms.Services
{
    public interface IFileDownloader
    {
        event EventHandler<DownloadEventArgs> OnFileDownloaded;

        void DownloadFile(string url, string folder, string fileName);
    }
}
