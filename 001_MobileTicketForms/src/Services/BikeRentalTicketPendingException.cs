/*
 * Exception with no message or data; callers can tell it apart only by its type.
 */
using MobileTicket.Forms.Infrastructure.CustomException;
using System;

namespace MobileTicket.Forms.Services
{
    public class BikeRentalTicketPendingException : Exception
    {
        public BikeRentalTicketPendingException() : base()
        {
        }
    }
}
