/*
 * Marks a byte array for encoding with a two-byte length prefix in BLE commands instead of one
 * byte.
 */
namespace MobileTicket.Forms.Services
{
    class BigByteArray
    {
        internal BigByteArray(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
