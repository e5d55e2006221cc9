using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using MobileTicket.Forms.Annotations;

namespace MobileTicket.Forms.Content.Models
{
    /// <summary>
    /// Activated product shown in the home strip and the ticket carousel. Subclasses start the
    /// Timer that refreshes the remaining time and call CheckExpiration, which raises
    /// ExpirationOccured once the product has to leave the list.
    /// </summary>
    public abstract class ProductActivatedModel : INotifyPropertyChanged, IDisposable
    {
        private bool _isExpired;

        public DateTimeOffset ActivatedAt { get; set; }

        public DateTimeOffset ValidUntil { get; set; }

        public bool IsExpired
        {
            get => _isExpired;
            set
            {
                if (value == _isExpired)
                    return;
                _isExpired = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Elapsed fraction of the validity window, e.g. activated 10:00, valid until 11:00, now
        /// 10:15 gives 0.25; it goes above 1 after expiry.
        /// </summary>
        public double Progress => (double)(DateTimeOffset.UtcNow.Ticks - ActivatedAt.UtcTicks) / (ValidUntil.UtcTicks - ActivatedAt.UtcTicks);

        public Action ExpirationOccured { get; set; }

        public int WillExpireNotificationId { get; set; }

        public int ExpireNotificationId { get; set; }

        protected Timer Timer { get; set; }

        protected abstract void CheckExpiration();

        /// <summary>
        /// Stops the refresh timer, so the model no longer raises changes nor expiration.
        /// </summary>
        public void Dispose()
        {
            Timer?.Dispose();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
