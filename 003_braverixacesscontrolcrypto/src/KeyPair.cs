/*
 * Holds a private and a public key as byte arrays, with Base64 text views; GenerateKeyPair fills
 * them with DER-encoded key info.
 */
using System;

namespace braverix.acesscontrol.crypto
{
    public class KeyPair
    {
        public KeyPair(byte[] privateKey, byte[] publicKey)
        {
            this.PrivateKey = privateKey;
            this.PublicKey = publicKey;
        }

        public byte[] PrivateKey { get; set; }
        public byte[] PublicKey { get; set; }
        public string PrivateKeyBase64 => Convert.ToBase64String(PrivateKey);
        public string PublicKeyBase64 => Convert.ToBase64String(PublicKey);
    }
}
