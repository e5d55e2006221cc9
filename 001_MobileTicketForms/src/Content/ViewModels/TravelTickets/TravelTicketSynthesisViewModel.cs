/*
 * Presents one activated travel ticket: its barcode size, product image, time remaining and
 * progress through its validity window. The constructor sizes a square barcode from the screen and
 * starts a one-second timer. The timer raises change notifications for Now, RemainingTime and
 * Progress, which are computed on each read rather than stored. OnInitialize should run after
 * Activation and CancellationToken are set; it loads the product image from configuration and
 * replaces ActivatedAt with a stored date when one exists. Clean disposes the activation and stops
 * the timer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Services;
using Braverix.MTicket.Shared.ConfigVersion;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Common;

namespace MobileTicket.Forms.Content.ViewModels.TravelTickets
{
    public class TravelTicketSynthesisViewModel : INotifyPropertyChanged
    {
        private readonly IProvideActivationDate _activationDateProvider;
        private readonly ILoadingPageService _loadingPageService;
        private readonly IProvideProductConfigurationVersion _productConfigurationVersionProvider;
        private readonly Timer _timer;
        private double _height;
        private byte[] _productImage;

        #region Properties

        /// <summary>
        /// Checked before the product image is assigned, so a cancelled view does not receive it.
        /// </summary>
        public CancellationToken CancellationToken { get; set; }

        public TravelProductActivatedModel Activation { get; set; }

        public EncodingOptions BarcodeOptions { get; set; }

        /// <summary>
        /// Negative once the ticket has expired. With no Activation both operands read the clock,
        /// so the result is about zero.
        /// </summary>
        public TimeSpan RemainingTime => (Activation?.ValidUntil ?? DateTimeOffset.Now) - DateTimeOffset.Now;

        public bool IsExpired => (Activation?.ValidUntil ?? DateTimeOffset.Now) < DateTimeOffset.Now;

        public byte[] ProductImage
        {
            get => _productImage;
            set
            {
                if (Equals(value, _productImage))
                    return;

                _productImage = value;
                OnPropertyChanged(nameof(ProductImage));
            }
        }

        /// <summary>
        /// Fraction of the validity window that has elapsed, computed from ticks. Activated at
        /// 10:00, valid until 12:00 and read at 10:30 gives 0.25; past expiry it goes above 1.
        /// Needs Activation to be set.
        /// </summary>
        public double Progress =>
            (double) (DateTimeOffset.UtcNow.Ticks - Activation.ActivatedAt.UtcTicks) / (Activation.ValidUntil.UtcTicks -
                                                                                        Activation.ActivatedAt.UtcTicks);

        /// <summary>
        /// Set from outside. The carousel hides the loading page once the active item's Height
        /// becomes positive.
        /// </summary>
        public double Height
        {
            get => _height;
            set
            {
                if (value.Equals(_height))
                    return;

                _height = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Methodes

        public void OnInitialize()
        {
            InitializeProductImage(CancellationToken);
            var providedActivationDate = _activationDateProvider.Get(Activation.ActivationId);
            // A date from the activation date provider takes precedence over the one that came
            // with Activation.
            if (providedActivationDate != null) Activation.ActivatedAt = providedActivationDate.Value;
        }

        private void InitializeProductImage(CancellationToken token)
        {
            if (Activation != null)
            {
                Product product = null;
                var productsConfigurationVersion = _productConfigurationVersionProvider.Get();
                if (productsConfigurationVersion?.ProductsByCulture != null)
                {
                    // Looks up the product by the current culture's two-letter language code and
                    // falls back to the "en" list. If neither list exists or the id is not found,
                    // no image is set.
                    if (productsConfigurationVersion.ProductsByCulture.ContainsKey(
                        System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName))
                        product = productsConfigurationVersion.ProductsByCulture[
                                System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName]
                            .FirstOrDefault(x => x.Id == Activation.ProductId);
                    else if (productsConfigurationVersion.ProductsByCulture.ContainsKey("en")) // fallback on english
                        product = productsConfigurationVersion.ProductsByCulture["en"]
                            .FirstOrDefault(x => x.Id == Activation.ProductId);
                }

                if (product != null)
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (token.IsCancellationRequested)
                            return;

                        ProductImage = product.ImageContentBytes;
                    });
            }
        }

        public TravelTicketSynthesisViewModel(
            IProvideActivationDate activationDateProvider,
            IProvideProductConfigurationVersion productConfigurationVersionProvider,
            ILoadingPageService loadingPageService)
        {
            // The barcode is a square 80% of the shorter screen side. On iOS the pixel sizes are
            // divided by density, e.g. 1170x2532 at density 3 gives 390 and a size of 312; other
            // platforms use raw pixels.
            const double codeRatio = 0.8;
            var deviceWidth = Device.RuntimePlatform == Device.iOS
                ? DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density
                : DeviceDisplay.MainDisplayInfo.Width;
            var deviceHeight = Device.RuntimePlatform == Device.iOS
                ? DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density
                : DeviceDisplay.MainDisplayInfo.Height;
            var size = (int) (Math.Min(deviceWidth, deviceHeight) * codeRatio);
            BarcodeOptions = new EncodingOptions
            {
                Width = size,
                Height = size
            };
            
            _activationDateProvider = activationDateProvider;
            _productConfigurationVersionProvider = productConfigurationVersionProvider;
            _loadingPageService = loadingPageService;

            // First fires one second after construction and then every second. It only raises
            // notifications; bindings re-read the computed values.
            _timer = new Timer(s =>
                {
                    OnPropertyChanged(nameof(Now));
                    OnPropertyChanged(nameof(RemainingTime));
                    OnPropertyChanged(nameof(Progress));
                },
                null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        public void Clean()
        {
            Activation?.Dispose();

            if (_timer != null)
            {
                // A due time and period of -1 stop further callbacks before the timer is disposed.
                _timer.Change(-1, -1);
                _timer.Dispose();
            }
        }

        #endregion

        #region Derivated Properties

        public DateTimeOffset Now => DateTimeOffset.Now;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
