/*
 * Code-behind for a page that lists vehicles, backed by a view model taken from the service
 * locator. The constructor gives the view model the page's navigation and the asset and pmrOnly
 * options before binding to it. List taps and the register button first check for internet;
 * without it they show an alert and pop to the root page. Swipe-menu deletes go straight to the
 * view model, and Activate passes shell activation on to it.
 */
using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.ParkingTickets;
using MobileTicket.Forms.Infrastructure.Navigation;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Braverix.MTicket.Shared.Vehicle;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.ParkingTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleListView : ContentPage,IActivateOnShellChange
    {
        /// <summary>
        /// Blocks a second register tap while the first is still awaiting the alert or navigation;
        /// it is reset on both exit paths.
        /// </summary>
        bool _isRunningRegister = false;
        readonly VehicleListViewModel _vm;

        public VehicleListView(string assetUri = null, bool pmrOnly = false)
        {
            _vm = ServiceLocator.Current.GetInstance<VehicleListViewModel>();
            
            // Set before binding so the view model can push and pop pages from this page's stack.
            _vm.Navigation = Navigation;
            _vm.AssetUri = assetUri;
            _vm.PmrOnly = pmrOnly;

            Title = Translations.VEHICLELISTVIEWMODEL_TITLE;
            BindingContext = _vm;
            InitializeComponent();
            // Must run after InitializeComponent, because VehicleList only exists once the XAML is
            // loaded.
            VehicleList.On<iOS>().SetGroupHeaderStyle(GroupHeaderStyle.Grouped);
        }


        private void MenuItem_OnClicked(object sender, EventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                if (menuItem.CommandParameter is VehicleResult vehicle)
                {
                    if (BindingContext is VehicleListViewModel vm)
                    {
                        // The task is not awaited, so the handler returns while the delete is
                        // still running.
                        vm.DeleteVehicle(vehicle).ConfigureAwait(true);
                    }
                }
            }
        }


        private async void RegisterVehicleButton_Clicked(object sender, EventArgs e)
        {

            if (_isRunningRegister)
            {
                return;
            }

            _isRunningRegister = true;

            var networkService = ServiceLocator.Current.GetInstance<INetworkService>();
            if (!networkService.HasInternet())
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                    Translations.GLOBAL_ERRORMODAL_NETWORKDISCONNECTED,
                    Translations.GLOBAL_ERRORMODAL_RETURN);

                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopToRootAsync();
                _isRunningRegister = false;
                return;
            }

            // The pmrOnly option is carried over so the registration page uses the same setting.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new RegisterVehicleView(_vm.PmrOnly), true);
            _isRunningRegister = false;
        }

        async void VehicleList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection removes the highlight and lets the same row be tapped again.
            VehicleList.SelectedItem = null;
            var networkService = ServiceLocator.Current.GetInstance<INetworkService>();
            if (!networkService.HasInternet())
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                    Translations.GLOBAL_ERRORMODAL_NETWORKDISCONNECTED,
                    Translations.GLOBAL_ERRORMODAL_RETURN);

                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopToRootAsync();
                return;
            }

            // The cast assumes every list item is a VehicleResult.
            await _vm.Pay((VehicleResult)e.Item);
        }

        public void Activate()
        {
            _vm.OnActivate();
        }
    }
}
