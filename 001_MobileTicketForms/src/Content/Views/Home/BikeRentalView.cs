/*
 * Shows the details of a bike-rental station picked on the home map and opens external map
 * navigation to it. Binding a Place to SelectedStation refreshes the bike and slot counts, their
 * icon colours and the station name on the main thread, then runs the bound MoveMapToCommand with
 * the station's position. DurationText is copied straight into its label. The navigate button asks
 * for bicycling directions while a bike rental activation is still valid, and walking directions
 * otherwise. MoveMapToCommand must be set before a Place is assigned, because the change handler
 * calls it directly.
 */
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels.HomePageMap;
using MobileTicket.Forms.Localisation;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BikeRentalView : ContentView
    {
        private bool _displayDistanceToStation;

        private bool _isLocationAuthorized;

        /// <summary>
        /// The change handler reacts only to a Place, so setting this to null leaves the previous
        /// station's details on screen.
        /// </summary>
        public static readonly BindableProperty SelectedStationProperty = BindableProperty.Create(nameof(SelectedStation), typeof(Place), typeof(BikeRentalView), null, BindingMode.TwoWay, null, propertyChanged: SelectedStationChanged);
        public Place SelectedStation
        {
            get => (Place)GetValue(SelectedStationProperty);
            set => SetValue(SelectedStationProperty, value);
        }

        public static readonly BindableProperty HasUserLocationProperty = BindableProperty.Create(nameof(HasUserLocation), typeof(bool), typeof(BikeRentalView), null, BindingMode.TwoWay);
        public bool HasUserLocation
        {
            get => (bool)GetValue(HasUserLocationProperty);
            set => SetValue(HasUserLocationProperty, value);
        }

        public static readonly BindableProperty MoveMapToCommandProperty = BindableProperty.Create(nameof(MoveMapToCommand), typeof(ICommand), typeof(BikeRentalView), null, BindingMode.TwoWay);
        public ICommand MoveMapToCommand
        {
            get => (ICommand)GetValue(MoveMapToCommandProperty);
            set => SetValue(MoveMapToCommandProperty, value);
        }

        public static readonly BindableProperty DurationTextProperty = BindableProperty.Create(nameof(DurationText), typeof(string), typeof(BikeRentalView), null, BindingMode.TwoWay, null, DurationTextChanged);
        public string DurationText
        {
            get => (string)GetValue(DurationTextProperty);
            set => SetValue(DurationTextProperty, value);
        }

        public BikeRentalView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A value that is not a string, including null, leaves the label's current text in place.
        /// </summary>
        private static void DurationTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BikeRentalView control)
            {
                if (newValue is string durationText)
                {
                    control.DurationLabel.Text = durationText;
                }
            }
        }

        private static void SelectedStationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BikeRentalView control)
            {
                if (newValue is Place place)
                {
                    // The cast requires the pin info to be a BikeStationPinInformationModel; any
                    // other type throws InvalidCastException.
                    var placeInfo = (BikeStationPinInformationModel)place.PinInfo;

                    // The label updates are queued on the main thread, so they may run after the
                    // map move below has already started.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The plural text is used only for counts above one, so both 0 and 1 get
                        // the singular word; for example 2 gives the count with the plural bikes
                        // text.
                        control.BikeLabel.Text = placeInfo.AvailableBikes > 1 ? $"{placeInfo.AvailableBikes} {Translations.BIKELOCATIONMAPBACKDROPVIEW_BIKES}" : $"{placeInfo.AvailableBikes} {Translations.BIKELOCATIONMAPBACKDROPVIEW_BIKE}";
                        // Green when at least one bike is available, dark red at zero; the slot
                        // icon on the next lines follows the same rule with dark blue.
                        control.BikeImage.Foreground = placeInfo.AvailableBikes > 0 ? Color.Green : Color.DarkRed;

                        control.ParkingLabel.Text = placeInfo.FreeSlots > 1 ? $"{placeInfo.FreeSlots} {Translations.BIKELOCATIONMAPBACKDROPVIEW_SLOTS}" : $"{placeInfo.FreeSlots} {Translations.BIKELOCATIONMAPBACKDROPVIEW_SLOT}";
                        control.ParkingImage.Foreground = placeInfo.FreeSlots > 0 ? Color.DarkBlue : Color.DarkRed;


                        control.StationLabel.Text = placeInfo.Name;
                    });

                    control.MoveMapToCommand.Execute(place.Position);
                }
            }
        }

        public bool DisplayDistanceToStation
        {
            get => _displayDistanceToStation;
            private set
            {
                // PropertyChanged is raised only when the value really changes, which keeps
                // bindings from refreshing needlessly.
                if (_displayDistanceToStation == value) return;
                _displayDistanceToStation = value;
                OnPropertyChanged();
            }
        }

        public bool IsLocationAuthorized
        {
            get => _isLocationAuthorized;
            private set
            {
                if (_isLocationAuthorized == value) return;
                _isLocationAuthorized = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This is an async void event handler, and it does nothing when no station is selected.
        /// </summary>
        private async void NavigateTo_OnClicked(object sender, EventArgs e)
        {
            if (SelectedStation != null)
            {
                var destinationLocation = new Location(SelectedStation.Position.Latitude, SelectedStation.Position.Longitude);

                var bikeActivation = CommonServiceLocator.ServiceLocator.Current.GetInstance<Services.IProvideBikeRentalTicketActivations>().Get();
                // No activation, or one whose end date has already passed, falls back to walking.
                // For example, an activation that ended an hour ago gives walking directions.
                if (bikeActivation == null || bikeActivation.EndValidityDate < DateTimeOffset.Now)
                {
                    await Map.OpenAsync(destinationLocation,
                        new MapLaunchOptions
                        {
                            NavigationMode = NavigationMode.Walking
                        });
                }
                else
                {
                    await Map.OpenAsync(destinationLocation,
                        new MapLaunchOptions
                        {
                            NavigationMode = NavigationMode.Bicycling
                        });
                }
            }
        }
    }
}
