/*
 * Tracks an activated parking product. The constructor copies the validity window, vehicle, zone,
 * extension flag and both notification ids from a ParkingTicketModel. It then starts a one-second
 * timer that, on the main thread, raises change notices for ValidUntil and Progress and runs
 * CheckExpiration. IsExpired turns true as soon as the end time passes. ExpirationOccured waits a
 * further 30 minutes and is cleared after it fires.
 */
using System;
using System.Runtime.CompilerServices;

namespace MobileTicket.Forms.Content.Models
{
    public class ParkingProductActivatedModel : ProductActivatedModel
    {
        public VehicleModel Vehicle { get; set; }

        public string AssetUri { get; set; }

        public string ParkingZone { get; set; }

        public bool CanExtend { get; set; }

        public ParkingProductActivatedModel(ParkingTicketModel parkingTicket)
        {
            ActivatedAt = parkingTicket.StartValidity;
            ValidUntil = parkingTicket.EndValidity;
            Vehicle = new VehicleModel(parkingTicket.VehicleName, parkingTicket.VehicleLicensePlate, parkingTicket.VehicleIsPmr);
            AssetUri = parkingTicket.AssetUri;
            CanExtend = parkingTicket.CanExtend;
            ParkingZone = parkingTicket.ParkingZone;
            WillExpireNotificationId = parkingTicket.WillExpireNotificationId;
            ExpireNotificationId = parkingTicket.ExpireNotificationId;

            Timer = new System.Threading.Timer((_) => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { OnPropertyChanged(nameof(ValidUntil)); OnPropertyChanged(nameof(Progress)); CheckExpiration(); }), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        protected sealed override void CheckExpiration()
        {
            if (!IsExpired)
            {
                // A default ValidUntil counts as "no end time", so such a product never expires.
                if (ValidUntil != default(DateTimeOffset) && DateTimeOffset.Compare(ValidUntil, DateTimeOffset.Now) < 0)
                {
                    IsExpired = true;
                }
            }

            // DateTimeOffset compares instants, so mixing Now and UtcNow is harmless. Example:
            // with an end at 10:00, IsExpired turns true on the first tick after 10:00, and the
            // event fires on the first tick after 10:30.
            if (IsExpired && ValidUntil != default(DateTimeOffset) && ValidUntil.AddMinutes(30) < DateTimeOffset.UtcNow)
            {
                ExpirationOccured?.Invoke();
                ExpirationOccured = null;
            }
        }
    }
}
