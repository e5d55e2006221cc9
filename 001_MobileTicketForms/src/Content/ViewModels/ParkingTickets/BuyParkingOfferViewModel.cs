using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Parking;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.Views;
using MobileTicket.Forms.Content.Views.ParkingTickets;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Services;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.ParkingTickets
{
    /// <summary>
    /// View model of the parking offer list of one profile. The tapped offer is ordered: an hourly
    /// offer first gets its end time chosen, any other offer goes straight to checkout.
    /// </summary>
    public class BuyParkingOfferViewModel
    {
        readonly IProvideProductConfigurationVersion _productConfigurationVersionProvider;
        readonly Dictionary<ProductOrderItem, Offer> _offers = new Dictionary<ProductOrderItem, Offer>();

        public BuyParkingOfferViewModel(IProvideProductConfigurationVersion productConfigurationVersionProvider)
        {
            _productConfigurationVersionProvider = productConfigurationVersionProvider;
        }

        public INavigation Navigation { get; internal set; }

        public VehicleModel Vehicle { get; set; }

        public List<ProductOrderItem> ProductOffers { get; } = new List<ProductOrderItem>();

        /// <summary>
        /// One line per offer, priced at the offer's amount; call it before the list is bound.
        /// </summary>
        public void SetOffers(IEnumerable<Offer> offers)
        {
            foreach (var offer in offers)
            {
                var item = new ProductOrderItem { Id = offer.Id, Name = offer.Name, Price = Convert.ToDecimal(offer.Amount) };
                _offers[item] = offer;
                ProductOffers.Add(item);
            }
        }

        /// <summary>
        /// Orders the first line whose quantity is set; nothing happens when none is.
        /// </summary>
        public async Task DoOrder()
        {
            var item = ProductOffers.FirstOrDefault(x => x.Quantity > 0);
            if (item == null)
            {
                return;
            }

            var offer = _offers[item];
            if (_productConfigurationVersionProvider.Get()?.GetProductType(offer.Id) == ProductOrderType.ParkingHours)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new SetParkingOfferView(Vehicle, offer), true);
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new CompleteOrderView(item, offer, Vehicle), true);
            }
        }
    }
}
