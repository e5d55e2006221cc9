/*
 * Returns the streets as a list, without async or cancellation.
 */
using System.Collections.Generic;

namespace MobileTicket.Forms.Services
{
    public interface IStreetLineService
    {
        List<Street> GetStreets();
    }
}
