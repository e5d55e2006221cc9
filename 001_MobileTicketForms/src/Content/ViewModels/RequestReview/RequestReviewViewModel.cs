/*
 * Runs an in-app review prompt whose buttons map to commands: satisfied, not really satisfied, not
 * satisfied (confirm or cancel), maybe later and hide forever. The constructor starts a background
 * task that reads the customer record from secure storage, and every action awaits that task
 * before it touches the record. Positive, negative and hide-forever outcomes post a review record
 * through SendRequest, clear the record's RequestReview flag and save it. Maybe later and cancel
 * only save and close the alert. Every save stamps LastRequestReview with the current UTC time,
 * and that timestamp decides whether the hide-forever option is offered on the next load.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Plugin.StoreReview;
using System.ComponentModel;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using CommonServiceLocator;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Infrastructure.Http;
using Braverix.MTicket.Shared;
using Newtonsoft.Json;
using Braverix.MTicket.Shared.RequestReview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Crashes = Microsoft.AppCenter.Crashes.Crashes;

namespace MobileTicket.Forms.Content.ViewModels.RequestReview
{
    public class RequestReviewViewModel : INotifyPropertyChanged
    {
        private readonly IAccountService _accountService;
        private readonly IDisplayCustomAlertService _displayCustomAlertService;
        private readonly IErrorModalService _errorModalService;
        private readonly IProvideDeviceInformation _deviceInformationProvider;
        private readonly IProvideHttpClient _httpClientProvider;
        private readonly IProvideRequestReviewConfiguration _requestReviewConfigurationProvider;
        private readonly IProvideVersionNumber _versionNumberProvider;
        private readonly ILoadingPageService _loadingPageService;
        private readonly IToastMessageService _toastMessageService;
        private bool _canHideForever;
        private bool _isWritingComment;
        /// <summary>
        /// Free text typed by the customer for a negative review; NotSatisfiedConfirm refuses to
        /// send while it is null or empty, and it is HTML-encoded when the review body is built.
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Label of the dissatisfied button last pressed, copied into the header of the negative
        /// review body.
        /// </summary>
        public string ButtonClicked { get; set; }
        public bool CustomerRequestReview { get; set; }

        public bool CanHideForever
        {
            get => _canHideForever;
            set
            {
                // Returning on an unchanged value keeps bindings from being refreshed for nothing;
                // IsWritingComment follows the same rule.
                if (value == _canHideForever)
                    return;

                _canHideForever = value;
                OnPropertyChanged(nameof(CanHideForever));
            }
        }

        /// <summary>
        /// True while the comment entry is shown; both dissatisfied commands set it, and nothing in
        /// this class resets it.
        /// </summary>
        public bool IsWritingComment
        {
            get => _isWritingComment;
            set
            {
                if (value == _isWritingComment)
                    return;

                _isWritingComment = value;
                OnPropertyChanged(nameof(IsWritingComment));
            }
        }

        /// <summary>
        /// Loaded asynchronously in the constructor; every action waits for that load to finish.
        /// </summary>
        private SecureStorageKeys.CustomerData _customerData { get; set; }

        /// <summary>
        /// Awaited at the start of ManageActionAsync, so a button pressed before the load ends
        /// waits for it instead of working on a null record; the task body catches its own
        /// exceptions, so awaiting it does not throw from a failed read.
        /// </summary>
        private readonly Task _loadCustomerDataTask;

        public ICommand MaybeLaterCommand { get; }
        public ICommand SatisfiedCommand { get; set; }
        public ICommand NotReallySatisfiedCommand { get; set; }
        public ICommand NotSatisfiedCommand { get; set; }
        public ICommand NotSatisfiedConfirmCommand { get; set; }
        public ICommand NotSatisfiedCancelCommand { get; set; }
        public ICommand HideForeverCommand { get; set; }

        public RequestReviewViewModel()
        {
            _accountService = ServiceLocator.Current.GetService<IAccountService>();
            _deviceInformationProvider = ServiceLocator.Current.GetService<IProvideDeviceInformation>();
            _displayCustomAlertService = ServiceLocator.Current.GetService<IDisplayCustomAlertService>();
            _errorModalService = ServiceLocator.Current.GetService<IErrorModalService>();
            _httpClientProvider = ServiceLocator.Current.GetService<IProvideHttpClient>();
            _loadingPageService = ServiceLocator.Current.GetService<ILoadingPageService>();
            _requestReviewConfigurationProvider = ServiceLocator.Current.GetService<IProvideRequestReviewConfiguration>();
            _toastMessageService = ServiceLocator.Current.GetService<IToastMessageService>();
            _versionNumberProvider = ServiceLocator.Current.GetService<IProvideVersionNumber>();

            // Commands that end the prompt go through ManageActionAsync. The two dissatisfied
            // buttons only record their label and switch to comment mode on the main thread; the
            // negative review is sent later by NotSatisfiedConfirmCommand.
            MaybeLaterCommand = new Command(async () => await ManageActionAsync(RequestReviewActionEnum.MaybeLater));
            SatisfiedCommand = new Command(async () => await ManageActionAsync(RequestReviewActionEnum.Satisfied));
            NotReallySatisfiedCommand = new Command(() => Device.BeginInvokeOnMainThread(() =>
            {
                ButtonClicked = "Pas vraiment satisfait";
                IsWritingComment = true;
            }));
            NotSatisfiedCommand = new Command(() => Device.BeginInvokeOnMainThread(() =>
            {
                ButtonClicked = "Insatisfait";
                IsWritingComment = true;
            }));
            NotSatisfiedConfirmCommand =
                new Command(async () => await ManageActionAsync(RequestReviewActionEnum.NotSatisfiedConfirm));
            NotSatisfiedCancelCommand =
                new Command(async () => await ManageActionAsync(RequestReviewActionEnum.NotSatisfiedCancel));
            HideForeverCommand = new Command(async () => await ManageActionAsync(RequestReviewActionEnum.HideForever));

            // Background load. CanHideForever becomes true only after an earlier prompt has
            // been handled, since SaveCustomerDataAsync stamps LastRequestReview.
            _loadCustomerDataTask = Task.Run(async () =>
            {
                try
                {
                    _customerData = await "MTICKET:CUSTOMER_DATA".GetDataAsync<SecureStorageKeys.CustomerData>();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // With no stored record, or a record never stamped by a save, hide forever
                        // stays hidden; this runs on the main thread because the setter raises
                        // PropertyChanged for bindings.
                        CanHideForever = _customerData?.LastRequestReview.HasValue ?? false;
                    });
                }
                catch (Exception e)
                {
                    // A failed read leaves _customerData null, and ManageActionAsync then starts
                    // from a fresh record.
                    Crashes.TrackError(e);
                }
            });
        }

        /// <summary>
        /// Handles one prompt outcome: waits for the background load, makes sure a record exists,
        /// then posts and/or saves depending on the action.
        /// </summary>
        private async Task ManageActionAsync(RequestReviewActionEnum requestReviewActionEnum)
        {
            await _loadCustomerDataTask;
            if (_customerData == null)
                _customerData = new SecureStorageKeys.CustomerData();

            switch (requestReviewActionEnum)
            {
                case RequestReviewActionEnum.Satisfied:
                    // SendRequest catches its own failures, so the store review request and the
                    // save below still run when the post fails.
                    await SendRequest(new Braverix.MTicket.Shared.RequestReview.RequestReview { Type = RequestReviewType.Positive });
                    try
                    {
                        if (CrossStoreReview.IsSupported)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // DisplayTestReview from configuration is passed as the plugin's
                                // test-mode flag.
                                await CrossStoreReview.Current.RequestReview(
                                    _requestReviewConfigurationProvider.DisplayTestReview);
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                    // Clearing RequestReview marks the prompt as answered; SaveCustomerDataAsync
                    // adds the timestamp.
                    _customerData.RequestReview = false;
                    await SaveCustomerDataAsync();
                    break;
                case RequestReviewActionEnum.NotSatisfiedConfirm:
                    // An empty comment leaves the prompt open: nothing is sent, saved or closed.
                    if (string.IsNullOrEmpty(Comment))
                        return;

                    // GetReviewStringAsync is awaited while the request object is built. The
                    // thank-you toast is passed as the success callback, so it only appears when
                    // the post succeeds.
                    await SendRequest(new Braverix.MTicket.Shared.RequestReview.RequestReview
                        {
                            Type = RequestReviewType.Negative,
                            Comment = await GetReviewStringAsync()
                        }, () =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                _toastMessageService.ShortAlert(Translations.REQUESTREVIEW_THANK_YOU);
                            });
                        }
                    );
                    _customerData.RequestReview = false;
                    await SaveCustomerDataAsync();
                    break;
                case RequestReviewActionEnum.HideForever:
                    await SendRequest(new Braverix.MTicket.Shared.RequestReview.RequestReview { Type = RequestReviewType.HideForever });
                    _customerData.RequestReview = false;
                    await SaveCustomerDataAsync();
                    break;
                // Deferring keeps RequestReview as it was but still stamps LastRequestReview, so
                // the next load offers hide forever.
                case RequestReviewActionEnum.MaybeLater:
                case RequestReviewActionEnum.NotSatisfiedCancel:
                    await SaveCustomerDataAsync();
                    _displayCustomAlertService.HideCustomAlert();
                    break;
            }
        }

        /// <summary>
        /// Posts the record as JSON to api/request-review, with the loading page shown around the
        /// call. On success it closes the alert and runs the optional callback. A missing client or
        /// a non-success status is thrown and handled like any other failure: tracked, shown in the
        /// error modal, and the navigation stack popped to root. The loading page is hidden on
        /// every path.
        /// </summary>
        private async Task SendRequest(Braverix.MTicket.Shared.RequestReview.RequestReview requestReview, Action action = null)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _loadingPageService.ShowLoadingPage();
            });
            try
            {
                using (HttpClient client = await _httpClientProvider.GetClientAsync(CancellationToken.None))
                {
                    // A null client becomes a NetworkInformationException so it takes the same
                    // error path as a failed post.
                    if (client == null)
                        throw new NetworkInformationException();


                    HttpResponseMessage response = await client.PostAsync(
                        "api/request-review",
                        JsonContent.Of(requestReview),
                        CancellationToken.None
                    );
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(response.ReasonPhrase ?? "");
                    }
                }
                _displayCustomAlertService.HideCustomAlert();
                action?.Invoke();
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
                _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
                await Application.Current.MainPage.Navigation.PopToRootAsync(true);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => { _loadingPageService.HideLoadingPage(); });
            }
        }

        private async Task SaveCustomerDataAsync()
        {
            // Every action that saves stamps the time here, then writes the whole record back
            // under the key it was read from.
            _customerData.LastRequestReview = DateTimeOffset.UtcNow;
            await "MTICKET:CUSTOMER_DATA".SetDataAsync(_customerData);
        }

        /// <summary>
        /// Builds the HTML body of a negative review. A header block holds the user id, platform
        /// and OS version, app version and the pressed button label, followed by the customer's
        /// comment. Only the comment is HTML-encoded; the header values are inserted as they are.
        /// </summary>
        private async Task<string> GetReviewStringAsync()
        {
            var mTicketNumber = await _accountService.GetUserIdAsync(CancellationToken.None);

            return $@"
<html>
    <head>
    </head>
    <body>
        *****************************************<br />
        Numero M'Ticket : {mTicketNumber}<br />
        OS : {_deviceInformationProvider.Platform} {_deviceInformationProvider.OsVersion}<br />
        App. Version : {_versionNumberProvider.Get()}<br />
        Bouton sélectionné : {this.ButtonClicked}<br />
        *****************************************<br /><br />
        Bonjour,<br />
        {System.Net.WebUtility.HtmlEncode(Comment)}
    </body>
</html>";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
