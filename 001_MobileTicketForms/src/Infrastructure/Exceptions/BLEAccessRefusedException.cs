/*
 * Defines an exception type whose four constructors, including the serialization one that rebuilds
 * it from SerializationInfo and StreamingContext, each pass their arguments unchanged to the
 * Exception base class.
 */
using System;
using System.Runtime.Serialization;

namespace MobileTicket.Forms.Infrastructure.Exceptions
{
    [Serializable]
    internal class BLEAccessRefusedException : Exception
    {
        public BLEAccessRefusedException()
        {
        }

        public BLEAccessRefusedException(string message) : base(message)
        {
        }

        public BLEAccessRefusedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected BLEAccessRefusedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
