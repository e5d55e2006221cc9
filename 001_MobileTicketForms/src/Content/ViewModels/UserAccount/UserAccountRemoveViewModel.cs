/*
 * Deletes the user's account on the server once the user confirms in an alert. A loading page is
 * shown during the request and a result alert afterwards, and failures are split into a network
 * case and a general case, each with its own message.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount
{
    public class UserAccountRemoveViewModel
    {
        private readonly IAccountService _accountService;
        private readonly ILoadingPageService _loadingPageService;
        public ICommand RemoveAccountCommand { get;}

        public UserAccountRemoveViewModel(IAccountService accountService, ILoadingPageService loadingPageService)
        {
            _accountService = accountService;
            _loadingPageService = loadingPageService;
            RemoveAccountCommand = new Command(async () => await RemoveAccount());
        }
        /// <summary>
        /// Declining the confirmation does nothing. After the user accepts, the outcome is stored
        /// as a code and reported after the try: 0 means success, 1 means
        /// NetworkInformationException and 2 means any other exception.
        /// </summary>
        public async Task RemoveAccount()
        {
            bool acceptance = await Application.Current.MainPage.DisplayAlert(
                Translations.USERACCOUNTREMOVEVIEWMODEL_CONFIRM_TITLE,
                Translations.USERACCOUNTREMOVEVIEWMODEL_CONFIRM_MESSAGE,
                Translations.USERACCOUNTREMOVEVIEWMODEL_CONFIRM_YES,
                Translations.USERACCOUNTREMOVEVIEWMODEL_CONFIRM_CANCEL);

            if (acceptance)
            {
                int error = 0;
                
                try
                {
                    // The success alert is posted together with hiding the loading page and is not
                    // awaited, so RemoveAccount returns without waiting for the user to close it.
                    Device.BeginInvokeOnMainThread(_loadingPageService.ShowLoadingPage);
                    await _accountService.RemoveAccount(System.Threading.CancellationToken.None);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _loadingPageService.HideLoadingPage();
                        Application.Current.MainPage.DisplayAlert(
                        Translations.USERACCOUNTREMOVEVIEWMODEL_SUCCESS_TITLE,
                        Translations.USERACCOUNTREMOVEVIEWMODEL_SUCCESS_MESSAGE,
                        Translations.GLOBAL_ERRORMODAL_RETURN);
                    });
                                
                }
                catch (System.Net.NetworkInformation.NetworkInformationException)
                {
                    error = 1;
                }
                catch (Exception)
                {
                    error = 2;
                }

                // On failure the loading page shown above is hidden before the alert.
                if (error != 0)
                {
                    Device.BeginInvokeOnMainThread(_loadingPageService.HideLoadingPage);
                }
                // The failure alerts are awaited, so RemoveAccount returns only after the user
                // closes the message.
                switch (error)
                {
                    case 1:
                        await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, 
                            Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, 
                            Translations.GLOBAL_ERRORMODAL_RETURN);
                        break;
                    case 2:
                        await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE, 
                            Translations.USERACCOUNTREMOVEVIEWMODEL_FAIL, 
                            Translations.GLOBAL_ERRORMODAL_RETURN);
                        break;
                }
                
            }
        }
    }
}
