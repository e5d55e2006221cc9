using System;
using Braverix.MTicket.Shared.Transport;
using CommonServiceLocator;
using MobileTicket.Forms.Configuration;

namespace MobileTicket.Forms.Content.Models
{
    public class TravelProductActivatedModel : ProductActivatedModel
    {
        public int ActivationId { get; }

        public int ProductId { get; }

        public string Name { get; }

        public int PassengerCount { get; }

        public string Barcode { get; set; }

        public DateTimeOffset? BarcodeExpirationDate { get; set; }

        /// <summary>
        /// Set when the last barcode renewal gave no result, so the old barcode is still shown.
        /// </summary>
        public bool FailedRenew { get; set; }

        public TravelProductActivatedModel(ProductActivationResult activation)
        {
            ActivationId = activation.ActivationId;
            ProductId = activation.ProductId;
            Name = activation.Name;
            PassengerCount = activation.PassengerCount;
            ActivatedAt = activation.ActivatedAt;
            ValidUntil = activation.ValidUntil;
            Barcode = activation.Barcode;
            BarcodeExpirationDate = activation.BarcodeExpirationDate;

            // Refreshes remaining time and progress every second on the main thread and checks
            // expiry.
            Timer = new System.Threading.Timer((_) => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { OnPropertyChanged(nameof(ValidUntil)); OnPropertyChanged(nameof(Progress)); CheckExpiration(); }), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// The ticket stays on screen for the configured display duration after expiry, the same
        /// window after which the activations provider drops it.
        /// </summary>
        protected sealed override void CheckExpiration()
        {
            if (!IsExpired && DateTimeOffset.Compare(ValidUntil, DateTimeOffset.Now) < 0)
            {
                IsExpired = true;
            }

            if (IsExpired && ValidUntil.Add(ServiceLocator.Current.GetInstance<IProvideActivationDiplayInformation>().DisplayTicketAfterExpirationDuration) < DateTimeOffset.UtcNow)
            {
                ExpirationOccured?.Invoke();
                // Cleared so the handler runs only once.
                ExpirationOccured = null;
            }
        }
    }
}
