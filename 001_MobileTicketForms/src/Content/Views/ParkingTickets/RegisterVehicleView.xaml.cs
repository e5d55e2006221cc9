/*
 * Sets up a vehicle registration page: the constructor resolves a view model, gives it this page's
 * navigation and a flag, and binds it before the XAML loads. The button handler passes clicks on
 * to the view model, behind a busy flag.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.ParkingTickets;
using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Content.Views.ParkingTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterVehicleView : ContentPage
    {
        /// <summary>
        /// Set only while RegisterVehicle runs, so it blocks repeat clicks only until that call
        /// returns.
        /// </summary>
        private bool _isRunning = false;
        public RegisterVehicleView(bool pmrOnly = false)
        {
            this.Title = Translations.REGISTERVEHICLEVIEW_TITLE;

            var viewModel = ServiceLocator.Current.GetInstance<RegisterVehicleViewModel>();
            viewModel.Navigation = this.Navigation;
            viewModel.IsPmr = pmrOnly;
            this.BindingContext = viewModel;

            // Runs after BindingContext is set, so bindings in the XAML resolve against the
            // prepared view model as it loads.
            InitializeComponent();
        }

        private void RegisterVehicleButton_Clicked(object sender, EventArgs e)
        {
            if (_isRunning) return;

            _isRunning = true;
            ((RegisterVehicleViewModel)this.BindingContext).RegisterVehicle();
            _isRunning = false;
        }
    }
}
