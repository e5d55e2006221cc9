/*
 * Backs the identity step of a resident request form. It offers bindable names, email, a
 * GeoApiAddress and three birth-date parts, and each setter raises PropertyChanged only on a real
 * change. NextCommand runs Confirm. Confirm rebuilds and checks the birth date, then writes
 * trimmed, case-normalised values into the CustomerSubscriptionRequest taken from the provider.
 * After that it pushes the photo ID page. On a bad date it shows a format error and writes
 * nothing.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Views.UserAccount.AddressForm;
using MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.CustomerSubscriptionRequest;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest
{
    public class IdentityFormViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string _firstName;
        private string _name;
        private string _email;
        private GeoApiAddress _address;
        private string birthDateDay;
        private string birthDateMonth;
        private string birthDateYear;
        /// <summary>
        /// Captured once in the constructor; Confirm writes into this object, not into a fresh one.
        /// </summary>
        private readonly CustomerSubscriptionRequest _customerSubscriptionRequest;
        private readonly IErrorModalService _errorModalService;

        public string FirstName
        {
            get => _firstName;
            set
            {
                if (value == _firstName)
                    return;
                _firstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (value == _name)
                    return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Joins the parts as day/month/year only when all three are non-empty, and gives null
        /// otherwise. Each part setter also raises BirthDate, so a bound view refreshes it.
        /// </summary>
        public string BirthDate
        {
            get
            {
                if (!string.IsNullOrEmpty(BirthDateDay) &&
                    !string.IsNullOrEmpty(BirthDateMonth) &&
                    !string.IsNullOrEmpty(BirthDateYear))
                    return BirthDateDay + "/" + BirthDateMonth + "/" + BirthDateYear;
                return null;
            }
        }

        public string BirthDateDay
        {
            get => birthDateDay;
            set
            {
                if (birthDateDay == value)
                    return;
                birthDateDay = value;
                OnPropertyChanged("BirthDate");
                OnPropertyChanged("BirthDateDay");
            }
        }

        public string BirthDateMonth
        {
            get => birthDateMonth;
            set
            {
                if (birthDateMonth == value)
                    return;
                birthDateMonth = value;
                OnPropertyChanged("BirthDate");
                OnPropertyChanged("BirthDateMonth");
            }
        }

        public string BirthDateYear
        {
            get => birthDateYear;
            set
            {
                if (birthDateYear == value)
                    return;
                birthDateYear = value;
                OnPropertyChanged("BirthDate");
                OnPropertyChanged("BirthDateYear");
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                if (value == _email)
                    return;
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        public GeoApiAddress Address
        {
            get => _address;
            set
            {
                if (value == _address)
                    return;
                _address = value;
                OnPropertyChanged("Address");
            }
        }

        public ICommand NextCommand { get; private set; }

        public INavigation Navigation { get; internal set; }

        /// <summary>
        /// Reads CurrentSubscriptionRequest here only once. If the provider later switches
        /// requests, this view model keeps writing to the old one.
        /// </summary>
        public IdentityFormViewModel(
          ICustomerSubscriptionRequestProvider customerSubscriptionRequestProvider,
          IErrorModalService errorModalService)
        {
            _customerSubscriptionRequest = customerSubscriptionRequestProvider.CurrentSubscriptionRequest;
            NextCommand = new Command(async () => await Confirm());
            _errorModalService = errorModalService;
        }

        public async Task Confirm()
        {
            // Allows one or two digits for day and month and exactly four for year. The pattern is
            // not anchored, so it may match inside a longer string. A null BirthDate becomes an
            // empty string, fails, and shows the format error.
            Match match = new Regex("(?<day>\\d{1,2})/(?<month>\\d{1,2})/(?<year>\\d{4})").Match(BirthDate ?? string.Empty);
            if (!match.Success)
            {
                _errorModalService.DisplayError(Translations.IDENTITYFORMVIEW_FORM_INVALIDFORMAT, this);
            }
            else
            {
                int day = int.Parse(match.Groups["day"].Value);
                int month = int.Parse(match.Groups["month"].Value);
                int year = int.Parse(match.Groups["year"].Value);
                DateTime result;
                // The regex checks only digit counts, so the parts are zero-padded (5/3/1990
                // becomes 05/03/1990) and parsed exactly with the invariant culture. This rejects
                // impossible dates such as 31/02/2000 or month 13.
                if (!DateTime.TryParseExact(string.Format("{0:D2}/{1:D2}/{2:D4}", day, month, year), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result))
                {
                    _errorModalService.DisplayError(Translations.IDENTITYFORMVIEW_FORM_INVALIDFORMAT, this);
                }
                else
                {
                    // Every name, email and address part is dereferenced here, so all of them must
                    // be set before Confirm reaches this branch. The email is also lower-cased
                    // with the invariant culture.
                    _customerSubscriptionRequest.Identity.FirstName = FirstName.TrimStart().TrimEnd();
                    _customerSubscriptionRequest.Identity.Name = Name.TrimStart().TrimEnd();
                    _customerSubscriptionRequest.Identity.BirthDate = result;
                    _customerSubscriptionRequest.Identity.Email = Email.TrimStart().TrimEnd().ToLowerInvariant();
                    // Address parts are trimmed and upper-cased with the invariant culture before
                    // they are stored.
                    _customerSubscriptionRequest.Address.HouseNumber = Address.Housenumber.TrimStart().TrimEnd().ToUpperInvariant();
                    _customerSubscriptionRequest.Address.Street = Address.Street.TrimStart().TrimEnd().ToUpperInvariant();
                    _customerSubscriptionRequest.Address.PostalCode = Address.Postcode.TrimStart().TrimEnd().ToUpperInvariant();
                    _customerSubscriptionRequest.Address.City = Address.City.TrimStart().TrimEnd().ToUpperInvariant();
                    _customerSubscriptionRequest.Address.Country = Address.Country.TrimStart().TrimEnd().ToUpperInvariant();
                    int inseeCode;
                    // InseeCode and the coordinates are copied only when Citycode parses as an
                    // integer. Otherwise those request fields keep their earlier values.
                    if (int.TryParse(Address.Citycode, out inseeCode))
                    {
                        _customerSubscriptionRequest.Address.InseeCode = inseeCode;
                        _customerSubscriptionRequest.Address.Latitude = Address.Latitude;
                        _customerSubscriptionRequest.Address.Longitude = Address.Longitude;
                    }
                    // Pushes on the main page's navigation, not on the Navigation property.
                    await Application.Current.MainPage.Navigation.PushAsync(new AddPhotoIDView());
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null delegate. The setters pass names explicitly, so the
        /// CallerMemberName default is not used.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(
          [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged == null)
                return;
            propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }
}
