/*
 * Holds an orderable line's catalogue data and the chosen Quantity. BuyParkingOfferViewModel
 * orders the first line whose Quantity is above zero.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MobileTicket.Forms.Annotations;

namespace MobileTicket.Forms.Content.Models
{
    /// <summary>
    /// One product line of an order; only Quantity changes after the line is shown, so only it
    /// notifies.
    /// </summary>
    public class ProductOrderItem : INotifyPropertyChanged
    {
        private int _quantity;

        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public byte[] Picture { get; set; }

        /// <summary>
        /// Stored as a decimal, so BuyParkingOfferViewModel converts each offer's amount when it
        /// builds the line.
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// Nullable, so a line may have no display order.
        /// </summary>
        public int? DisplayOrder { get; set; }

        public int Quantity
        {
            get => _quantity;
            set
            {
                // An equal value returns early, so writing the same quantity raises no event.
                if (value == _quantity)
                    return;
                _quantity = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Nothing is raised when no view has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
