/*
 * Backs the last step of a resident request. It holds two consent flags, and ConfirmRequest is
 * enabled only while sales conditions are accepted. SubmitRequestAsync stores the commercial
 * consent on the current subscription request and submits the profile request. It then shows a
 * confirmation alert and rebuilds navigation as root plus the request status page. A loading page
 * covers the whole submission and is hidden in finally, on success and on failure alike.
 */
using System;
using System.Threading.Tasks;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.CustomerSubscriptionRequest;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest
{
    public class ResidentRequestConfirmationViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private readonly ILoadingPageService _loadingPageService;
        private readonly IErrorModalService _errorModalService;
        private readonly ICustomerProfileService _customerProfileService;
        private readonly CustomerSubscriptionRequest _customerSubscriptionRequest;
        private bool _salesconditionsAccepted;
        private bool _commercialsAccepted;

        public bool SalesConditionsAccepted
        {
            get => _salesconditionsAccepted;
            set
            {
                if (value == _salesconditionsAccepted)
                    return;
                _salesconditionsAccepted = value;
                OnPropertyChanged("SalesConditionsAccepted");
                // The Command caches its can-execute state. Without this call, the confirm button
                // would not enable or disable as the checkbox changes.
                ConfirmRequest.ChangeCanExecute();
            }
        }

        public bool CommercialsAccepted
        {
            get => _commercialsAccepted;
            set
            {
                if (value == _commercialsAccepted)
                    return;
                _commercialsAccepted = value;
                OnPropertyChanged("CommercialsAccepted");
            }
        }

        public Command ConfirmRequest { get; set; }

        public INavigation Navigation { get; internal set; }

        public ResidentRequestConfirmationViewModel(
          ILoadingPageService loadingPageService,
          IErrorModalService errorModalService,
          ICustomerProfileService customerProfileService,
          ICustomerSubscriptionRequestProvider customerSubscriptionRequestProvider)
        {
            _loadingPageService = loadingPageService;
            _errorModalService = errorModalService;
            _customerProfileService = customerProfileService;
            _customerSubscriptionRequest = customerSubscriptionRequestProvider.CurrentSubscriptionRequest;
            // The can-execute delegate reads SalesConditionsAccepted, which is false at
            // construction, so the command starts disabled.
            ConfirmRequest = new Command(async () => await SubmitRequestAsync(), () => SalesConditionsAccepted);
        }

        internal async Task SubmitRequestAsync()
        {
            Device.BeginInvokeOnMainThread(() => _loadingPageService.ShowLoadingPage());
            try
            {
                // Writes the consent just before submitting, so it reflects the checkbox at the
                // moment of confirming.
                _customerSubscriptionRequest.Identity.AgreeToReceiveCommercials = CommercialsAccepted;
                await _customerProfileService.SubmitProfileRequestAsync(System.Threading.CancellationToken.None);
                await Application.Current.MainPage.DisplayAlert(Translations.RESIDENT_CONFIRMATION_DIALOG_TITLE, Translations.RESIDENT_CONFIRMATION_DIALOG_TEXTE, Translations.RESIDENT_CONFIRMATION_DIALOG_BUTTON);
                // Pops to root first and then pushes the status page, so Back from it returns
                // straight to root rather than into the form steps.
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                await Application.Current.MainPage.Navigation.PushAsync(new ResidentRequestView());
            }
            catch (Exception ex)
            {
                // A failure in submission, the alert or navigation is sent to App Center and shown
                // as a connection error. Navigation then returns to root with animation.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
                await Application.Current.MainPage.Navigation.PopToRootAsync(true);
            }
            finally
            {
                // Dispatched to the main thread like the show call, so it runs whichever thread
                // the await resumed on.
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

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
