/*
 * Shows a paged list of the user's past transactions from a view model taken from the service
 * locator. The constructor loads the first page. Scrolling to the last item loads the next page.
 * Tapping an item downloads its receipt. The export button asks for a period and downloads the
 * history for that date range.
 */
using System;
using CommonServiceLocator;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels.UserAccount;
using MobileTicket.Forms.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.UserAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAccountHistoryView : ContentPage
    {
        private readonly UserAccountHistoryViewModel _vm;

        public UserAccountHistoryView()
        {
            Title = Translations.USERACCOUNTHISTORYVIEW_TAB;
            _vm = ServiceLocator.Current.GetInstance<UserAccountHistoryViewModel>();
            BindingContext = _vm;
            InitializeComponent();
            // The argument works as a start offset: the first load begins at zero, and later loads
            // pass the current item count.
            _vm.Load(0);
        }

        private void TransactionHistoryList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var transaction = e.Item as DisplayedCustomerTransaction;
            var index = _vm.CustomerTransactions.IndexOf(transaction);
            // Only the last item triggers a load, and only once more than five items are shown. An
            // item not in the list gives index -1 and loads nothing.
            if (_vm.CustomerTransactions.Count > 5 && _vm.CustomerTransactions.Count - 1 <= index)
            {
                _vm.Load(_vm.CustomerTransactions.Count);
            }
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (e is TappedEventArgs args)
            {
                if (args.Parameter is DisplayedCustomerTransaction transaction)
                {
                    _vm.DownloadReceipt(transaction);
                }
            }
        }

        private async void ExportHistory_ClickedAsync(object sender, EventArgs e)
        {
            // The chosen button's translated text is returned. Cancel or dismissal matches no
            // branch, so nothing is downloaded.
            var selection = await DisplayActionSheet(Translations.USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD,
                Translations.USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_CANCEL, null,
                Translations.USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_THISMONTH,
                Translations.USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_LASTMONTH,
                Translations.USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_YEAR);
            var today = new DateTimeOffset(DateTime.Today);
            // Moves back to the first of the month: on the 17th, AddDays(-16) gives the 1st.
            var from = today.AddDays((DateTime.Today.Day * -1) + 1);
            if (selection == Translations.USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_THISMONTH)
            {
                _vm.DownloadHistory(from, from.AddMonths(1));
            }
            else if (selection == Translations.USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_LASTMONTH)
            {
                _vm.DownloadHistory(from.AddMonths(-1), from);
            }
            else if (selection == Translations.USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_YEAR)
            {
                // Eleven months back up to the next month's first covers twelve whole months, the
                // current one included.
                _vm.DownloadHistory(from.AddMonths(-11), from.AddMonths(1));
            }
        }
    }
}
