/*
 * Drives the resident profile status page. InitView resets the state and refreshes profiles. It
 * then reads the end date of the first currently valid resident or scholarship profile. From the
 * newest such request it sets either the processing state or the refused state with its comment.
 * Each stored setter always notifies and also raises the derived texts and flags that depend on
 * it. ApplyForResidentProfilCommand checks the account state and opens either the identity form or
 * the account-linking page.
 */
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Views.UserAccount;
using MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Microsoft.AppCenter.Crashes;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Braverix.MTicket.Shared.Account;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest
{
    public class ResidentRequestViewModel : INotifyPropertyChanged
    {
        private ICustomerProfileService _profileService;
        private DateTimeOffset? _residentExpieryDate;
        private bool _hasOpenRequest;
        private bool _hasRefusedRequest;
        private bool _canRequest;
        private string _decisionComment;
        private DateTimeOffset openRequestCreationDate;
        private readonly ILoadingPageService _loadingPageService;
        private readonly IErrorModalService _errorModalService;
        private readonly IProvideUserAccount _userAccountProvider;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => this.PropertyChanged?.Invoke((object)this, new PropertyChangedEventArgs(propertyName));

        public ICommand ApplyForResidentProfilCommand { get; set; }

        public ResidentRequestViewModel(ICustomerProfileService profileService, ILoadingPageService loadingPageService, IErrorModalService errorModalService, IProvideUserAccount userAccountProvider)
        {
            // Wraps an async method in a plain Action, so exceptions inside it are handled by
            // GoToResidentProfileRequest itself.
            this.ApplyForResidentProfilCommand = (ICommand)new Command((Action)(async () => await this.GoToResidentProfileRequest()));
            this._profileService = profileService;
            this._loadingPageService = loadingPageService;
            this._errorModalService = errorModalService;
            this._userAccountProvider = userAccountProvider;
        }

        /// <summary>
        /// There is no equality check, so assigning the same value still raises all three notices.
        /// </summary>
        public DateTimeOffset? ResidentExpieryDate
        {
            get => this._residentExpieryDate;
            set
            {
                this._residentExpieryDate = value;
                this.OnPropertyChanged(nameof(ResidentExpieryDate));
                this.OnPropertyChanged("ResidentStateText");
                this.OnPropertyChanged("ShowCurrentProfile");
            }
        }

        /// <summary>
        /// The current profile shows only when a valid end date exists and no request is being
        /// processed.
        /// </summary>
        public bool ShowCurrentProfile => this.ResidentExpieryDate.HasValue && !this.HasOpenRequest;

        /// <summary>
        /// When ResidentExpieryDate is null, string.Format inserts an empty string for it.
        /// </summary>
        public string ResidentStateText => string.Format(Translations.RESIDENT_CURRENTPROFILE, this.ResidentExpieryDate);

        public string OpenRequestText => string.Format(Translations.RESIDENT_OPENREQUEST, (object)this.OpenRequestCreationDate);

        public bool HasOpenRequest
        {
            get => this._hasOpenRequest;
            set
            {
                this._hasOpenRequest = value;
                this.OnPropertyChanged(nameof(HasOpenRequest));
                this.OnPropertyChanged("OpenRequestText");
                this.OnPropertyChanged("ShowCurrentProfile");
            }
        }

        public DateTimeOffset OpenRequestCreationDate
        {
            get => this.openRequestCreationDate;
            private set
            {
                this.openRequestCreationDate = value;
                this.OnPropertyChanged(nameof(OpenRequestCreationDate));
                this.OnPropertyChanged("OpenRequestText");
                this.OnPropertyChanged("RefusedRequestText");
            }
        }

        public bool HasRefusedRequest
        {
            get => this._hasRefusedRequest;
            set
            {
                this._hasRefusedRequest = value;
                this.OnPropertyChanged(nameof(HasRefusedRequest));
                this.OnPropertyChanged("RefusedRequestText");
            }
        }

        /// <summary>
        /// Reuses OpenRequestCreationDate, because InitView stores the newest request's creation
        /// date whatever its state.
        /// </summary>
        public string RefusedRequestText => string.Format(Translations.RESIDENT_REFUSED_REQUEST, (object)this.OpenRequestCreationDate, (object)this.DecisionComment);

        public string DecisionComment
        {
            get => this._decisionComment;
            set
            {
                this._decisionComment = value;
                this.OnPropertyChanged(nameof(DecisionComment));
                this.OnPropertyChanged("RefusedRequestText");
            }
        }

        public bool CanRequest
        {
            get => this._canRequest;
            set
            {
                this._canRequest = value;
                this.OnPropertyChanged(nameof(CanRequest));
            }
        }

        public INavigation Navigation { get; internal set; }

        /// <summary>
        /// This is async void, so callers cannot await it or catch its errors. Failures are handled
        /// in the catch below.
        /// </summary>
        internal async void InitView()
        {
            Device.BeginInvokeOnMainThread((Action)(() => this._loadingPageService.ShowLoadingPage()));
            // The reset comes before loading, so a failed load leaves no open, refused or current
            // profile shown.
            this.HasOpenRequest = false;
            this.HasRefusedRequest = false;
            this.ResidentExpieryDate = new DateTimeOffset?();
            try
            {
                await this._profileService.RefreshAsync(true, System.Threading.CancellationToken.None);
                this.CanRequest = await this._profileService.CanRequestProfileAsync(System.Threading.CancellationToken.None);
                // Keeps only resident or scholarship profiles whose end date is after now and
                // whose start date is absent or not after now. Example: start null with end
                // tomorrow is kept, while a start of tomorrow is dropped. FirstOrDefault takes the
                // first in the service's order, not the latest end.
                CustomerProfile customerProfile = this._profileService.GetProfiles().Where<CustomerProfile>((Func<CustomerProfile, bool>)(x => x.Type == CustomerProfileType.Resident || x.Type == CustomerProfileType.Scholarship)).ToList<CustomerProfile>().Where<CustomerProfile>((Func<CustomerProfile, bool>)(cp =>
                {
                    if (!(cp.EndDate > DateTimeOffset.UtcNow))
                        return false;
                    DateTimeOffset? startDate = cp.StartDate;
                    if (!startDate.HasValue)
                        return true;
                    startDate = cp.StartDate;
                    DateTimeOffset utcNow = DateTimeOffset.UtcNow;
                    return startDate.HasValue && startDate.GetValueOrDefault() <= utcNow;
                })).FirstOrDefault<CustomerProfile>();
                if (customerProfile != null)
                    this.ResidentExpieryDate = new DateTimeOffset?(customerProfile.EndDate);
                // Orders resident and scholarship requests by CreationDate, newest first, and
                // keeps only that one. An older refused request is ignored once a newer one
                // exists.
                CustomerProfileRequestInformation profileRequestInformation = Enumerable.Where<CustomerProfileRequestInformation>(await this._profileService.CheckProfileRequestStatesAsync(System.Threading.CancellationToken.None), (Func<CustomerProfileRequestInformation, bool>)(pr => pr.ProfileType == CustomerProfileType.Resident || pr.ProfileType == CustomerProfileType.Scholarship)).OrderByDescending<CustomerProfileRequestInformation, DateTimeOffset>((Func<CustomerProfileRequestInformation, DateTimeOffset>)(pr => pr.CreationDate)).FirstOrDefault<CustomerProfileRequestInformation>();
                if (profileRequestInformation != null)
                {
                    this.OpenRequestCreationDate = profileRequestInformation.CreationDate;
                    // A newest request in any other state sets only the creation date and leaves
                    // both flags false.
                    if (profileRequestInformation.State == CustomerProfileRequestState.Processing)
                    {
                        this.HasOpenRequest = true;
                    }
                    else if (profileRequestInformation.State == CustomerProfileRequestState.Refused)
                    {
                        this.HasRefusedRequest = true;
                        this.DecisionComment = profileRequestInformation.DecisionComment;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported with no properties or attachments and shown as a
                // connection error. Flags stay as reset, or as far as loading got.
                Crashes.TrackError(ex, (System.Collections.Generic.IDictionary<string, string>)null, System.Array.Empty<Microsoft.AppCenter.Crashes.ErrorAttachmentLog>());
                this._errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
            }
            // Re-raised even after a failure, so bindings reread CanRequest if an exception
            // skipped its assignment.
            this.OnPropertyChanged("CanRequest");
            Device.BeginInvokeOnMainThread((Action)(() => this._loadingPageService.HideLoadingPage()));
        }

        /// <summary>
        /// Only a MailValidated or TransferValidated account opens the identity form, with the
        /// account's mail address. A null result or any other state shows an alert and opens the
        /// account data page.
        /// </summary>
        private async System.Threading.Tasks.Task GoToResidentProfileRequest()
        {
            try
            {
                SecureStorageKeys.UserAccountData accountDataResult = await this._userAccountProvider.GetUserAccountState();
                if (accountDataResult != null && (accountDataResult.State == AccountState.MailValidated || accountDataResult.State == AccountState.TransferValidated))
                    await Application.Current.MainPage.Navigation.PushAsync(new IdentityFormView(accountDataResult.MailAddress));
                else
                {
                    await Application.Current.MainPage.DisplayAlert(Translations.RESIDENTREQUESTVIEWMODEL_LINKACCOUNTREQUIRED_TITLE, Translations.RESIDENTREQUESTVIEWMODEL_LINKACCOUNTREQUIRED_MESSAGE, Translations.RESIDENTREQUESTVIEWMODEL_LINKACCOUNTREQUIRED_OK);
                    await Application.Current.MainPage.Navigation.PushAsync(new UserAccountDataView(true));
                    // After the push, the entry just below the top of Navigation's stack is the
                    // page that was current, when Navigation is the main page's stack. Removing it
                    // makes Back from the account page skip that page.
                    this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
                }
            }
            catch (Exception)
            {
                // Errors from the account lookup, alert or navigation are shown as a connection
                // error. Unlike InitView, they are not sent to Crashes.
                this._errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
            }
        }
    }
}
