/*
 * Defines an exception whose Message is exactly the text passed to the constructor, which may be
 * null.
 */
using System;

namespace MobileTicket.Forms.Infrastructure.CustomException
{
    public class BusinessException : Exception
    {
        private string? _message;

        public override string? Message => _message;

        public BusinessException(string? message)
        {
            _message = message;
        }
    }
}
