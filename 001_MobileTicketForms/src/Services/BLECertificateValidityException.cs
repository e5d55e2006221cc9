/*
 * Exception that the BLE door-opening flow catches on its own: its message becomes the closed-door
 * error, then the stored certificate is expired and a new HTTP client is requested. The
 * constructors follow the standard Exception pattern, including serialization.
 */
using System;
using System.Runtime.Serialization;

namespace MobileTicket.Forms.Services
{
    [Serializable]
    internal class BLECertificateValidityException : Exception
    {
        public BLECertificateValidityException()
        {
        }

        public BLECertificateValidityException(string message) : base(message)
        {
        }

        public BLECertificateValidityException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected BLECertificateValidityException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
