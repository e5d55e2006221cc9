/*
 * Shows one vehicle's parking offer profiles: the constructor fills a service-located view model
 * with navigation, vehicle and profiles, binds it, then loads the XAML; the back button pops the
 * main page's navigation stack.
 */
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels.ParkingTickets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.ParkingTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParkingOfferProfilesView : ContentPage
    {
        public ParkingOfferProfilesView(VehicleModel vehicle, IEnumerable<Braverix.MTicket.Shared.Parking.Profile> profiles)
        {
            Title = vehicle.LicensePlate;

            var vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<ParkingOfferProfilesViewModel>();
            vm.Navigation = Navigation;
            vm.Vehicle = vehicle;

            // Wrapped in an ObservableCollection so bindings see later adds and removes.
            vm.Profiles = new ObservableCollection<Braverix.MTicket.Shared.Parking.Profile>(profiles);
            BindingContext = vm;

            InitializeComponent();
        }

        private async void GoBackButton_Clicked(object sender, EventArgs e)
        {
            // Pops through the application's main page rather than this page's own Navigation,
            // with animation.
            await (Xamarin.Forms.Application.Current.MainPage).Navigation.PopAsync(true);
        }
    }
}
