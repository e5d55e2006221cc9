/*
 * Downloads a file into a folder under the public Downloads directory and reports the outcome
 * through OnFileDownloaded. DownloadFile only starts the transfer. The result arrives later
 * through Completed, or at once if starting fails.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

using Android.OS;

using Microsoft.AppCenter.Crashes;

using MobileTicket.Forms.Services;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidFileDownloader : IFileDownloader
    {
        /// <summary>
        /// Path of the most recent download, which Completed reports on success.
        /// </summary>
        private string _pathToNewFile;

        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        public void DownloadFile(string url, string folder, string fileName)
        {
            string directory = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, folder);
            // Creates the folder if it is missing. Exceptions from here are thrown before the try
            // and reach the caller.
            Directory.CreateDirectory(directory);

            try
            {
                var wc = new WebClient();
                wc.DownloadFileCompleted += Completed;
                _pathToNewFile = Path.Combine(directory, fileName);
                wc.DownloadFileAsync(new Uri(url), _pathToNewFile);
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, null));
            }
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // A failed download is reported as false with no path.
            if (e.Error != null && OnFileDownloaded != null)
            {
                OnFileDownloaded(this, new DownloadEventArgs(false, null));
            }
            else
            {
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true, _pathToNewFile));
            }
        }
    }
}
