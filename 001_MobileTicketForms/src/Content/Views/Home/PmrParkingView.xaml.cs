/*
 * Shows a selected parking place and a button that opens the device's map app with driving
 * directions to it. The bindable SelectedParking property controls the button: its change callback
 * enables the button for a place and disables it for null. The click handler reads the same
 * property to build the destination.
 */
using System;
using MobileTicket.Forms.Content.ViewModels.HomePageMap;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PmrParkingView : ContentView
    {
        public static readonly BindableProperty SelectedParkingProperty = BindableProperty.Create(
            nameof(SelectedParking),
            typeof(Place),
            typeof(DeparturesView),
            default(Place),
            BindingMode.OneWay,
            null,
            SelectedParkingChanged);

        private static void SelectedParkingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast gives null for any other bindable type, and such objects are ignored.
            var view = bindable as PmrParkingView;
            if (view != null)
            {
                if (newValue != null)
                {
                    view.NavigateToButton.IsEnabled = true;
                }
                else
                {
                    view.NavigateToButton.IsEnabled = false;
                }
            }
        }

        public Place SelectedParking
        {
            get => (Place) GetValue(SelectedParkingProperty);
            set => SetValue(SelectedParkingProperty, value);
        }

        public PmrParkingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when no place is selected. Otherwise it hands the place's latitude and
        /// longitude to the platform map app in driving mode.
        /// </summary>
        private async void NavigateTo_OnClicked(object sender, EventArgs e)
        {
            if (SelectedParking != null)
            {
                var location = new Location(SelectedParking.Position.Latitude, SelectedParking.Position.Longitude);
                var options = new MapLaunchOptions {NavigationMode = NavigationMode.Driving};

                await Map.OpenAsync(location, options);
            }
        }
    }
}
