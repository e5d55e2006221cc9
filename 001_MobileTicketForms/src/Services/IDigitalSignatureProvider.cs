/*
 * Generates key pairs and signatures over bytes, and reads or expires the certificate as bytes.
 */
using System.Threading.Tasks;
using braverix.acesscontrol.crypto;

namespace MobileTicket.Forms.Services
{
    public interface IDigitalSignatureProvider
    {
        KeyPair GenerateKeyPair();

        Task<byte[]> GenerateSignature(byte[] data);

        Task<byte[]> GetCertificate();

        Task ExpireCertificate();
    }
}
