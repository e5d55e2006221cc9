// Stands in for Xamarin.Essentials' Launcher, Share and Map: there is no other app on this phone,
// so each records what it was asked to open in its Opened list and prints it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class OpenFileRequest
    {
        public OpenFileRequest(string title, ReadOnlyFile file)
        {
            Title = title;
            File = file;
        }

        public string Title { get; }

        public ReadOnlyFile File { get; }
    }

    public static class Launcher
    {
        public static List<string> Opened { get; } = new List<string>();

        /// <summary>
        /// Nothing is launched: the link is only recorded and printed, while Xamarin.Essentials
        /// hands it to another app.
        /// </summary>
        public static Task OpenAsync(Uri uri) => Open.Record(Opened, "link " + uri);

        public static Task OpenAsync(OpenFileRequest request) => Open.Record(Opened, "file " + request.File.FullPath + " (" + request.File.ContentType + ") " + request.Title);

        /// <summary>
        /// Always records the link and gives true here, unlike Xamarin.Essentials, which gives
        /// false when no app can open the URI.
        /// </summary>
        public static async Task<bool> TryOpenAsync(Uri uri)
        {
            await OpenAsync(uri);
            return true;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static List<string> Opened { get; } = new List<string>();

        public static Task RequestAsync(ShareFileRequest request) => Open.Record(Opened, "share " + request.File.FullPath + " (" + request.File.ContentType + ") " + request.Title);
    }

    public enum NavigationMode
    {
        None = 0,
        Bicycling = 2,
        Driving = 3,
        Walking = 5
    }

    public class MapLaunchOptions
    {
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(Location location, MapLaunchOptions options) =>
            Open.Record(Opened, string.Format(CultureInfo.InvariantCulture, "map {0},{1} {2}", location.Latitude, location.Longitude, options.NavigationMode));
    }

    static class Open
    {
        internal static Task Record(List<string> opened, string what)
        {
            lock (opened)
            {
                opened.Add(what);
            }
            Console.WriteLine("[opened] " + what);
            return Task.CompletedTask;
        }
    }
}
