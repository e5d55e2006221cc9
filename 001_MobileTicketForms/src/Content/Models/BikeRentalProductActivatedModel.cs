/*
 * Tracks an activated bike-rental product. The constructor copies the validity window, identity
 * and pin from a BikeRentalTicketProductModel. It then starts a one-second timer that, on the main
 * thread, raises change notices for ValidUntil and Progress and runs CheckExpiration. Expiry here
 * needs two things: the end time has passed, and the bike service returns no bikes. Once both
 * hold, ExpirationOccured is raised and then cleared, so it fires at most once.
 */
using System;
using System.Linq;
using System.Threading;
using MobileTicket.Forms.Services;
using CommonServiceLocator;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.Models
{
    public class BikeRentalProductActivatedModel : ProductActivatedModel
    {
        public int BikeRentsPendingCount { get; set; }

        public string Identity { get; set; }

        public string Pin { get; set; }

        public decimal BikeRentsEstimateAmount { get; set; }

        private bool _isRentalDone;
        public bool IsRentalDone
        {
            get { return _isRentalDone; }
            set
            {
                // Notifies only on a real change, so repeated ticks setting true raise nothing.
                if (!object.Equals(value, _isRentalDone))
                {
                    _isRentalDone = value; OnPropertyChanged(nameof(IsRentalDone));
                }
            }
        }

        public BikeRentalProductActivatedModel(BikeRentalTicketProductModel ticketProductModel)
        {
            ActivatedAt = ticketProductModel.StartValidityDate;
            ValidUntil = ticketProductModel.EndValidityDate;
            Identity = ticketProductModel.Identity;
            Pin = ticketProductModel.Pin;

            // The first tick comes one second after construction. The callback marshals to the
            // main thread, where the bound properties and CheckExpiration run.
            Timer = new Timer((_) => Device.BeginInvokeOnMainThread(() => { OnPropertyChanged(nameof(ValidUntil)); OnPropertyChanged(nameof(Progress)); CheckExpiration(); }), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// This is async void, so each timer tick starts a check that nobody awaits. The bike query
        /// runs only while the product is not both expired and done.
        /// </summary>
        protected sealed override async void CheckExpiration()
        {
            if (!IsExpired || !IsRentalDone)
            {
                if (ValidUntil != default(DateTimeOffset) && DateTimeOffset.Compare(ValidUntil, DateTimeOffset.Now) < 0)
                {
                    // Records whether expiry was already seen, so that only the first expired tick
                    // replaces the timer. Later minute ticks with bikes still out keep the
                    // one-minute timer.
                    var wasExpired = IsExpired;
                    IsExpired = true;

                    if (!(await ServiceLocator.Current.GetInstance<IBikeRentalService>().GetBikes(CancellationToken.None)).Any())
                    {
                        IsRentalDone = true;
                    }
                    else if (!wasExpired)
                    {
                        // Bikes are still out, so checks slow to once a minute; the earlier timer
                        // is disposed so it stops asking for the bikes every second.
                        Timer?.Dispose();
                        Timer = new Timer((_) => Device.BeginInvokeOnMainThread(() => { OnPropertyChanged(nameof(ValidUntil)); OnPropertyChanged(nameof(Progress)); CheckExpiration(); }), null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
                    }
                }
            }

            // This runs after the awaited query, so the tick that finds no bikes also raises the
            // event at once.
            if (IsExpired && IsRentalDone)
            {
                ExpirationOccured?.Invoke();
                ExpirationOccured = null;
            }
        }
    }
}
