/*
 * Writes text encrypted to a file path and reads it back decrypted.
 */
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public interface ICypherFileService
    {
        Task Configure();

        void StoreEncrypted(string filePath, string plainText);

        string ReadEncrypted(string filePath);
    }
}
