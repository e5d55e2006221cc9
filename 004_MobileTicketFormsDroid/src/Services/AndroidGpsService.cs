/*
 * Checks and requests device location settings through Google Play Services, and relays GPS switch
 * changes as an event. The constructor builds one location settings request that TurnOnAsync and
 * GetGpsStatusAsync reuse. When the settings are not met, both methods ask the current activity to
 * show the system resolution dialog. SetGpsStatus raises OnGpsStatusChanged and is fed by
 * LocationSwitchStateReceiver.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Extensions;
using Android.Gms.Location;
using Android.Locations;

using Microsoft.AppCenter.Crashes;

using MobileTicket.Forms.Services;

using Plugin.CurrentActivity;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidGpsService : IGpsService
    {
        private LocationSettingsRequest.Builder _locationSettingsRequestBuilder;

        public event EventHandler<GpsStatusChangedEventArgs> OnGpsStatusChanged;

        public AndroidGpsService()
        {
            // The request asks for updates every 60,000 ms, never faster than every 1,000 ms, at
            // high accuracy. It only describes what the settings check must allow.
            long gpsUpdateInterval = (long)TimeSpan.FromMinutes(1).TotalMilliseconds;
            long gpsFastestInterval = (long)TimeSpan.FromSeconds(1).TotalMilliseconds;

            var locationRequest = LocationRequest.Create()
                .SetPriority(LocationRequest.PriorityHighAccuracy)
                .SetInterval(gpsUpdateInterval)
                .SetFastestInterval(gpsFastestInterval);

            _locationSettingsRequestBuilder = new LocationSettingsRequest.Builder().AddLocationRequest(locationRequest);
            // Sets the settings request to always show the resolution dialog.
            _locationSettingsRequestBuilder.SetAlwaysShow(true);
        }

        public async Task TurnOnAsync()
        {
            try
            {
                // Only the exception path matters here. Success means the settings already satisfy
                // the request, so the result is discarded.
                _ = await LocationServices.GetSettingsClient(Application.Context).CheckLocationSettings(_locationSettingsRequestBuilder.Build());
            }
            catch (ResolvableApiException resolvableException)
            {
                if (resolvableException.StatusCode == CommonStatusCodes.ResolutionRequired)
                {
                    // The status code doubles as the request code, so the activity receives that
                    // same value back with the dialog's result.
                    resolvableException.Status.StartResolutionForResult(CrossCurrentActivity.Current.Activity, resolvableException.StatusCode);
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }

        public async Task<bool> GetGpsStatusAsync()
        {
            try
            {
                LocationSettingsResult locationSettingsResult = await LocationServices.GetSettingsClient(Application.Context)
                    .CheckLocationSettingsAsync(_locationSettingsRequestBuilder.Build());
                // True when the check succeeds and location is usable under the current settings.
                return locationSettingsResult.LocationSettingsStates.IsLocationUsable;
            }
            catch (ResolvableApiException resolvableException)
            {
                // Location settings are not satisfied, show the user a dialog
                if (resolvableException.StatusCode == CommonStatusCodes.ResolutionRequired)
                {
                    resolvableException.Status.StartResolutionForResult(
                        CrossCurrentActivity.Current.Activity,
                        resolvableException.StatusCode);
                }

                // The method reports true as soon as the resolution dialog has been started,
                // before the user answers it.
                return true;
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);

                // Any other failure is logged and reported as false.
                return false;
            }
        }

        public bool IsGpsLanched()
        {
            bool isGpsEnabled = false;

            // Only the GPS provider is checked, so network-based location does not count.
            LocationManager locationManager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
            if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                isGpsEnabled = false;
            }
            else
            {
                isGpsEnabled = true;
            }

            return isGpsEnabled;
        }

        public void SetGpsStatus(bool isGpsEnabled)
        {
            OnGpsStatusChanged?.Invoke(this, new GpsStatusChangedEventArgs(isGpsEnabled));
        }
    }
}
