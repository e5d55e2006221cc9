/*
 * Describes a map place by id, position, label, pin type, icon and pin details. Only a change to
 * IsVisible raises PropertyChanged; the other properties notify no one when they are set.
 */
using System.ComponentModel;
using Xamarin.Forms.GoogleMaps;
using MobileTicket.Forms.Content.Models;

namespace MobileTicket.Forms.Content.ViewModels.HomePageMap
{
    public class Place : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }
        public Position Position { get; set; }

        private bool _isVisible;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // Setting the current value again raises no event.
                if (!_isVisible.Equals(value))
                {
                    _isVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
                }
            }
        }
        public string Label { get; set; }
        public PinType Type { get; set; }
        public BitmapDescriptor Icon { get; set; }

        public HomePagePin PinInfo { get; set; }
    }
}
