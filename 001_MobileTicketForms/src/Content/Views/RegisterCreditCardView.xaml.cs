using System;
using System.Threading.Tasks;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ServiceLocator = CommonServiceLocator.ServiceLocator;

namespace MobileTicket.Forms.Content.Views
{
  /// <inheritdoc />
  /// <summary>
  /// Vue de l'enregistrement d'une carte bancaire.
  /// </summary>
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class RegisterCreditCardView : ContentPage
  {
    /// <summary>
    /// View model de la vue de l'enregistrement d'une carte bancaire.
    /// </summary>
    private RegisterCreditCardViewModel _vm;

    /// <summary>
    /// Indique si l'action du bouton est en cours.
    /// </summary>
    private bool _isRunning;

    /// <summary>
    /// Constructeur de la vue.
    /// </summary>
    /// <param name="forceRegistration">Oblige l'enregistrement d'une carte.</param>
    public RegisterCreditCardView(bool forceRegistration = false)
    {
      this.Title = Translations.REGISTERCREDITCARDVIEW_TITLE;
      this.InitializeComponent();

      // ViewModel
      this._vm = ServiceLocator.Current.GetInstance<RegisterCreditCardViewModel>();
      // Navigation must be handed over before BindingContext is set, so the view model can push or
      // pop pages once bindings start.
      this._vm.Navigation = this.Navigation;
      if (forceRegistration)
      {
        // A forced registration starts with RegisterCard already ticked; the checkbox is enabled
        // through CanChooseCardRegistration.
        this._vm.ForcedRegistration = true;
        this._vm.RegisterCard = true;
      }

      this.BindingContext = this._vm;
    }

    /// <summary>
    /// Action exécuté en cliquant sur le bouton "Enregistrer ma carte".
    /// </summary>
    /// <param name="sender">Le bouton.</param>
    /// <param name="e">L'évènement du click sur le bouton.</param>
    private async void RegisterCardButton_OnClicked(object sender, EventArgs e)
    {
      // Guards against double taps while Register is awaited. The flag is only cleared after
      // Register completes, so if it throws, later clicks are ignored.
      if (this._isRunning)
      {
        return;
      }

      this._isRunning = true;

      ISystemActionsService systemActionsService = ServiceLocator.Current.GetInstance<ISystemActionsService>();
      systemActionsService.DismissKeyboard();

      // The WebView itself is passed because the card details live inside its page, not in
      // view-model properties.
      await ((RegisterCreditCardViewModel)this.BindingContext).Register(this.creditCardWebView);

      this._isRunning = false;
    }

    /// <summary>
    /// Overrides the back button of the device
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
      ISystemActionsService systemActionsService = ServiceLocator.Current.GetInstance<ISystemActionsService>();
      systemActionsService.DismissKeyboard();

      return base.OnBackButtonPressed();
    }

    /// <summary>
    /// Quand le WebView à fini de charger le contenu de la page
    /// </summary>
    /// <param name="sender">WebView</param>
    /// <param name="e">Evènement</param>
    private void creditCardWebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
      // Hides the spinner over the WebView once its page has loaded.
      this._vm.IsLoading = false;
    }

    /// <summary>
    /// Ajoute la bordure rouge au champ "Nom du détenteur de la carte"
    /// </summary>
    /// <param name="sender">Champ</param>
    /// <param name="e">Evènement</param>
    private void creditCardWebView_Focused(object sender, FocusEventArgs e)
    {
      /*
       * Au focus du WebView, on ajoute la bordure rouge à CustomerNameFrame si le champ est vide
       */

      if (string.IsNullOrWhiteSpace(this.CustomerName.Text))
      {
        // Only sets red; the DataTrigger on the frame turns the border grey again once the name is
        // non-blank.
        this.CustomerNameFrame.BorderColor = Color.Red;
      }
    }

    /// <summary>
    /// A l'ouverture, on focus les champs
    /// </summary>
    protected override async void OnAppearing()
    {
      base.OnAppearing();

      bool focused = false;
      int maxRetry = 10;
      while (!focused && maxRetry > 0)
      {
        maxRetry -= 1;

        // on attend que la page est bien chargée, on focus
        await Task.Delay(100);
        // Focus() returns false until the native control can take focus, so the attempt repeats
        // every 100 ms, at most 10 times (about one second), then gives up silently. The
        // assignment runs on the main thread, so the loop may test a value set one round late.
        Device.BeginInvokeOnMainThread(() => focused = this.CustomerName.Focus());
      }
    }
  }
}
