/*
 * Searches addresses through an HTTP geocoding endpoint as the user types, lists up to five
 * results plus a manual-entry item, and hands back the chosen address. Typing, after a short
 * debounce, fetches and parses GeoJSON features into GeoApiAddress items. Tapping a house number
 * finishes at once; tapping a street or the manual item switches to manual editing, finished by
 * the OK button or a valid completed entry. The result goes to a caller awaiting
 * TakeAddresseAsync, or, when no caller is waiting, the page pops itself from the modal stack.
 */
using Autofac.Features.OwnedInstances;
using Autofac.Util;
using MobileTicket.Forms.Behaviors;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace MobileTicket.Forms.Content.Views.UserAccount.AddressForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterAddressView : ContentPage
    {
        /// <summary>
        /// Set by TakeAddresseAsync and completed then cleared by OnBackButtonPressed or
        /// OnAddresseTaken, so each awaiting caller gets exactly one result.
        /// </summary>
        TaskCompletionSource<GeoApiAddress> _taskCompletionSource;
        private readonly HttpClient httpClient;
        private CancellationTokenSource searchCancellationToken;
        private bool manualSelect = false;
        private List<AddressListItem> addresses;

        /// <summary>
        /// The list starts with only the manual-entry item, so manual input is offered before any
        /// search. BindingContext is set before InitializeComponent so the XAML bindings resolve
        /// against this page.
        /// </summary>
        public EnterAddressView(GeoApiAddress address = null)
        {
            var httpMsgHandler = CommonServiceLocator.ServiceLocator.Current
                .GetInstance<INativeHttpClientHandlerProvider>()
                .GetNativeHttpClientHandler();
            httpClient = new HttpClient(httpMsgHandler)
            {
                BaseAddress = new Uri(CommonServiceLocator.ServiceLocator.Current.GetInstance<Configuration.IProvideMTicketInformation>().AddressSearchUri)
            };

            this.addresses = new List<AddressListItem>
            {
                new ManualEntryItem()
            };

            this.BindingContext = this;
            this.Title = Translations.ENTERADDRESSVIEW_TITLE;
            InitializeComponent();

            if (address is object)
            {
                SelectedAddress = address;
                SearchBar.Text = address.ToString();
            }
        }


        /// <summary>
        /// Call before showing the page; calling again replaces the pending source without
        /// completing the earlier task.
        /// </summary>
        internal Task<GeoApiAddress> TakeAddresseAsync()
        {
            _taskCompletionSource = new TaskCompletionSource<GeoApiAddress>();
            return _taskCompletionSource.Task;
        }

        /// <summary>
        /// When a caller is waiting, back delivers the current selection and returns true, which
        /// suppresses the default navigation and leaves closing to the caller. A selection that is
        /// not a GeoApiAddress comes back as null.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if(_taskCompletionSource != null)
            {
                _taskCompletionSource.SetResult(SelectedAddress as GeoApiAddress);
                _taskCompletionSource = null;
                return true;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Retries focusing the search bar up to 10 times, 100 ms apart (about one second), because
        /// Focus can report false until the control is ready to take focus.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            bool focused = false;
            int maxRetry = 10;
            while (!focused && maxRetry > 0)
            {
                maxRetry--;

                await Task.Delay(100);

                Device.BeginInvokeOnMainThread(() =>
                {
                    focused = this.SearchBar.Focus();
                });
            }
        }

        public AddressListItem SelectedAddress { get; set; }

        /// <summary>
        /// Completing the task and popping the modal are alternatives: with a waiting caller, the
        /// caller is left to close the page.
        /// </summary>
        void OnAddresseTaken()
        {
            if (_taskCompletionSource != null)
            {
                _taskCompletionSource.SetResult(SelectedAddress as GeoApiAddress);
                _taskCompletionSource = null;
            }
            else
            {
                Application.Current.MainPage.Navigation.PopModalAsync(true);
            }
        }

        void ManuelOK_CLicked(object sender, EventArgs e)
        {
            OnAddresseTaken();
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so repeated assignments do
        /// not re-trigger bindings.
        /// </summary>
        public bool ManualSelect
        {
            get => manualSelect;

            private set
            {
                if (manualSelect != value)
                { 
                    manualSelect = value;
                    this.OnPropertyChanged(nameof(ManualSelect));
                }
            }
        }

        /// <summary>
        /// Only GeoApiAddress items and other list items are handled; a GeoApiAddress whose type
        /// matches none of the branches is ignored.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is GeoApiAddress address)
            {
                // A house number is a complete address, so it is selected and returned
                // immediately.
                if(address.Type == AddressType.Housnumber)
                {
                    SelectedAddress = address;
                    this.OnPropertyChanged(nameof(SelectedAddress));

                    OnAddresseTaken();
                }
                else if (address.Type == AddressType.Street && address.Citycode == "BMG1234")
                {
                    // For this city code no street is kept: the selection is cleared and manual
                    // mode starts empty.
                    SelectedAddress = null;
                    ManualSelect = true;
                }
                else if (address.Type == AddressType.Street)
                {
                    // The street is kept as a starting point for manual editing, with its city
                    // code removed.
                    address.Citycode = null;

                    SelectedAddress = address;
                    this.OnPropertyChanged(nameof(SelectedAddress));

                    ManualSelect = true;
                }
            }
            else
            {
                // Any other tapped item, such as the manual-entry item, starts manual entry from a
                // blank address.
                SelectedAddress = new GeoApiAddress();
                this.OnPropertyChanged(nameof(SelectedAddress));
                ManualSelect = true;
            }
        }

        public List<AddressListItem> Addresses
        {
            get => this.addresses;
            set
            {
                this.addresses = value;
                this.OnPropertyChanged(nameof(Addresses));
            }
        }

        /// <summary>
        /// Searches only when the text is longer than 3 characters, so "rue" does nothing and "rue
        /// " starts a search. Each change cancels the previous token before waiting 300 ms.
        /// </summary>
        async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var searchBar = sender as SearchBar;
                if (searchBar.Text.Length > 3)
                {
                    searchCancellationToken?.Cancel();
                    searchCancellationToken = new CancellationTokenSource();

                    // The ContinueWith wrapper means awaiting the delay never throws, even when
                    // cancelled; a cancelled token is instead observed by the HTTP request below.
                    await Task.Delay(300, searchCancellationToken.Token)
                        .ContinueWith(tsk => tsk.Exception == null);

                    ManualSelect = false;

                    IsSearching = true;
                    this.OnPropertyChanged(nameof(IsSearching));

                    var addrs = await FindAddressesAsync(searchBar.Text, searchCancellationToken.Token);
                    // The manual-entry item is appended last so it stays available under every
                    // result list.
                    addrs.Add(new ManualEntryItem());

                    // The setter raises PropertyChanged, so the list view picks up the new
                    // results.
                    Addresses = addrs;


                    IsSearching = false;
                    this.OnPropertyChanged(nameof(IsSearching));
                }
            }
            catch (TaskCanceledException)
            { }
            catch (OperationCanceledException)
            { }
            catch (Exception)
            {
                // Unlike cancellations, which leave the flag as it was, any other failure, such as
                // a non-success status, clears the busy indicator.
                IsSearching = false;
                this.OnPropertyChanged(nameof(IsSearching));
            }
        }

        /// <summary>
        /// Has no change notification of its own; every writer raises PropertyChanged for it
        /// explicitly.
        /// </summary>
        public bool IsSearching { get; set; }
        /// <summary>
        /// Asks for at most 5 results near a fixed latitude and longitude and returns them in
        /// response order. A non-success status throws from EnsureSuccessStatusCode, leaving the
        /// caller to handle it.
        /// </summary>
        async Task<List<AddressListItem>> FindAddressesAsync(string searchText, CancellationToken cancellationToken = default)
        {
            var httpMessage = await this.httpClient.GetAsync($"?type=housenumber&limit=5&lat=43.6100752&lon=3.876636&q={searchText}", cancellationToken);

            httpMessage.EnsureSuccessStatusCode();

            string response;
            if (httpMessage.Content != null)
                response = await httpMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
            else
                response = null;

            var features = JObject.Parse(response)["features"]
                .Children()
                .ToList();

            var addresses = new List<AddressListItem>();
            foreach (var feature in features)
            {
                var properties = feature["properties"];
                if (properties != null)
                {
                    // Only features whose type is housenumber or street are kept; anything else is
                    // skipped.
                    if ((string)properties["type"] == "housenumber" || (string)properties["type"] == "street")
                    {
                        var apiAdress = new GeoApiAddress()
                        {
                            Postcode = ((string)properties["postcode"]).Trim(),
                            Citycode = ((string)properties["citycode"]).Trim(),
                            City = ((string)properties["city"]).Trim(),
                            X = (float)properties["x"],
                            Y = (float)properties["y"],
                            Country = "France"
                        };

                        switch ((string)properties["type"])
                        {
                            case "housenumber":
                                apiAdress.Type = AddressType.Housnumber;
                                apiAdress.Housenumber = ((string)properties["housenumber"]).Trim();
                                apiAdress.Street = ((string)properties["street"]).Trim();
                                break;
                            case "street":
                                apiAdress.Type = AddressType.Street;
                                // For streets the street name comes from the name property,
                                // whereas house numbers carry it in street.
                                apiAdress.Street = ((string)properties["name"]).Trim();
                                break;
                        }

                        var geometry = feature["geometry"];
                        if (geometry != null && (string)geometry["type"] == "Point")
                        {
                            var coords = geometry["coordinates"];
                            // GeoJSON orders point coordinates as longitude then latitude, so
                            // index 0 is longitude and index 1 latitude.
                            if (coords.Count() > 0 && double.TryParse(coords[0].ToString().Trim(), out var lng))
                            {
                                apiAdress.Longitude = lng;
                            }

                            if (coords.Count() > 0 && double.TryParse(coords[1].ToString().Trim(), out var lat))
                            {
                                apiAdress.Latitude = lat;
                            }
                        }

                        addresses.Add(apiAdress);
                    }
                }
            }

            return addresses;
        }

        private void SearchBar_Focused(object sender, FocusEventArgs e)
        {
            // Focusing the search bar leaves manual mode so the result list is shown again.
            ManualSelect = false;
        }

        private void Entry_Completed(object sender, EventArgs e)
        {
            // The entry's completion finishes only when the form validates; otherwise the user
            // stays on the page.
            if(address_form.IsValid)
            {
                OnAddresseTaken();
            }
        }
    }
}
