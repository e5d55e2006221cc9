using MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CommonServiceLocator;
using Xamarin.Essentials;
using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest
{
    /// <summary>
    /// View de resident.
    /// Affiche la demande de resident en cours.
    /// Affiche le status de demande.
    /// Renvoie vers le formulaire de creation de demande.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResidentRequestView : ContentPage
    {
        private readonly ResidentRequestViewModel _vm;

        public ResidentRequestView()
        {
            _vm = ServiceLocator.Current.GetInstance<ResidentRequestViewModel>();

            // Assigned before the view model is used, so commands it runs can push pages; the
            // page's Navigation object is only reachable from here.
            _vm.Navigation = Navigation;

            Title = Translations.RESIDENT_TABNAME;

            BindingContext = _vm;

            // BindingContext is set before InitializeComponent, so the XAML bindings resolve
            // against the view model as soon as they are created.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Title = Translations.RESIDENT_TABNAME;

            // Runs on every appearance, so status and open or refused request texts refresh after
            // returning from the application form.
            _vm.InitView();

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // The title becomes the back-button text while another page is on top; OnAppearing
            // restores the tab name.
            Title = Translations.BACK_BUTTON_DEFAULT;

            base.OnDisappearing();
        }
    }
}
