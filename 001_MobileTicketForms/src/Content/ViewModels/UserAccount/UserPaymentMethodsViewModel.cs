/*
 * Lists the user's saved credit cards, reloads them when the app broadcasts that a card was
 * created, and deletes a card followed by a reload. OnInitialize and Delete both lead into
 * LoadCreditCards, which fetches the cards from the payment service and replaces CreditCards on
 * the main thread, with IsLoading set for the duration. One CancellationTokenSource, created in
 * the constructor and exposed through IHaveCancellationTokenSource, supplies the token for every
 * load and delete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Views;
using MobileTicket.Forms.Infrastructure.Cancellation;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Microsoft.AppCenter.Crashes;
using Braverix.MTicket.Shared.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount
{
    public class UserPaymentMethodsViewModel : INotifyPropertyChanged, IHaveCancellationTokenSource
    {
        private readonly IPaymentService _paymentService;

        private bool _isLoading;

        public ICommand AddPaymentMethodCommand { get; }
        public CancellationTokenSource CancellationTokenSource { get;  }

        public ObservableCollection<CreditCard> CreditCards { get; set; } = new ObservableCollection<CreditCard>();


        public UserPaymentMethodsViewModel(IPaymentService paymentService)
        {
            _paymentService = paymentService;
            CancellationTokenSource = new CancellationTokenSource();

            // Pushes the card registration page with animation; the list refreshes later through
            // the card-created message, not when this push returns.
            AddPaymentMethodCommand = new Command(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(new RegisterCreditCardView(true),true);
            });

            //Handle page behavior when a new payment is created
            MessagingCenter.Subscribe<Application>(this, Messages.AppMessage.CreditCardCreated, sender =>
            {
                OnInitialize();
            });
        }

        /// <summary>
        /// Removes the card-created subscription made in the constructor when the instance is
        /// finalized.
        /// </summary>
        ~UserPaymentMethodsViewModel()
        {
            MessagingCenter.Unsubscribe<Application>(this, Messages.AppMessage.CreditCardCreated);
        }
        
        /// <summary>
        /// Bound loading flag; only a real change raises PropertyChanged.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (value == _isLoading)
                    return;

                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public INavigation Navigation { get; internal set; }

        /// <summary>
        /// Starts a load with the shared token. The card-created subscription also calls this, so
        /// every new card triggers a full reload.
        /// </summary>
        public async void OnInitialize()
        {
            await HttpPolicy.ExecuteAsync(LoadCreditCards, CancellationTokenSource.Token, false);
        }

        protected async Task LoadCreditCards(CancellationToken cancellationToken)
        {
            Device.BeginInvokeOnMainThread(() => { IsLoading = true; });
            IsLoading = true;

            try
            {
                // Stays null unless the service call assigns it, and a null result leaves the
                // current list as it is.
                IEnumerable<CreditCard> creditCards = null;
                await HttpPolicy.ExecuteAsync(async () =>
                {
                    creditCards = await _paymentService.GetCreditCardsAsync(cancellationToken);
                });

                if (creditCards != null)
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Cleared and refilled on the main thread, so the collection's change
                        // notifications arrive there. Each card is added on its own, raising one
                        // add notification per card.
                        CreditCards.Clear();
                        creditCards.ForEach(CreditCards.Add);
                    });
            }
            catch (Exception e)
            {


                // The error is tracked, shown in an alert, logged and then rethrown, so the caller
                // still sees the failure after the alert is dismissed.
                Crashes.TrackError(e);
                await App.Current.MainPage.DisplayAlert($"{Translations.GLOBAL_ERRORMODAL_TITLE}", $"{Translations.USERACCOUNTPAYMENTMODEVIEWMODEL_LOADINGCARD_ERROR}", $"{Translations.GLOBAL_ERRORMODAL_RETURN}");
                Console.WriteLine(e);
                throw;
            }
            finally
            {
                // Runs after success or failure, so the loading indicator is always turned off on
                // the main thread.
                Device.BeginInvokeOnMainThread(() => { IsLoading = false; });
            }
        }

        /// <summary>
        /// Deletes the card by its Id and then reloads the whole list with the shared token. If the
        /// delete throws, the reload does not run and the exception reaches the caller.
        /// </summary>
        public async Task Delete(CreditCard creditCard)
        {
            await HttpPolicy.ExecuteAsync(async () =>
            {
                await _paymentService.DeleteCreditCardAsync(creditCard.Id, CancellationTokenSource.Token);
            });

            await LoadCreditCards(CancellationTokenSource.Token);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
