/*
 * Shared base for ticket summary view models: it raises property-change events and exposes the
 * current time, which both derived classes re-announce from their one-second timers.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MobileTicket.Forms.Annotations;

namespace MobileTicket.Forms.Content.ViewModels
{
    public abstract class ETicketSynthesisBaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Reads the clock on every get, so a bound clock only moves when a change event for Now is
        /// raised.
        /// </summary>
        public DateTimeOffset Now => DateTimeOffset.Now;
        
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Called when the ticket is shown; each subclass decides what to load or which loading
        /// page to hide.
        /// </summary>
        public abstract void OnActivate();
    }
}
