/*
 * Collects identity details for a resident request on a Xamarin.Forms page backed by an
 * IdentityFormViewModel taken from the service locator. The constructor gives the view model the
 * page's Navigation and the mail address, makes it the binding context, then wires handlers onto
 * the named entries. Name entries are forced to uppercase, and the birth-date fields move focus
 * from day to month to year and select their text on focus. The address is chosen on a pushed
 * EnterAddressView; its awaited result is written back to the view model before the page is popped
 * and the form refreshed.
 */
using System.Threading.Tasks;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest;
using MobileTicket.Forms.Content.Views.UserAccount.AddressForm;
using MobileTicket.Forms.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IdentityFormView : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor and shared by every handler and the address picker.
        /// </summary>
        private readonly IdentityFormViewModel _vm;

        public IdentityFormView (string userMailAddress)
        {
            Title = Translations.RESIDENT_TABNAME;
            _vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<IdentityFormViewModel> ();
            _vm.Navigation = Navigation;
            _vm.Email = userMailAddress;
            BindingContext = _vm;
            InitializeComponent ();
            // Handlers are attached after InitializeComponent, since the named entries exist only
            // once it has run.
            FirstName.Keyboard = Keyboard.Create (KeyboardFlags.CapitalizeCharacter);
            FirstName.TextChanged += Name_TextChanged;

            LastName.Keyboard = Keyboard.Create (KeyboardFlags.CapitalizeCharacter);
            LastName.TextChanged += Name_TextChanged;

            BirthDateDay.Focused += BirthDateEntry_Focused;
            BirthDateMonth.Focused += BirthDateEntry_Focused;
            BirthDateYear.Focused += BirthDateEntry_Focused;

            BirthDateDay.TextChanged += BirthDateDayEntry_TextChanged;
            BirthDateMonth.TextChanged += BirthDateMonthEntry_TextChanged;
        }

        /// <summary>
        /// Detaches exactly the handlers attached in the constructor.
        /// </summary>
        ~IdentityFormView ()
        {
            BirthDateDay.Focused -= BirthDateEntry_Focused;
            BirthDateMonth.Focused -= BirthDateEntry_Focused;
            BirthDateYear.Focused -= BirthDateEntry_Focused;

            BirthDateDay.TextChanged -= BirthDateDayEntry_TextChanged;
            BirthDateMonth.TextChanged -= BirthDateMonthEntry_TextChanged;
            FirstName.TextChanged -= Name_TextChanged;
            LastName.TextChanged -= Name_TextChanged;
        }

        void BirthDateEntry_Focused (object sender, FocusEventArgs e)
        {
            if (sender is Entry entry) {
                // Cursor at 0 plus a full-length selection means typing replaces the old value,
                // e.g. "12" has both characters selected.
                entry.CursorPosition = 0;
                if (!string.IsNullOrEmpty (entry.Text))
                {
                  entry.SelectionLength = entry.Text.Length;
                }
            }
        }

        void BirthDateDayEntry_TextChanged (object sender, TextChangedEventArgs e)
        {
            // Only an exact length of two advances: typing "0" then "7" moves to the month after
            // "07".
            if (sender is Entry && e.NewTextValue.Length == 2)
            {
                BirthDateMonth.Focus ();
            }
        }

        void BirthDateMonthEntry_TextChanged (object sender, TextChangedEventArgs e)
        {
            if (sender is Entry && e.NewTextValue.Length == 2)
            {
                BirthDateYear.Focus ();
            }
        }

        void Name_TextChanged (object sender, TextChangedEventArgs e)
        {
            ((Entry) sender).Text = e.NewTextValue.ToUpperInvariant ();
        }

        async void EntryAddress_Focused (object sender, FocusEventArgs e)
        {
            if (sender is Entry entry)
            {
                entry.Unfocus ();
                await OpenSelectAddressModal ();
            }
        }

        private async Task OpenSelectAddressModal ()
        {
            // Push, await the chosen address, then pop: the view model's Address is replaced by
            // whatever TakeAddresseAsync returns.
            var page = new EnterAddressView (_vm.Address);
            await Application.Current.MainPage.Navigation.PushAsync (page, true);
            _vm.Address = await page.TakeAddresseAsync ();
            await Application.Current.MainPage.Navigation.PopAsync (true);

            // Refreshes the form so it reflects the new address.
            identity_form.Update ();
        }

        private async void EntryAddressButton_Clicked (object sender, System.EventArgs e)
        {
            await OpenSelectAddressModal ();
        }

        private void SaveButton_Clicked (object sender, System.EventArgs e)
        {
            // Save runs the view model's NextCommand with no parameter.
            _vm.NextCommand.Execute (null);
        }

        void BirthDate_TextChanged (object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Re-evaluates the form on each birth-date edit.
            identity_form.Update ();
        }


    }
}
