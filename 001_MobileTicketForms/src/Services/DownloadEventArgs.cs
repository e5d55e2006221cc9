/*
 * Event payload telling whether a download was saved and where. FileSaved is a writable field,
 * while Path is fixed at construction.
 */
using System;

namespace MobileTicket.Forms.Services
{
  public class DownloadEventArgs : EventArgs
  {
      public bool FileSaved;

      public string Path { get; }

      public DownloadEventArgs(bool fileSaved, string path)
      {
          Path = path;
          FileSaved = fileSaved;
      }
    }
}
