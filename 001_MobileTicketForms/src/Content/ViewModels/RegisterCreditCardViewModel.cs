/*
 * Drives the credit card entry screen in two ways: one reads typed card fields and sends them to
 * the payment service, the other has a card form page in a WebView produce a token and passes that
 * on. Both set IsProcessing while running, report errors to crash tracking and show an alert, set
 * IsSuccess or IsFailure, and on success broadcast CreditCardCreated and pop the page.
 * RegisterCard selects between saving the card and registering it without saving. Ok lets a caller
 * turn a missing success into an exception.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Braverix.MTicket.Shared;
using Xamarin.Forms;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Infrastructure.Cancellation;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MobileTicket.Forms.Content.ViewModels
{
    public class RegisterCreditCardViewModel : INotifyPropertyChanged, IHaveCancellationTokenSource
    {
        private bool _isProcessing;
        private bool _isSuccess;
        private bool _isFailure;

        private readonly IPaymentService _paymentService;
        private readonly IProvideMTicketInformation mticketInformations;
        private string _creditCardNumber;
        private string _expiryDate;
        private string _cvv;
        private string _name;
        /// <summary>
        /// Starts true and changes only through the public setter, so whoever shows the page must
        /// clear it.
        /// </summary>
        private bool _isLoading = true;
        private bool _registerCard;
        private bool _forcedRegistration;
        private UrlWebViewSource _iFrameSource;

        public CancellationTokenSource CancellationTokenSource { get; }
        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                if (value == _isProcessing) return;
                _isProcessing = value;
                OnPropertyChanged();
                // CanChooseCardRegistration is computed from this flag, so its change is announced
                // as well.
                OnPropertyChanged(nameof(CanChooseCardRegistration));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value)
                    return;

                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public bool IsSuccess
        {
            get => _isSuccess;
            set
            {
                if (value == _isSuccess) return;
                _isSuccess = value;
                OnPropertyChanged();
            }
        }

        public bool IsFailure
        {
            get => _isFailure;
            set
            {
                if (value == _isFailure) return;
                _isFailure = value;
                OnPropertyChanged();
            }
        }

        public string CreditCardNumber
        {
            get => _creditCardNumber;
            set
            {
                if (Equals(value, _creditCardNumber)) return;
                _creditCardNumber = value;
                OnPropertyChanged();
            }
        }

        public string ExpiryDate
        {
            get => _expiryDate;
            set
            {
                if (Equals(value, _expiryDate)) return;
                _expiryDate = value;
                OnPropertyChanged();
            }
        }

        public string Cvv
        {
            get => _cvv;
            set
            {
                if (Equals(value, _cvv)) return;
                _cvv = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (Equals(value, _name)) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public bool RegisterCard
        {
            get => _registerCard;
            set
            {
                if (value == _registerCard) return;
                _registerCard = value;
                OnPropertyChanged();
            }
        }

        public bool ForcedRegistration
        {
            get => _forcedRegistration;
            set
            {
                if (value == _forcedRegistration) return;
                _forcedRegistration = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CanChooseCardRegistration));
            }
        }

        /// <summary>
        /// True only while the card choice is not forced and no registration is running.
        /// </summary>
        public bool CanChooseCardRegistration => !ForcedRegistration && !IsProcessing;

        /// <summary>
        /// Unlike the other setters this one raises a change even when the same source is assigned
        /// again.
        /// </summary>
        public UrlWebViewSource IFrameSource
        {
            get => _iFrameSource;
            set
            {
                _iFrameSource = value;
                OnPropertyChanged();
            }
        }

        public INavigation Navigation { get; internal set; }

        public RegisterCreditCardViewModel(IPaymentService paymentService, IProvideMTicketInformation mticketInformations)
        {
            _paymentService = paymentService;
            this.mticketInformations = mticketInformations;
            // The typed fields start as empty strings rather than null; Name stays null, which the
            // WebView path replaces with an empty string.
            CreditCardNumber = "";
            ExpiryDate = "";
            Cvv = "";

            // Assigned to the field, not the property, so no change event is raised during
            // construction; the URL is MTicketUri plus a fixed path.
            _iFrameSource = new UrlWebViewSource
            {
                Url = mticketInformations.MTicketUri + "/api/credit-cards/stripeIFrame",
            };

            CancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Runs on the finalizer thread at an unpredictable time after the instance becomes
        /// unreachable, not when the page closes.
        /// </summary>
        ~RegisterCreditCardViewModel()
        {
            _paymentService.ClearTemporaryCreditCard();
        }

        internal async Task Register(WebView creditCardWebView)
        {
            try
            {
                // Sets the busy flag, then starts tokenizing in the page; JsonConvert.ToString
                // with a single-quote delimiter turns Name into an escaped JavaScript string
                // literal for the call.
                IsProcessing = true;

                //STRIPE 
                await creditCardWebView.EvaluateJavaScriptAsync("savetoken(" + JsonConvert.ToString(Name ?? string.Empty, '\'') + ")");

                // Polls IsRunning every 500 ms for at most 40 rounds, about 20 seconds. If the
                // script stops on the third poll the loop breaks with maxCounter at 37; if it
                // never stops, the last failing test leaves maxCounter at -1, which the check
                // below treats as a timeout.
                int maxCounter = 40;
                while (maxCounter-- > 0)
                {
                    await Task.Delay(500);
                    // bool.Parse throws on anything other than a true or false string, which ends
                    // in the generic failure branch.
                    if (!bool.Parse(await creditCardWebView.EvaluateJavaScriptAsync("IsRunning()")))
                        break;
                }

                // Token and error are read even after a timeout, before the timeout branch is
                // checked.
                string token = await creditCardWebView.EvaluateJavaScriptAsync("GetToken()");
                string errorMessage = await creditCardWebView.EvaluateJavaScriptAsync("GetErrorMessage()");

                if (maxCounter <= 0)
                {
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.REGISTERCREDITCARDVIEWMODEL_REGISTRATIONERRORMESSAGE, Translations.GLOBAL_ERRORMODAL_RETURN);
                    Crashes.TrackError(new Exception("Stripe card save timeout"));
                    IsFailure = true;
                    return;
                }

                // The error text is expected to be JSON with code and message; if parsing fails or
                // either field is missing, the empty catch keeps UNKNOWN and the generic message,
                // and the thrown CardDeclinedException is handled by the declined-card catch
                // below.
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    string message = Translations.REGISTERCREDITCARDVIEWMODEL_REGISTRATIONERRORMESSAGE;
                    string code = "UNKNOWN";
                    try
                    {
                        JObject testJSonObject = JObject.Parse(errorMessage);
                        code = testJSonObject["code"].ToString();
                        message = testJSonObject["message"].ToString();
                    }
                    catch {}
                    throw new CardDeclinedException(code, message);
                }

                if (!string.IsNullOrWhiteSpace(token))
                {
                    // Saving sends the token and cardholder name; otherwise the last four digits,
                    // card name and expiry are read from the page and passed along with the token.
                    if (RegisterCard)
                        await _paymentService.RegisterCardFromTokenAsync(token, Name, CancellationTokenSource.Token);
                    else
                    {
                        string last4 = await creditCardWebView.EvaluateJavaScriptAsync("GetLast4()");
                        string cardName = await creditCardWebView.EvaluateJavaScriptAsync("GetCardName()");
                        string expMonth = await creditCardWebView.EvaluateJavaScriptAsync("GetExp_month()");
                        string expYear = await creditCardWebView.EvaluateJavaScriptAsync("GetExp_year()");

                        // int.Parse throws if the page returns a non-numeric month or year, which
                        // ends in the generic failure branch.
                        _paymentService.RegisterCardWithoutSavingFromTokenAsync(token, cardName, last4, int.Parse(expYear), int.Parse(expMonth));
                    }
                    MessagingCenter.Send(Application.Current, AppMessage.CreditCardCreated);
                    IsSuccess = true;
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                else
                    throw new Exception("no token received");
            }
            catch (CardDeclinedException e)
            {
                // Shows the exception's own message instead of the generic text used by the catch
                // below.
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, e.Message, Translations.GLOBAL_ERRORMODAL_RETURN);
                Crashes.TrackError(e);
                IsFailure = true;
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.REGISTERCREDITCARDVIEWMODEL_REGISTRATIONERRORMESSAGE, Translations.GLOBAL_ERRORMODAL_RETURN);
                Crashes.TrackError(e);
                IsFailure = true;
            }
            finally
            {
                // Cleared on every exit, including the timeout return, which also refreshes
                // CanChooseCardRegistration.
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Typed-field variant: the expiry must contain digits, a slash and digits, so "07/25"
        /// gives month 7 and year 25. The pattern is not anchored, so "12/345" yields year 34.
        /// Without a match the method returns with no alert and no state change.
        /// </summary>
        public async Task Register()
        {
            Regex regex = new Regex(@"(?<month>\d{1,2})/(?<year>\d{1,2})");
            var match = regex.Match(ExpiryDate);
            if (match.Success)
            {
                int expMonth = int.Parse(match.Groups["month"].Value);
                int expYear = int.Parse(match.Groups["year"].Value);
                try
                {
                    IsProcessing = true;

                    // Only the saving call receives the cancellation token.
                    if (RegisterCard)
                        await _paymentService.RegisterCardAsync(CreditCardNumber, expMonth, expYear, Cvv, Name, CancellationTokenSource.Token);
                    else
                        await _paymentService.RegisterCardWithoutSavingAsync(CreditCardNumber, expMonth, expYear, Cvv, Name);

                    MessagingCenter.Send(Application.Current, AppMessage.CreditCardCreated);
                    IsSuccess = true;
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                catch (CardDeclinedException e)
                {
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, e.Message, Translations.GLOBAL_ERRORMODAL_RETURN);
                    Crashes.TrackError(e);
                    IsFailure = true;
                }
                catch (Exception e)
                {
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, Translations.REGISTERCREDITCARDVIEWMODEL_REGISTRATIONERRORMESSAGE, Translations.GLOBAL_ERRORMODAL_RETURN);
                    Crashes.TrackError(e);
                    IsFailure = true;
                }
                finally
                {
                    IsProcessing = false;
                }
            }
        }

        /// <summary>
        /// Throws the registration error text unless a registration succeeded on this instance;
        /// IsSuccess is never set back to false here.
        /// </summary>
        public void Ok()
        {
            if (!IsSuccess)
                throw new Exception(Translations.REGISTERCREDITCARDVIEWMODEL_REGISTRATIONERRORMESSAGE);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
