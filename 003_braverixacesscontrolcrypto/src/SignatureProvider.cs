using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace braverix.acesscontrol.crypto
{
    public class SignatureProvider
    {
        /// <summary>
        /// Create a new pair of Elliptic Curve keys
        /// </summary>
        /// <returns>The new pair of keys</returns>
        public static KeyPair GenerateKeyPair()
        {
            var generator = new ECKeyPairGenerator("ECDSA");
            var rnd = new SecureRandom();

            // Keys use the secp256k1 curve. Certificates and signatures only verify with keys on
            // the same curve.
            var ecSpec = SecNamedCurves.GetByName("secp256k1");
            ECKeyGenerationParameters prms = new ECKeyGenerationParameters(new ECDomainParameters(ecSpec.Curve, ecSpec.G, ecSpec.N, ecSpec.H, ecSpec.GetSeed()), rnd);

            generator.Init(prms);
            var pair = generator.GenerateKeyPair();
            // The private key is stored as PKCS#8 PrivateKeyInfo and the public key as X.509
            // SubjectPublicKeyInfo, both DER. These are the forms PrivateKeyFactory and
            // PublicKeyFactory parse below.
            return new KeyPair(PrivateKeyInfoFactory.CreatePrivateKeyInfo(pair.Private).GetDerEncoded(), SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(pair.Public).GetDerEncoded());
        }

        /// <summary>
        /// Create a new digital signature
        /// </summary>
        /// <param name="data">Data to be signed</param>
        /// <param name="privateKey">Private key</param>
        /// <returns>The signature</returns>
        public static byte[] GetSignature(byte[] data, byte[] privateKey)
        {
            // Signing hashes the data with SHA-256 and then applies ECDSA. The result is the
            // DER-encoded signature that VerifySignature expects.
            var signer = SignerUtilities.GetSigner("SHA256withECDSA");
            // The cast requires an EC private key. Any other key type in the DER data fails here.
            var priv = (Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters)PrivateKeyFactory.CreateKey(privateKey);
            signer.Init(true, priv);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.GenerateSignature();
        }

        /// <summary>
        /// Check signature
        /// </summary>
        /// <param name="data">Data signed</param>
        /// <param name="signature">signature to be checked</param>
        /// <param name="publicKey">Publice key</param>
        /// <returns>Is the signature good or not</returns>
        public static bool VerifySignature(byte[] data, byte[] signature, byte[] publicKey)
        {
            var signer = SignerUtilities.GetSigner("SHA256withECDSA");
            // The public key must be an EC SubjectPublicKeyInfo, or the cast fails. A signature
            // that is wrong for the data returns false rather than throwing.
            var pub = (Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters)PublicKeyFactory.CreateKey(publicKey);
            signer.Init(false, pub);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.VerifySignature(signature);
        }
    }
}
