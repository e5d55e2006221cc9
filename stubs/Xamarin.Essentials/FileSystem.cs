// Stands in for Xamarin.Essentials' FileSystem, FilePicker and file types: the phone's folders live
// under the data folder named by MTICKET_DEVICE_DIR (default: a folder in the system temp folder).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Folder("data");

        public static string CacheDirectory => Folder("cache");

        /// <summary>
        /// The phone's folder of that name under the data folder, created when missing.
        /// </summary>
        internal static string Folder(string name)
        {
            var root = Environment.GetEnvironmentVariable("MTICKET_DEVICE_DIR");
            var path = Path.Combine(string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "mticket-device") : root, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public class FileBase
    {
        public FileBase(string fullPath, string contentType = null)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }

        public string ContentType { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath, string contentType) : base(fullPath, contentType)
        {
        }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath, string contentType) : base(fullPath, contentType)
        {
        }
    }

    public static class FilePicker
    {
        /// <summary>
        /// Picks the newest file the user put in the phone's "Documents" folder; null (cancelled)
        /// when that folder is empty.
        /// </summary>
        public static Task<FileResult> PickAsync(object options = null)
        {
            var newest = new DirectoryInfo(FileSystem.Folder("Documents")).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
            return Task.FromResult(newest == null ? null : new FileResult(newest.FullName));
        }
    }
}
