// Stands in for Plugin.Media (Xam.Plugin.Media): the phone's camera takes a small blank JPEG
// picture, written at each shot in the phone's cache folder (see Xamarin.Essentials' FileSystem).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full,
        MaxWidthHeight
    }

    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class StoreCameraMediaOptions
    {
        public int? MaxWidthHeight { get; set; }

        public int CompressionQuality { get; set; } = 100;

        public PhotoSize PhotoSize { get; set; }

        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
    }
}

namespace Plugin.Media
{
    public class MediaImplementation : IMedia
    {
        /// <summary>
        /// An 8 x 8 white JPEG.
        /// </summary>
        const string BlankJpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDABALDA4MChAODQ4SERATGCgaGBYWGDEjJR0oOjM9PDkzODdASFxOQERXRTc4UG1RV19iZ2hnPk1xeXBkeFxlZ2P/wAALCAAIAAgBAREA/8QAFAABAAAAAAAAAAAAAAAAAAAAB//EABQQAQAAAAAAAAAAAAAAAAAAAAD/2gAIAQEAAD8AQH//2Q==";

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        /// <summary>
        /// Options and token are ignored here: every call gives the same blank picture at once and
        /// never null, while Plugin.Media opens the camera, applies size, quality and camera
        /// choice, and gives null when the user cancels.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default)
        {
            var path = System.IO.Path.Combine(FileSystem.CacheDirectory, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".jpg");
            File.WriteAllBytes(path, Convert.FromBase64String(BlankJpeg));
            return Task.FromResult(new MediaFile(path));
        }
    }

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }
}
