/*
 * Event payload saying whether GPS is enabled; the value is fixed when the instance is
 * constructed.
 */
using System;
using MobileTicket.Forms.Localisation;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;

namespace MobileTicket.Forms.Services
{
    public class GpsStatusChangedEventArgs : EventArgs
    {
        private bool isGpsEnabled;
        public bool GpsEnabled => isGpsEnabled;

        public GpsStatusChangedEventArgs(bool isGpsEnabled)
        {
            this.isGpsEnabled = isGpsEnabled;
        }
    }
}
