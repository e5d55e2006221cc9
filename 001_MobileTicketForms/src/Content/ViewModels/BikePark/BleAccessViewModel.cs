/*
 * Runs a screen that opens a locker over Bluetooth. OnInitialize attaches three handlers to the
 * authentication service and starts a door scan for DeviceType. Each handler maps what the service
 * reports onto the single Status value, and binding clients read that state through the Is* flags.
 * Every Status assignment is posted to the main thread. A Closed door result ends in Refresh after
 * a pause, while any other result hides the custom alert after one second. Reset stops scanning
 * and detaches the handlers; the reload command runs Reset and then OnInitialize, and OnDestroy
 * runs Reset and then broadcasts OpenBikeParkClosed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.BLE.Abstractions.Contracts;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Views.ParkAndRide;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace MobileTicket.Forms.Content.ViewModels.BikePark
{
    public class BleAccessViewModel : INotifyPropertyChanged
    {
        private string _errorMessage;

        private BleLockerStatus _status;

        private readonly IBLEAuthentificationService _bleAuthentificationService;
        private readonly IDisplayCustomAlertService _displayCustomAlertService;

        /// <summary>
        /// Each of these flags, apart from HasErrorMessage, tests a different Status value, so at
        /// most one of them is true at a time.
        /// </summary>
        public bool IsSearching => this.Status == BleLockerStatus.Searching;
        public bool IsProximityNeeded => this.Status == BleLockerStatus.NeedProximity;
        public bool IsOpening => this.Status == BleLockerStatus.Opening;
        public bool IsError => this.Status == BleLockerStatus.Error;
        /// <summary>
        /// True only in Error with non-blank text, so it depends on both setters, and both of them
        /// raise a notification for it.
        /// </summary>
        public bool HasErrorMessage => this.Status == BleLockerStatus.Error && !string.IsNullOrWhiteSpace(this.ErrorMessage);
        public bool IsOpen => this.Status == BleLockerStatus.Open;
        public bool Refresh => this.Status == BleLockerStatus.Refresh;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                // An unchanged value returns early, so setting string.Empty twice raises events
                // only once.
                if (value == _errorMessage) return;
                _errorMessage = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasErrorMessage));
            }
        }

        public BleLockerStatus Status
        {
            get => _status;
            set
            {
                // An unchanged Status returns early with no events, so every flag derived from
                // Status must be listed below for bindings to update.
                if (value == _status) return;
                _status = value;
                OnPropertyChanged(nameof(IsSearching));
                OnPropertyChanged(nameof(IsProximityNeeded));
                OnPropertyChanged(nameof(IsOpening));
                OnPropertyChanged(nameof(IsError));
                OnPropertyChanged(nameof(IsOpen));
                OnPropertyChanged(nameof(Refresh));
                OnPropertyChanged(nameof(HasErrorMessage));
            }
        }

        public ICommand BleAccessHelpCommand { get; set; }
        public ICommand ReloadCommand { get; set; }
        public BleAccessDeviceType DeviceType { get; set; }

        /// <summary>
        /// Gates returned by the commands' can-execute delegates; each is set false while its
        /// command body runs.
        /// </summary>
        private bool BleAccessHelpCommandCanBeClicked = true;
        private bool BleReloadCommandCanBeClicked = true;

        public BleAccessViewModel(
            IBLEAuthentificationService bleAuthentificationService,
            IDisplayCustomAlertService displayCustomAlertService)
        {
            _bleAuthentificationService = bleAuthentificationService;
            _displayCustomAlertService = displayCustomAlertService;

            // Shows the park-and-ride help view through the custom alert service; the gate is
            // lowered only for the duration of that synchronous call.
            BleAccessHelpCommand = new Command(() =>
            {
                BleAccessHelpCommandCanBeClicked = false;
                displayCustomAlertService.ShowCustomerAlert(new ParkAndRideHelpView());
                BleAccessHelpCommandCanBeClicked = true;
            }, () =>
            {
                return BleAccessHelpCommandCanBeClicked;
            });

            // Reset detaches the handlers before OnInitialize attaches them again, so a reload
            // does not leave each handler subscribed twice.
            ReloadCommand = new Command(async () =>
            {
                BleReloadCommandCanBeClicked = false;

                Reset();
                await OnInitialize();

                BleReloadCommandCanBeClicked = true;
            }, () =>
            {
                return BleReloadCommandCanBeClicked;
            });
        }

        /// <summary>
        /// Sets Searching, attaches the handlers and awaits the scan. Missing permissions and any
        /// other exception both end in OnDoorStatusChanged as a Closed status carrying the
        /// exception message, which shows Error and later Refresh.
        /// </summary>
        internal async Task OnInitialize()
        {
            try
            {
                this.BleAccessHelpCommandCanBeClicked = true;
                
                Device.BeginInvokeOnMainThread(() => this.Status = BleLockerStatus.Searching);

                // The handlers are attached before the scan starts, so events raised while
                // ScanForDoorsAsync is still running are handled.
                _bleAuthentificationService.BLEDoorStatusChanged += OnDoorStatusChanged;
                _bleAuthentificationService.BLEDeviceProximityRequirementChanged += BleAuthentificationService_BLEDeviceProximityRequirementChanged;
                _bleAuthentificationService.BLEDoorOpening += BleAuthentificationService_BLEDoorOpening;

                var hasRightPermissions = await _bleAuthentificationService.ScanForDoorsAsync(DeviceType);

                // A false result becomes an exception so that it takes the permission catch below,
                // carrying that exception's message.
                if (!hasRightPermissions)
                    throw new UnauthorizedAccessException();
            }
            catch (UnauthorizedAccessException permissionEx)
            {
                // Reuses the door-status handler with Closed, so the screen shows Error and
                // switches to Refresh after 5 s if the message is non-blank, or after 2 s
                // otherwise.
                OnDoorStatusChanged(this, new BLEDoorStatusChanged() { Status = BLEDoorStatusChanged.BleDoorStatus.Closed, ErrorMessage = permissionEx.Message });
            }
            catch (Exception Ble)
            {
                OnDoorStatusChanged(this, new BLEDoorStatusChanged() { Status = BLEDoorStatusChanged.BleDoorStatus.Closed, ErrorMessage = Ble.Message });
                // Only the general failure path is sent to crash reporting; the permission path
                // above is not.
                Crashes.TrackError(Ble);
            }
        }

        private void BleAuthentificationService_BLEDoorOpening(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => this.Status = BleLockerStatus.Opening);
        }

        /// <summary>
        /// Runs as an event handler and is therefore async void. Any status other than Open shows
        /// Error; a status that is neither Open nor Closed also takes the one-second alert-hiding
        /// branch below.
        /// </summary>
        private async void OnDoorStatusChanged(object s, BLEDoorStatusChanged e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (e.Status == BLEDoorStatusChanged.BleDoorStatus.Open)
                {
                    this.Status = BleLockerStatus.Open;
                }
                else
                {
                    this.Status = BleLockerStatus.Error;
                    // A blank message leaves the previous ErrorMessage in place; Reset is what
                    // clears it to empty.
                    if (!string.IsNullOrWhiteSpace(e.ErrorMessage))
                    {
                        this.ErrorMessage = e.ErrorMessage;
                    }
                }
            });

            // Closed waits 5 s when there is a message to read and 2 s otherwise; Refresh then
            // replaces Error, which also turns HasErrorMessage false.
            if (e.Status == BLEDoorStatusChanged.BleDoorStatus.Closed)
            {
                if (!string.IsNullOrWhiteSpace(e.ErrorMessage))
                {
                    await Task.Delay(5000);
                }
                else
                {
                    await Task.Delay(2000);
                }
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => this.Status = BleLockerStatus.Refresh);
            }
            else
            {
                // Every status that is not Closed, including Open, hides the custom alert after
                // one second.
                await Task.Delay(1000);
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { _displayCustomAlertService.HideCustomAlert(); });
            }
        }

        /// <summary>
        /// Returns the screen to Searching with no message, stops scanning and detaches all three
        /// handlers that OnInitialize attached.
        /// </summary>
        private void Reset()
        {
            Device.BeginInvokeOnMainThread(() => this.Status = BleLockerStatus.Searching);
            this.ErrorMessage = string.Empty;
            _bleAuthentificationService.StopScanning();
            _bleAuthentificationService.BLEDoorStatusChanged -= OnDoorStatusChanged;
            _bleAuthentificationService.BLEDeviceProximityRequirementChanged -= BleAuthentificationService_BLEDeviceProximityRequirementChanged;
            _bleAuthentificationService.BLEDoorOpening -= BleAuthentificationService_BLEDoorOpening;
        }

        /// <summary>
        /// Only a true NeedToBeCloser changes the screen; false leaves Status as it is.
        /// </summary>
        private void BleAuthentificationService_BLEDeviceProximityRequirementChanged(object sender, BLEDeviceProximityRequirementChanged e)
        {
            if (e.NeedToBeCloser)
            {
                Device.BeginInvokeOnMainThread(() => this.Status = BleLockerStatus.NeedProximity);
            }
        }

        /// <summary>
        /// Stops the scan and handlers, then sends OpenBikeParkClosed through MessagingCenter with
        /// Application.Current as the sender.
        /// </summary>
        internal void OnDestroy()
        {
            Reset();
            MessagingCenter.Send(Application.Current, AppMessage.OpenBikeParkClosed);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Searching is the first member and therefore the default of _status, so on a fresh
        /// instance the Searching assignment in OnInitialize raises no events.
        /// </summary>
        public enum BleLockerStatus
        {
            Searching,
            NeedProximity,
            Opening,
            Error,
            Open,
            Refresh
        }

        /// <summary>
        /// Holds a found device with its id, name and type; its own setters raise no
        /// PropertyChanged events.
        /// </summary>
        public class BleAccessDoor : INotifyPropertyChanged
        {
            public string Id { get; set; }
            public IDevice Device { get; internal set; }
            public object Name { get; internal set; }
            public string Type { get; internal set; }

            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
