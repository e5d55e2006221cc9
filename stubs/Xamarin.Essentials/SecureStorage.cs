// Stands in for Xamarin.Essentials' SecureStorage: the values are kept in a file in the phone's
// data folder (MTICKET_DEVICE_DIR), so they last from one start of the app to the next.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object Gate = new object();

        /// <summary>
        /// One line per value: key and value, each in base64, so any text fits.
        /// </summary>
        static string StorePath => Path.Combine(FileSystem.Folder(""), "securestorage");

        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
            {
                Read().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (Gate)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (Gate)
            {
                var values = Read();
                var removed = values.Remove(key);
                Write(values);
                return removed;
            }
        }

        public static void RemoveAll()
        {
            lock (Gate)
            {
                Write(new Dictionary<string, string>());
            }
        }

        static Dictionary<string, string> Read()
        {
            if (!File.Exists(StorePath))
            {
                return new Dictionary<string, string>();
            }
            return File.ReadAllLines(StorePath).Select(l => l.Split(' ')).ToDictionary(p => Decode(p[0]), p => Decode(p[1]));
        }

        static void Write(Dictionary<string, string> values)
        {
            File.WriteAllLines(StorePath, values.Select(v => Encode(v.Key) + " " + Encode(v.Value)));
        }

        static string Encode(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        static string Decode(string text) => Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }
}
