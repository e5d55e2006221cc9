/*
 * Converts a Guid to and from a byte order in which each of the first three fields reads
 * big-endian, by reversing those fields of the .NET byte layout. The swap undoes itself, so one
 * helper serves both directions.
 */
using System;
using System.Linq;

namespace MobileTicket.Forms.ExtensionMethods
{
    static class GuidExtension
    {
        public static byte[] ToLinearByteArray(this Guid guid)
        {
            return ReverseBytes(guid.ToByteArray());
        }

        /// <summary>
        /// Bytes 0-3, 4-5 and 6-7 are each reversed and bytes 8-15 are copied unchanged; the input
        /// needs at least 16 bytes.
        /// </summary>
        private static byte[] ReverseBytes(byte[] orig)
        {
            byte[] first = new byte[4];
            Array.Copy(orig, 0, first, 0, 4);
            Array.Reverse(first);

            byte[] second = new byte[2];
            Array.Copy(orig, 4, second, 0, 2);
            Array.Reverse(second);

            byte[] third = new byte[2];
            Array.Copy(orig, 6, third, 0, 2);
            Array.Reverse(third);

            byte[] newBytes = new byte[16];
            Array.Copy(first, 0, newBytes, 0, 4);
            Array.Copy(second, 0, newBytes, 4, 2);
            Array.Copy(third, 0, newBytes, 6, 2);
            Array.Copy(orig, 8, newBytes, 8, 8);
            return newBytes;

        }

        public static Guid FromLinearByteArray(this byte[] bytes)
        {
            return new Guid(ReverseBytes(bytes));
        }
    }
}
