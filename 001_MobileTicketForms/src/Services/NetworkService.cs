/*
 * Wraps Xamarin.Essentials connectivity and publishes a "ConnectivityChanged" MessagingCenter
 * message, sent from Application.Current, both when the OS reports a network change and when
 * callers record a new API connection status. GetStatusCode combines the device's network access
 * and that API status into a one-letter code.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MobileTicket.Forms.Services
{
    public class NetworkService : INetworkService
    {
        public string ConnectivityChangedMessage()
        {
            return "ConnectivityChanged";
        }
        public ApiConnectionStatus Status { get; set; }
        public NetworkService()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        ~NetworkService()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }

        public bool HasInternet()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        /// <summary>
        /// Use this instead of assigning Status so subscribers hear of the change. Before an
        /// Application exists, the status is stored but no message goes out.
        /// </summary>
        public void SetApiConnectionStatus(ApiConnectionStatus status)
        {
            Status = status;
            if (Application.Current != null)
            {
                MessagingCenter.Send(Application.Current, ConnectivityChangedMessage());
            }
        }

        public string GetStatusCode()
        {
            switch (Connectivity.NetworkAccess)
            {
                case NetworkAccess.Unknown:
                    return "U";
                case NetworkAccess.None:
                    return "N";
                case NetworkAccess.Local:
                    return "L";
                case NetworkAccess.ConstrainedInternet:
                    return "C";
                case NetworkAccess.Internet:
                    // Internet access with the API marked KO yields "F". This separates a
                    // reachable network with a failing backend from full service.
                    if (Status == ApiConnectionStatus.KO)
                        return "F"; //FailOver
                    return "I"; //Internet
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            Xamarin.Forms.MessagingCenter.Send(Application.Current, ConnectivityChangedMessage());
        }
    }
}
