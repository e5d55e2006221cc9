/*
 * Activates a purchased travel ticket contract and takes the user to the activation report.
 * ActivateTicketCommand calls ActivateTicket, which needs ContractId to be set; without it the
 * stack is reset and the activation view is pushed. After a successful activation with enough
 * validity left, two local notifications are scheduled: one ahead of expiry and one at expiry.
 * Failures show an alert chosen by exception type and pop to root. The loading page is hidden in
 * the finally block on every path.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Views.TravelTickets;
using MobileTicket.Forms.Infrastructure.Cancellation;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Microsoft.AppCenter.Crashes;
using Braverix.MTicket.Shared;
using Braverix.MTicket.Shared.Transport;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.TravelTickets
{
    public class ConfirmTicketOrderViewModel : INotifyPropertyChanged, IHaveCancellationTokenSource
    {
        private readonly ILoadingPageService _loadingPageService;
        private readonly INotificationService _notificationService;
        private readonly IProvideNotificationInformation _notificationInformation;
        private readonly ITravelTicketService _travelTicketService;

        /// <summary>
        /// Contract to activate; null sends ActivateTicket down the fallback path to the activation
        /// view.
        /// </summary>
        private long? _contractId;

        /// <summary>
        ///     Gets the command to activate the travel ticket product.
        /// </summary>
        public ICommand ActivateTicketCommand { get; }

        /// <summary>
        /// Its token is passed to ActivateAsync, so cancelling the source from outside aborts an
        /// activation in progress.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        public ConfirmTicketOrderViewModel(ITravelTicketService travelTicketService,
            ILoadingPageService loadingPageService,
            INotificationService notificationService,
            IProvideNotificationInformation notificationInformation
        )
        {
            _travelTicketService = travelTicketService;
            _loadingPageService = loadingPageService;
            _notificationService = notificationService;
            _notificationInformation = notificationInformation;

            ActivateTicketCommand = new Command(async () => await ActivateTicket());
        }

        public long? ContractId
        {
            get => _contractId;
            set
            {
                if (value == _contractId)
                    return;

                _contractId = value;
                OnPropertyChanged(nameof(ContractId));
            }
        }

        /// <summary>
        ///     Gets the navigation stack management interface.
        /// </summary>
        public INavigation Navigation { get; internal set; }

        protected void OnActivate()
        {
            Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
        }

        /// <summary>
        ///     Activates the ticket and creates a new <see cref="ActivateTravelTicketReportView" />.
        /// </summary>
        public async Task ActivateTicket()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => _loadingPageService.ShowLoadingPage());

                if (ContractId.HasValue)
                {
                    var activatedProduct = await _travelTicketService.ActivateAsync(new ContractActivationRequest
                    {
                        ContractId = ContractId.Value
                    }, CancellationTokenSource.Token);

                    // Notifications are only scheduled when at least 110 minutes of validity
                    // remain. With ValidUntil 120 minutes away both are scheduled; with 100
                    // minutes away neither is, and the report page still opens.
                    if (activatedProduct.ValidUntil - DateTimeOffset.UtcNow >= TimeSpan.FromMinutes(110))
                    {
                        // Delay is the remaining time minus the configured lead time. For example,
                        // 120 minutes left and a 15-minute BeforeExpirationNotification give a
                        // reminder in 105 minutes.
                        var willExpireNotification = new Services.Notification(
                            await _notificationService.GenerateId(),
                            Translations.NOTIFICATION_TICKET_WILL_EXPIRE_TITLE,
                            Translations.NOTIFICATION_TICKET_WILL_EXPIRE_MESSAGE, "",
                            (activatedProduct.ValidUntil - DateTimeOffset.UtcNow).Subtract(_notificationInformation.BeforeExpirationNotification)
                        );
                        // Delay is the full remaining time, so this one fires at expiry. Each
                        // notification asks GenerateId for its own id.
                        var ExpiredNotification = new Services.Notification(await _notificationService.GenerateId(),
                            Translations.NOTIFICATION_TICKET_HAS_EXPIRED_TITLE,
                            Translations.NOTIFICATION_TICKET_HAS__EXPIRED_MESSAGE, "",
                            activatedProduct.ValidUntil - DateTimeOffset.UtcNow
                        );
                        // Each notification goes to its own channel.
                        _notificationService.SendNotification(willExpireNotification, NotificationStatusChannel.WillExpire);
                        _notificationService.SendNotification(ExpiredNotification, NotificationStatusChannel.Expired);
                    }

                    await Application.Current.MainPage.Navigation.PushAsync(
                        new ActivateTravelTicketReportView(activatedProduct));
                }
                else
                {
                    // Without a contract the stack is reset before the activation view is pushed,
                    // so the new page sits directly above root.
                    await Application.Current.MainPage.Navigation.PopToRootAsync(true);
                    await Application.Current.MainPage.Navigation.PushAsync(new ActivateTravelTicketView());
                }
            }
            catch (NetworkInformationException)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                    Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, Translations.GLOBAL_ERRORMODAL_RETURN);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                return;
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                    Translations.CONFIRMTICKETORDERVIEWMODEL_ERRORACTIVATIONTEXT, Translations.GLOBAL_ERRORMODAL_RETURN);
                Crashes.TrackError(e);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
                return;
            }
            finally
            {
                // Runs after either catch block, including their returns, so the loading page is
                // hidden on every path.
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
