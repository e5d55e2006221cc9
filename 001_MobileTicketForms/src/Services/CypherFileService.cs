/*
 * Encrypts text files with AES, using one key and IV kept across runs in secure storage as Base64
 * strings. Configure loads that pair, or generates and saves a new one. It must run before
 * StoreEncrypted or ReadEncrypted, because their helpers throw ArgumentNullException while the key
 * or IV is unset. Each file holds the Base64 of the ciphertext as UTF-8 text without a byte-order
 * mark.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

namespace MobileTicket.Forms.Services
{
    public class CypherFileService : ICypherFileService
    {
        /// <summary>
        /// Set only by Configure; null until it has run.
        /// </summary>
        private byte[] _key;
        private byte[] _iv;
        private const string Key = "AesKey";
        private const string Iv = "AesIV";


        /// <summary>
        /// If either stored value is missing or blank, both are regenerated and overwritten, so a
        /// surviving key is replaced together with its IV.
        /// </summary>
        public async Task Configure()
        {
            var keyString = await Xamarin.Essentials.SecureStorage.GetAsync(Key);
            var ivString = await Xamarin.Essentials.SecureStorage.GetAsync(Iv);

            if (string.IsNullOrWhiteSpace(keyString) || string.IsNullOrWhiteSpace(ivString))
            {
                using var myAes = Aes.Create();
                if (myAes != null)
                {
                    myAes.GenerateKey();
                    myAes.GenerateIV();
                    _key = myAes.Key;
                    _iv = myAes.IV;

                    await Xamarin.Essentials.SecureStorage.SetAsync(Key, Convert.ToBase64String(_key));
                    await Xamarin.Essentials.SecureStorage.SetAsync(Iv, Convert.ToBase64String(_iv));
                };
            }
            else
            {
                _key = Convert.FromBase64String(keyString);
                _iv = Convert.FromBase64String(ivString);
            }
        }

        /// <summary>
        /// Produces the Base64 text of the ciphertext. A null or empty input throws
        /// ArgumentNullException, so an empty string cannot be stored.
        /// </summary>
        private string EncryptString(string plainText)
        {
            if (plainText == null || plainText.Length <= 0)
            {
                throw new ArgumentNullException(nameof(plainText));
            }

            if (_key == null || _key.Length == 0)
            {
                throw new ArgumentNullException(nameof(_key));
            }

            if (_iv == null || _iv.Length == 0)
            {
                throw new ArgumentNullException(nameof(_iv));
            }

            
            var encrypted = new byte[0];

            using var aesAlg = Aes.Create();
            if (aesAlg != null)
            {
                aesAlg.Key = _key;
                aesAlg.IV = _iv;
                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using var msEncrypt = new MemoryStream();
                using var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
                // The writer is closed in its own block first so the CryptoStream flushes the
                // final padded block into msEncrypt before ToArray reads it. Reading earlier would
                // miss that last block.
                using (var swEncrypt = new StreamWriter(csEncrypt))
                {
                    swEncrypt.Write(plainText);
                }

                encrypted = msEncrypt.ToArray();
            };
            return Convert.ToBase64String(encrypted);
        }

        /// <summary>
        /// Reverses EncryptString: it Base64-decodes the text, then decrypts with the same key and
        /// IV. Invalid Base64 or a mismatched key throws, and ReadEncrypted catches that.
        /// </summary>
        private string DecryptString(string cipherText)
        {
            if (cipherText == null || cipherText.Length <= 0)
            {
                throw new ArgumentNullException(nameof(cipherText));
            }

            if (_key == null || _key.Length <= 0)
            {
                throw new ArgumentNullException(nameof(_key));
            }

            if (_iv == null || _iv.Length <= 0)
            {
                throw new ArgumentNullException(nameof(_iv));
            }

            // Declare the string used to hold
            // the decrypted text.
            string plainText = null;

            // Create an Aes object
            // with the specified key and IV.
            using (var aesAlg = Aes.Create())
            {
                if (aesAlg != null)
                {
                    aesAlg.Key = _key;
                    aesAlg.IV = _iv;

                    // Create a decrytor to perform the stream transform.
                    var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for decryption.
                    using (var msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
                    {
                        using var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
                        using var srDecrypt = new StreamReader(csDecrypt);
                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        plainText = srDecrypt.ReadToEnd();
                    }
                }
            }

            return plainText;
        }

        /// <summary>
        /// FileMode.Create replaces any existing file. Errors, including an unconfigured key or
        /// empty text, are sent to crash tracking and then rethrown to the caller.
        /// </summary>
        public void StoreEncrypted(string filePath, string plainText)
        {
            try
            {
                using var stream = File.Open(filePath, FileMode.Create);
                using var writer = new StreamWriter(stream, new UTF8Encoding(false, false));

                writer.Write(EncryptString(plainText));
            }
            catch (Exception ex2)
            {
                Crashes.TrackError(ex2);

                throw;
            }
        }

        /// <summary>
        /// Returns null both when the file is missing and when its content cannot be decrypted; a
        /// decrypt failure is only sent to crash tracking. Errors from opening the file occur
        /// outside the try and reach the caller.
        /// </summary>
        public string ReadEncrypted(string filePath)
        {
            if (File.Exists(filePath))
            {
                using var stream = File.OpenRead(filePath);
                using var reader = new StreamReader(stream, new UTF8Encoding(false, false));

                try
                {
                    var str = DecryptString(reader.ReadToEnd());
                    return str;
                }
                catch(Exception ex)
                {
                    Crashes.TrackError(ex);
                    return null;
                }
            }
            return null;
        }
    }
}
