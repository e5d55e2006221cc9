/*
 * The form binds the four notifying properties. RegisterVehicle packs them into a
 * RegisterVehicleRequest, awaits the service, then pops this page. Navigation must be set before
 * RegisterVehicle runs, because a successful call ends with PopAsync on it. Failures become alerts
 * and are not rethrown, so nothing reaches the caller.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.AppCenter.Crashes;
using Braverix.MTicket.Shared.Vehicle;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.ParkingTickets
{
    /// <summary>
    /// View model of the vehicle registration form: sends the plate, name and disability badge
    /// flag, then goes back to the vehicle list, which reloads on the VehicleCreated message.
    /// </summary>
    public class RegisterVehicleViewModel : INotifyPropertyChanged
    {
        readonly ICustomerVehicleService _vehicleService;
        bool _isLoading;
        string _numberPlate;
        string _vehicleName;
        bool _isPmr;

        public RegisterVehicleViewModel(ICustomerVehicleService vehicleService)
        {
            _vehicleService = vehicleService;
        }

        /// <summary>
        /// The internal setter means the page assigns this. It is used only after a successful
        /// registration.
        /// </summary>
        public INavigation Navigation { get; internal set; }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // Each setter returns early on an unchanged value, so bindings get one change
                // event per real edit.
                if (value == _isLoading)
                {
                    return;
                }
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public string NumberPlate
        {
            get { return _numberPlate; }
            set
            {
                // Strings compare by value here, so writing back identical text raises no event.
                if (value == _numberPlate)
                {
                    return;
                }
                _numberPlate = value;
                OnPropertyChanged(nameof(NumberPlate));
            }
        }

        public string VehicleName
        {
            get { return _vehicleName; }
            set
            {
                if (value == _vehicleName)
                {
                    return;
                }
                _vehicleName = value;
                OnPropertyChanged(nameof(VehicleName));
            }
        }

        public bool IsPmr
        {
            get { return _isPmr; }
            set
            {
                if (value == _isPmr)
                {
                    return;
                }
                _isPmr = value;
                OnPropertyChanged(nameof(IsPmr));
            }
        }

        /// <summary>
        /// Async void: the caller goes on at the first await, so the form stays disabled through
        /// IsLoading until the server has answered.
        /// </summary>
        public async void RegisterVehicle()
        {
            try
            {
                // Set before the first await, so the change reaches the bindings before control
                // returns to the caller.
                IsLoading = true;
                // The fields are sent as they stand, with no checks in this method.
                // CancellationToken.None means the request cannot be cancelled from here.
                await _vehicleService.RegisterVehicleAsync(new RegisterVehicleRequest
                {
                    NumberPlate = NumberPlate,
                    Name = VehicleName,
                    IsPmr = IsPmr
                }, CancellationToken.None);

                // Reached only after the server accepts the vehicle. If PopAsync itself fails, the
                // generic error alert below is shown.
                await Navigation.PopAsync(true);
            }
            catch (NetworkInformationException)
            {
                // Connection failures get their own message and are not reported to App Center,
                // unlike other errors.
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                Translations.GLOBAL_ERRORMODAL_UNABLECONNECT,
                                                                Translations.GLOBAL_ERRORMODAL_RETURN);
            }
            catch (Exception e)
            {
                // Any other failure is recorded before the alert, whether it came from the service
                // or from navigation.
                Crashes.TrackError(e);
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                Translations.REGISTERVEHICLEVIEWMODEL_ERRORMMESSAGE,
                                                                Translations.GLOBAL_ERRORMODAL_RETURN);
            }
            finally
            {
                // This runs after any alert is closed, so the form stays disabled while an alert
                // is shown and is enabled again on every path.
                IsLoading = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The setters pass names through nameof, so the CallerMemberName default is not needed
            // there.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
