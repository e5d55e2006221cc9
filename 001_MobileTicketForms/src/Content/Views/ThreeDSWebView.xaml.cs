/*
 * Hosts a web page for 3-D Secure payment authentication and watches for navigation to the
 * payment-return address. The constructor shows the loading overlay and sets the bound Source, and
 * each finished navigation hides the overlay again. When the return address is reached, the
 * handler cancels that navigation, records the return and pops this page, so the caller can read
 * AuthentificatinReturnReceived and TransactionId.
 */
using System;
using System.Threading;
using MobileTicket.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThreeDSWebView : ContentPage
    {
        private UrlWebViewSource source;
        private readonly ILoadingPageService _loadingPageService;
        private readonly CancellationToken _cancellationToken;
        private bool _authentificatinReturnReceived;
        private int _transactionId;
        public CancellationToken CancellationToken => _cancellationToken;
        public bool AuthentificatinReturnReceived => _authentificatinReturnReceived;
        public int TransactionId => _transactionId;
        public ThreeDSWebView(string url, IPaymentService paymentService, int transactionId, ILoadingPageService loadingPageService, CancellationToken cancellationToken)
        {
            NavigationPage.SetHasNavigationBar (this, false);
            _transactionId = transactionId;
            _loadingPageService = loadingPageService;
            _loadingPageService.ShowLoadingPage();
            _cancellationToken = cancellationToken;
            Source = new UrlWebViewSource { Url = url };
            this.BindingContext = this;
            InitializeComponent();
        }
        public UrlWebViewSource Source 
        {
            get => source;
            set 
            {
                source = value;
                OnPropertyChanged (nameof (Source));
            }
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // A prefix match, so a return URL with extra query parameters after this path still
            // counts.
            if(e.Url.StartsWith("alvirel://payment_return/3dsecure-return"))
            {
                _loadingPageService.ShowLoadingPage();
                _authentificatinReturnReceived = true;
                // Cancelling stops the web view from trying to load the custom-scheme address
                // itself.
                e.Cancel = true;
                (Application.Current.MainPage).Navigation.PopAsync();
            }
            
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Runs after each finished load, so the overlay shown in the constructor stays up
            // until the first page appears.
            _loadingPageService.HideLoadingPage();
        }
    }
}
