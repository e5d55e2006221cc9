/*
 * Checks the certificate rules the gate exchange depends on. A certificate created with the CA's
 * private key validates only against the CA's public key. It verifies signatures made with the
 * private key that matches the public key it carries, and it keeps its fields through its byte
 * form. Malformed bytes are refused with fixed messages. One CA key pair is shared by all facts,
 * and each fact makes its own client key pair.
 */
using System;
using System.Linq;
using System.Text;
using braverix.acesscontrol.crypto;
using Xunit;

namespace MobileTicket.Tests
{
    /// <summary>
    /// The rules that the Bluetooth gate job rests on: certificates signed by the CA and
    /// challenge signatures made with the phone's key pair.
    /// </summary>
    public class CertificateTests
    {
        /// <summary>
        /// Generated once, when the class is first used, and shared by every fact: the field is
        /// static, while xUnit makes a new instance for each fact.
        /// </summary>
        private static readonly KeyPair Ca = SignatureProvider.GenerateKeyPair();

        [Fact]
        public void CertificateIsValidOnlyForItsCaPublicKey()
        {
            var client = SignatureProvider.GenerateKeyPair();
            var certificate = Certificate.Create(Ca.PrivateKey, 42, client.PublicKey, DateTime.UtcNow.AddDays(30));

            Assert.True(certificate.IsValid(Ca.PublicKey));
            // A freshly generated key pair stands for any key other than the CA's, so validation
            // against it must fail.
            Assert.False(certificate.IsValid(SignatureProvider.GenerateKeyPair().PublicKey));
        }

        [Fact]
        public void ChallengeSignatureVerifiesAgainstCertificateAndFailsOnChangedData()
        {
            var client = SignatureProvider.GenerateKeyPair();
            var certificate = Certificate.Create(Ca.PrivateKey, 7, client.PublicKey, DateTime.UtcNow.AddDays(1));
            var challenge = Encoding.ASCII.GetBytes("gate-challenge-0001");

            // Signed with the client's private key, whose public key the certificate was created
            // with.
            var signature = SignatureProvider.GetSignature(challenge, client.PrivateKey);

            Assert.True(certificate.VerifySignature(challenge, signature));
            // One changed character in the challenge must make the same signature fail.
            Assert.False(certificate.VerifySignature(Encoding.ASCII.GetBytes("gate-challenge-0002"), signature));
        }

        [Fact]
        public void CertificateSurvivesItsByteForm()
        {
            var client = SignatureProvider.GenerateKeyPair();
            var expiry = new DateTime(2027, 3, 4, 18, 0, 0, DateTimeKind.Utc);
            var bytes = Certificate.Create(Ca.PrivateKey, 123456, client.PublicKey, expiry).ToByteArray();

            var parsed = new Certificate(bytes);

            Assert.Equal(123456u, parsed.ClientId);
            Assert.Equal(client.PublicKey, parsed.PublicKey);
            // The assertion expects only the day back, so the time of day given at creation is not
            // kept by the byte form.
            Assert.Equal(expiry.Date, parsed.ExpieryDate);
            Assert.True(parsed.IsValid(Ca.PublicKey));
            // Serialising the parsed certificate again must give exactly the same bytes.
            Assert.Equal(bytes, parsed.ToByteArray());
        }

        [Fact]
        public void TruncatedOrUnknownCertificateBytesAreRefused()
        {
            var client = SignatureProvider.GenerateKeyPair();
            var bytes = Certificate.Create(Ca.PrivateKey, 1, client.PublicKey, DateTime.UtcNow.AddDays(1)).ToByteArray();

            // Assert.Throws matches exactly Exception, not a subclass. Cutting five bytes from the
            // end and keeping only the first six bytes give two different messages.
            Assert.Equal("Certificate data truncated", Assert.Throws<Exception>(() => new Certificate(bytes.Take(bytes.Length - 5).ToArray())).Message);
            Assert.Equal("Certificate incomplete", Assert.Throws<Exception>(() => new Certificate(bytes.Take(6).ToArray())).Message);
            // Cloned so the original bytes stay untouched; changing only the first byte is enough
            // to make the version unknown.
            var otherVersion = (byte[])bytes.Clone();
            otherVersion[0] = 1;
            Assert.Equal("Certificate version unknow", Assert.Throws<Exception>(() => new Certificate(otherVersion)).Message);
        }
    }
}
