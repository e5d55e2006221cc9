/*
 * Parking offer calls keyed by asset URI: listing offer profiles for a vehicle, recalculating an
 * offer, finding the minimal offer for an amount, extending an hourly offer by licence plate, and
 * answering IsPmrLd for an asset and vehicle.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Parking;

namespace MobileTicket.Forms.Services
{
    public interface IProvideParkingOffer
    {
        Task<IEnumerable<Profile>> GetParkingOfferList(string assetUri, int vehicleId, CancellationToken cancellationToken);

        Task<Offer> UpdateParkingOffer(CalculateOfferRequest calculateOfferRequest, CancellationToken cancellationToken);

        Task<Offer> GetMinimalParkingOfferFromAmount(CalculateMinimalOfferRequest calculateOfferRequest, CancellationToken cancellationToken);

        Task<Offer> ExtendParkingHourlyOffer(string assetUri, string licensePlate, CancellationToken cancellationToken);

        Task<bool> IsPmrLd(string assetUri, int vehicleId, CancellationToken cancellationToken);
    }
}
