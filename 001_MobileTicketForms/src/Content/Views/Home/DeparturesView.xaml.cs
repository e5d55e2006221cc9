/*
 * Shows the departures for the chosen platforms and a button that opens a ticket page. Setting
 * SelectedPlatforms to a string array runs RefreshCommand, which fetches departures from the
 * timetable service, wraps each one in a TimeTableRow and then shows either the TimeTable list or
 * the NoStopTimes message. Any other value clears the list and shows the message.
 * GoToTravelCommand opens ActivateTravelTicketView when the user has contracts or an active
 * free-ride product, and BuyTravelTicketsView otherwise.
 */
using MobileTicket.Forms.Content.ViewModels.HomePageMap;
using MobileTicket.Forms.Content.Views.TravelTickets;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.Transport;
using System;
using System.Linq;
using System.Windows.Input;
using Braverix.MTicket.Shared.Transport;
using CommonServiceLocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeparturesView : ContentView
    {
        public string[] SelectedPlatforms
        {
            get { return (string[])GetValue(SelectedPlatformProperty); }
            set { SetValue(SelectedPlatformProperty, value); }
        }

        /// <summary>
        /// The default value is null, so the change callback runs only when a different value is
        /// assigned or bound.
        /// </summary>
        public static readonly BindableProperty SelectedPlatformProperty =
            BindableProperty.Create(
                "SelectedPlatforms",
                typeof(string[]),
                typeof(DeparturesView),
                default,
                BindingMode.OneWay,
                default,
                SelectedPlatformChanged);

        public ICommand RefreshCommand { get; }

        public ICommand GoToTravelCommand { get; }


        public DeparturesView()
        {
            RefreshCommand = new Command(async () =>
            {
                // The message is hidden while loading so it does not show together with the
                // spinner.
                Refresh.IsRefreshing = true;
                NoStopTimes.IsVisible = false;

                var departures = await ServiceLocator.Current
                    .GetInstance<ITransportTimetableService>()
                    .GetDeparturesAsync(SelectedPlatforms, System.Threading.CancellationToken.None);

                var items = new System.Collections.ObjectModel.ObservableCollection<TimeTableRow>();

                // A null result gives an empty collection, so the no-stop-times branch below is
                // taken.
                if (departures != null)
                {
                    foreach (var d in departures)
                        items.Add(new TimeTableRow(d));
                }

                Refresh.IsRefreshing = false;

                TimeTable.ItemsSource = items;
                if (items.Any())
                {
                    TimeTable.IsVisible = true;
                    NoStopTimes.IsVisible = false;
                }
                else
                {
                    TimeTable.IsVisible = false;
                    NoStopTimes.IsVisible = true;
                }

            });

            GoToTravelCommand = new Command(async () =>
            {
                var provider = ServiceLocator.Current.GetInstance<IProvideContracts>();
                var contracts = provider.Get();
                if (contracts != null)
                {
                    // A null contract list skips this check, so the user goes to the purchase page
                    // even if a free ride is active.
                    if (contracts.Any() || provider.GetActiveFreeRideProduct().HasValue)
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new ActivateTravelTicketView(), true);
                        return;
                    }
                }

                await Application.Current.MainPage.Navigation.PushAsync(new BuyTravelTicketsView(), true);
            });

            // The commands must exist before the XAML loads, in case bindings read them during
            // InitializeComponent.
            InitializeComponent();

            // Refresh is a named XAML element and exists only after InitializeComponent, so this
            // assignment must come after it.
            Refresh.Command = RefreshCommand;
        }

        private static void SelectedPlatformChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DeparturesView content)
            {
                // A null value, for example from a cleared binding, takes the else branch and does
                // not fetch anything.
                if (newValue is string[])
                {
                    content.RefreshCommand.Execute(null);
                }
                else
                {
                    content.TimeTable.ItemsSource = null;
                    content.TimeTable.IsVisible = false;
                    content.NoStopTimes.IsVisible = true;
                }
            }
        }

        private void TicketButtonOpen_Clicked(object sender, EventArgs e)
        {
            GoToTravelCommand.Execute(null);
        }

    }
}
