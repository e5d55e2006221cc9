/*
 * Reads and writes a certificate stored as a version byte followed by typed items, holding a
 * client id, an expiry day count, a public key and a signature. The public constructor parses
 * these bytes; Create builds a certificate from values and signs it with a CA private key. Both
 * paths set SignData from GetSignData, which re-encodes the fields in a fixed order, and IsValid
 * and ToByteArray depend on it. All signing and checking goes through SignatureProvider.
 */
using System;
using System.Collections.Generic;

namespace braverix.acesscontrol.crypto
{
    public class Certificate
    {
        private static readonly DateTime BaseDate = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public Certificate(byte[] data)
        {
            // Only version 0 is parsed; an empty array or any other first byte throws.
            if (data.Length > 0 && data[0] == 0) //version 0
            {
                // Each item is a type byte and its payload, and each case moves i past both.
                for (var i = 1; i < data.Length;)
                {
                    var type = data[i];

                    switch ((CertificateItemTypes)type)
                    {
                        case CertificateItemTypes.ClientId:
                            // Fixed 4-byte item, read in platform byte order, so i moves by 1 + 4
                            // = 5.
                            EnsureAvailable(data, i + 1, 4);
                            ClientId = BitConverter.ToUInt32(data, i + 1);
                            i += 5;
                            break;

                        case CertificateItemTypes.ExpieryDate:
                            EnsureAvailable(data, i + 1, 4);
                            // Stored as whole days after BaseDate, so a value of 10 gives midnight
                            // UTC ten days later.
                            ExpieryDate = BaseDate.AddDays(BitConverter.ToUInt32(data, i + 1));
                            i += 5;
                            break;

                        case CertificateItemTypes.PublicKey:
                            EnsureAvailable(data, i + 1, 2);
                            // Length-prefixed item: a 2-byte length, then that many bytes, so a
                            // 65-byte key moves i by 68.
                            var publicLength = BitConverter.ToUInt16(data, i + 1);
                            EnsureAvailable(data, i + 3, publicLength);
                            PublicKey = new byte[publicLength];
                            Array.Copy(data, i + 3, PublicKey, 0, publicLength);
                            i += publicLength + 3;
                            break;

                        case CertificateItemTypes.Signature:
                            EnsureAvailable(data, i + 1, 2);
                            var signatureLength = BitConverter.ToUInt16(data, i + 1);
                            EnsureAvailable(data, i + 3, signatureLength);
                            Signature = new byte[signatureLength];
                            Array.Copy(data, i + 3, Signature, 0, signatureLength);
                            i += signatureLength + 3;
                            break;

                        default:
                            // Unknown types are assumed to carry the same 2-byte length prefix and
                            // are skipped, so they never reach SignData.
                            EnsureAvailable(data, i + 1, 2);
                            var itemLength = BitConverter.ToUInt16(data, i + 1);
                            EnsureAvailable(data, i + 3, itemLength);
                            i += itemLength;
                            i += 3;
                            break;
                    }
                }
                // ClientId and ExpieryDate may be absent and keep their defaults; only the key and
                // signature are required.
                if (PublicKey == null || Signature == null)
                {
                    throw new Exception("Certificate incomplete");
                }
                // The signed bytes are rebuilt from the parsed values, so item order and skipped
                // items in the input do not affect them.
                SignData = GetSignData();
            }
            else
            {
                throw new Exception("Certificate version unknow");
            }
        }

        public uint ClientId { get; }
        public byte[] PublicKey { get; }
        public DateTime ExpieryDate { get; }
        public byte[] Signature { get; private set; }
        private byte[] SignData { get; set; }

        /// <summary>
        /// Verify if the current certificate is valid with a CA public key
        /// </summary>
        /// <param name="caPublicKey">Certificate Authority public key</param>
        /// <returns>The certificate is valid</returns>
        public bool IsValid(byte[] caPublicKey)
        {
            // Checks the CA signature over SignData only; ExpieryDate is not compared with the
            // current time here.
            return SignatureProvider.VerifySignature(SignData, Signature, caPublicKey);
        }

        /// <summary>
        /// Verify a signatura with the public key of a certificate
        /// </summary>
        /// <param name="data">Data used to create the signature</param>
        /// <param name="signature">Signature to be tested</param>
        /// <returns>The signature is valid</returns>
        public bool VerifySignature(byte[] data, byte[] signature)
        {
            // Uses the certificate's own key, so this checks data signed by the client, not by the
            // CA.
            return SignatureProvider.VerifySignature(data, signature, PublicKey);
        }

        /// <summary>
        /// Convert the current certificate to an array of bytes
        /// </summary>
        /// <returns>Array with the current certificate</returns>
        public byte[] ToByteArray()
        {
            // Output is SignData followed by one Signature item: with 100 bytes of SignData and a
            // 71-byte signature, 100 + 3 + 71 = 174 bytes.
            var data = new byte[this.SignData.Length + 3 + this.Signature.Length];
            Array.Copy(this.SignData, data, this.SignData.Length);
            data[this.SignData.Length] = (byte)CertificateItemTypes.Signature;
            // Written in platform byte order, which matches how the constructor reads it back.
            var sizeBytes = BitConverter.GetBytes((ushort)this.Signature.Length);
            data[this.SignData.Length + 1] = sizeBytes[0];
            data[this.SignData.Length + 2] = sizeBytes[1];
            Array.Copy(this.Signature, 0, data, this.SignData.Length + 3, this.Signature.Length);
            return data;
        }

        private static void EnsureAvailable(byte[] data, int offset, int count)
        {
            // Compares remaining length with count rather than adding offset and count, so large
            // values cannot overflow int.
            if (offset < 0 || count < 0 || offset > data.Length || data.Length - offset < count)
            {
                throw new Exception("Certificate data truncated");
            }
        }

        /// <summary>
        /// Used only by Create, which fills in SignData and Signature afterwards.
        /// </summary>
        private Certificate(uint clientId, byte[] publicKey, DateTime expieryDate)
        {
            this.ClientId = clientId;
            this.PublicKey = publicKey;
            this.ExpieryDate = expieryDate;
        }

        private byte[] GetSignData()
        {
            var data = new List<byte>();

            //Version

            data.Add(0);

            //ClientId

            data.Add((byte)CertificateItemTypes.ClientId);
            data.AddRange(BitConverter.GetBytes(ClientId));

            //PublicKey

            data.Add((byte)CertificateItemTypes.PublicKey);
            data.AddRange(BitConverter.GetBytes((ushort)PublicKey.Length));
            data.AddRange(PublicKey);

            //ExpieryDate

            data.Add((byte)CertificateItemTypes.ExpieryDate);
            // Floor drops the time of day, so an expiry given at noon comes back as midnight after
            // a round trip.
            var expieryDate = (uint)Math.Floor((ExpieryDate - BaseDate).TotalDays);
            data.AddRange(BitConverter.GetBytes(expieryDate));

            return data.ToArray();
        }

        /// <summary>
        /// Create a certificate signed with the Certificate Authority key
        /// </summary>
        /// <param name="caPrivateKey">CA private key</param>
        /// <param name="clientId">Client's ID</param>
        /// <param name="publicKey">Client's public key</param>
        /// <param name="expieryDate">Expiration date of the certificate</param>
        /// <returns></returns>
        public static Certificate Create(byte[] caPrivateKey, uint clientId, byte[] publicKey, DateTime expieryDate)
        {
            // SignData must exist before signing, and Signature is computed over exactly those
            // bytes.
            var cert = new Certificate(clientId, publicKey, expieryDate);
            cert.SignData = cert.GetSignData();
            cert.Signature = SignatureProvider.GetSignature(cert.SignData, caPrivateKey);
            return cert;
        }
    }

    /// <summary>
    /// Byte values of the type tags in the encoded form; the constructor skips any other value.
    /// </summary>
    enum CertificateItemTypes : byte
    {
        ClientId = 1,
        ExpieryDate = 2,
        PublicKey = 3,
        Signature = 4,
    }
}
