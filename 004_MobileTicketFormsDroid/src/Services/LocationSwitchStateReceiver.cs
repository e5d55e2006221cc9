/*
 * Broadcast receiver that forwards GPS switch changes to the GPS service, which then raises its
 * status event.
 */
using Android.Content;
using Android.Locations;

using MobileTicket.Forms.Services;

namespace MobileTicket.Forms.Droid.Services
{
    public class LocationSwitchStateReceiver : BroadcastReceiver
    {
        private readonly IGpsService _gpsService;

        public LocationSwitchStateReceiver(IGpsService gpsService)
        {
            _gpsService = gpsService;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // Reacts only to the providers-changed broadcast and reports whether the GPS provider
            // itself, not location in general, is now on.
            if ("android.location.PROVIDERS_CHANGED".Equals(intent.Action))
            {
                LocationManager locationManager = (LocationManager)context.GetSystemService(Context.LocationService);
                bool isGpsEnable = locationManager.IsProviderEnabled(LocationManager.GpsProvider);
                _gpsService.SetGpsStatus(isGpsEnable);
            }
        }
    }
}
