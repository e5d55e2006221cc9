/*
 * Code-behind for a page that edits a list of ID documents: it resolves its view model from the
 * service locator, gives it the page's navigation and binds it before the XAML loads, swaps the
 * title as the page appears or disappears, and removes a tapped document from the view model's
 * collection.
 */
using MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest;
using MobileTicket.Forms.Localisation;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDocumentIDView : ContentPage
    {
        readonly AddDocumentIDViewModel _vm;
        public AddDocumentIDView()
        {
            _vm = CommonServiceLocator.ServiceLocator.Current
                .GetInstance<AddDocumentIDViewModel>();


            _vm.Navigation = Navigation;
            // Set before InitializeComponent so XAML bindings resolve against this view model as
            // they are created.
            BindingContext = _vm;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Title = Translations.ADDIDPAGE_TITLE;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            Title = Translations.BACK_BUTTON_DEFAULT;
            base.OnDisappearing();
        }

        void DeleteDocument_Tapped(object sender, EventArgs e)
        {
            // A tap whose arguments are not TappedEventArgs, or whose parameter is not a
            // ContentFile, does nothing.
            var vm = (e as TappedEventArgs);
            if (vm != null)
            {
                var current = vm.Parameter as ContentFile;
                if (current != null)
                {
                    _vm.Documents.Remove(current);
                }
            }
        }
    }
}
