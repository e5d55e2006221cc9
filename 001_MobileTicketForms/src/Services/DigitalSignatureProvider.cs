/*
 * Creates key pairs and signatures with the SignatureProvider library, using a private key and a
 * certificate kept as Base64 in secure storage under the BLE authentication key. Missing data
 * throws NullReferenceException, while decoding or signing failures are logged and rethrown as
 * BLECertificateValidityException. ExpireCertificate stores a fresh key pair and sets the stored
 * API token to expire now.
 */
using Crashes = Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.ExtensionMethods;
using System;
using System.Threading.Tasks;
using braverix.acesscontrol.crypto;

namespace MobileTicket.Forms.Services
{
    public class DigitalSignatureProvider : IDigitalSignatureProvider
    {
        public KeyPair GenerateKeyPair()
        {
            return SignatureProvider.GenerateKeyPair();
        }

        public async Task<byte[]> GenerateSignature(byte[] data)
        {
            var keyData = await SecureStorageKeys.BLEAuthenticationKey.GetDataAsync<SecureStorageKeys.BLEAuthenticationData>();
            if (keyData == null)
            {
                throw new NullReferenceException("BLE PrivateKey not set");
            }


            try
            {
                // Base64 decoding and signing share this try block, so a malformed stored key and
                // a signing error surface as the same exception.
                return SignatureProvider.GetSignature(data, Convert.FromBase64String(keyData.PrivateKey));
            }
            catch (Exception ex)
            {
                Crashes.Crashes.TrackError(ex);
                throw new BLECertificateValidityException("Signature invalide");
            }


        }

        public async Task<byte[]> GetCertificate()
        {

            var keyData = await SecureStorageKeys.BLEAuthenticationKey.GetDataAsync<SecureStorageKeys.BLEAuthenticationData>();


            // A blank certificate string counts as missing rather than decoding to an empty array.
            if (keyData == null || string.IsNullOrWhiteSpace(keyData.CertificateB64))
            {
                throw new NullReferenceException("BLE Certificate not set");
            }

            try
            {
                return Convert.FromBase64String(keyData.CertificateB64);
            }
            catch (Exception ex)
            {
                Crashes.Crashes.TrackError(ex);
                throw new BLECertificateValidityException("Certificat invalide");
            }
        }

        public async Task ExpireCertificate()
        {
            var newKey = GenerateKeyPair();
            // The new data is built from the key pair alone, without setting CertificateB64.
            var newCert = new SecureStorageKeys.BLEAuthenticationData() { PrivateKey = newKey.PrivateKeyBase64, PublicKey = newKey.PublicKeyBase64};
            await SecureStorageKeys.BLEAuthenticationKey.SetDataAsync(newCert);
            //Set token ExpiresAt to now
            var tokenData = await SecureStorageKeys.TokenApiKey.GetDataAsync<SecureStorageKeys.TokenApiData>();
            // The token read back is written again with its expiry set to the current UTC time.
            tokenData.ExpiresAt = DateTime.UtcNow;
            await SecureStorageKeys.TokenApiKey.SetDataAsync(tokenData);
        }
    }
}
