/*
 * Lists travel products from the cached product configuration so they can be bought, keeps running
 * cart totals, and passes the chosen items to the order page. DoLoad rebuilds the item list and
 * subscribes to each item's PropertyChanged. Any change to an item's Quantity recomputes the
 * totals over the whole list, and DoOrder forwards the items with a positive quantity.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.Views;
using MobileTicket.Forms.Services;
using Braverix.MTicket.Shared.ConfigVersion;
using Xamarin.Forms;
using MobileTicket.Forms.ExtensionMethods;
using System;

namespace MobileTicket.Forms.Content.ViewModels.TravelTickets
{
    public class BuyTravelTicketsViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<ProductOrderItem> _productOrderItems;
        private decimal _cartAmount;
        private int _cartQuantity;

        public ObservableCollection<ProductOrderItem> ProductOrderItems
        {
            get => _productOrderItems;
            set
            {
                if (Equals(value, _productOrderItems))
                {
                    return;
                }

                _productOrderItems = value;
                OnPropertyChanged();
            }
        }

        public INavigation Navigation { get; internal set; }
        private readonly IProvideProductConfigurationVersion _productConfigurationVersionProvider;
        private readonly ILoadingPageService _loadingPageService;

        public decimal CartAmount
        {
            get => _cartAmount;
            set
            {
                if (value == _cartAmount) return;
                _cartAmount = value;
                OnPropertyChanged();
            }
        }

        public int CartQuantity
        {
            get => _cartQuantity;
            set
            {
                if (value == _cartQuantity) return;
                _cartQuantity = value;
                OnPropertyChanged();
            }
        }

        public BuyTravelTicketsViewModel(IProvideProductConfigurationVersion productConfigurationVersionProvider, ILoadingPageService loadingPageService)
        {
            _productConfigurationVersionProvider = productConfigurationVersionProvider;
            _loadingPageService = loadingPageService;
            ProductOrderItems = new ObservableCollection<ProductOrderItem>();
        }

        /// <summary>
        /// Recomputes both totals from scratch over every item instead of applying the change
        /// alone. Each price is rounded to two decimals away from zero, multiplied by the quantity,
        /// and the line total is rounded again. For example, a price of 1.005 becomes 1.01, and a
        /// quantity of 3 gives 3.03.
        /// </summary>
        private void ProductOrderItemsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Quantity")
            {
                var (cartAmount, cartQuantity) = ProductOrderItems.Aggregate(
                    seed: 
                    (cartAmount: decimal.Zero, cartQuantity: 0), 
                    func: 
                    (seed, item) =>
                        (
                            cartAmount: seed.cartAmount + Math.Round(item.Quantity*Math.Round(item.Price, 2, MidpointRounding.AwayFromZero)
                            , 2, MidpointRounding.AwayFromZero), 
                            cartQuantity: seed.cartQuantity + item.Quantity
                        )
                );

                CartAmount = cartAmount;
                CartQuantity = cartQuantity;
            }
        }

        public void DoLoad()
        {
            var configurationVersion = _productConfigurationVersionProvider.Get();
            // Without a loaded configuration the current items and totals are left unchanged.
            if (configurationVersion == null)
            {
                return;
            }

            // Handlers are detached from the old items before clearing, so their later quantity
            // changes cannot alter the new totals. The totals then restart at zero.
            if(ProductOrderItems.Count > 0)
            {
                foreach (var productOrderItem in ProductOrderItems)
                {
                    productOrderItem.PropertyChanged -= ProductOrderItemsPropertyChanged;
                }

                ProductOrderItems.Clear();
                CartAmount = 0;
                CartQuantity = 0;
            }

            foreach (var productOrderItem in configurationVersion
                                                .ToDisplayOrderedProductOrderItems(
                                                    ProductOrderType.Travel
                                                )
            )
            {
                // The handler is attached before the item is added, so every listed item updates
                // the totals.
                productOrderItem.PropertyChanged += ProductOrderItemsPropertyChanged;
                ProductOrderItems.Add(productOrderItem);
            }
            // The collection instance is unchanged, so the setter never fires and the notification
            // is raised by name.
            OnPropertyChanged("ProductOrderItems");
        }

        public async Task DoOrder()
        {
            // Takes a snapshot of only the items with a positive quantity, which the order page
            // receives.
            var productsWithQuantity = ProductOrderItems.Where(x => x.Quantity > 0).ToArray();

            await Application.Current.MainPage.Navigation.PushAsync(new CompleteOrderView(productsWithQuantity), true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
