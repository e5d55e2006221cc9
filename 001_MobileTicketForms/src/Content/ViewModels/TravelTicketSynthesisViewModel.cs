/*
 * Backs the summary screen of an activated travel ticket. It sizes a square barcode to the
 * display, exposes remaining time, expiry and the elapsed fraction of Activation, and refreshes
 * them once a second from a timer. On first activation it loads the product picture for the
 * current language, replaces the activation time with a stored one when present, and for one
 * product type builds a customer photo. Height is set from outside and watched by the ticket
 * carousel to know when the view is laid out.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Braverix.MTicket.Shared;
using Braverix.MTicket.Shared.ConfigVersion;
using Braverix.MTicket.Shared.Parking;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.Views.ParkingTickets;
using MobileTicket.Forms.Content.Views.TravelTickets;
using MobileTicket.Forms.Services;
using ZXing.Common;
using Xamarin.Forms;
using Xamarin.Essentials;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Content.ViewModels
{
    public class TravelTicketSynthesisViewModel : ETicketSynthesisBaseViewModel, INotifyPropertyChanged
    {
        private readonly ICustomerProfileService _customerProfileService;
        private byte[] _productImage;
        private readonly Timer _timer;
        public CancellationToken CancellationToken { get; set; }
        public TravelProductActivatedModel Activation { get; set; }
        private EncodingOptions _barcodeOptions;
        private Xamarin.Forms.ImageSource _customerImage;
        private double _height;
        public EncodingOptions BarcodeOptions
        {
            get => _barcodeOptions;
            set
            {
                if (!ReferenceEquals(value, _barcodeOptions))
                {
                    _barcodeOptions = value;

                    OnPropertyChanged();
                }
            }
        }

        private bool _isInitialized;

        public TimeSpan RemainingTime => (Activation?.ValidUntil ?? DateTimeOffset.Now) - DateTimeOffset.Now;
        /// <summary>
        /// Uses &lt;= so a ticket counts as expired at the exact ValidUntil instant.
        /// </summary>
        public bool IsExpired => (Activation?.ValidUntil ?? DateTimeOffset.Now) <= DateTimeOffset.Now;
        /// <summary>
        /// ExpiredSince and Progress dereference Activation without a null check, so it must be
        /// assigned before the timer's first tick reaches any subscriber.
        /// </summary>
        public TimeSpan ExpiredSince => DateTimeOffset.Now - Activation.ValidUntil;
        public byte[] ProductImage
        {
            get => _productImage;
            set
            {
                if (Equals(value, _productImage)) return;
                _productImage = value;
                OnPropertyChanged();
            }
        }
        public bool NeedsCustomerImage { get; private set; }
        public ImageSource CustomerImage => _customerImage;

        /// <summary>
        /// Elapsed share of the validity window in UTC ticks: activated 10:00, valid until 11:00
        /// and read at 10:15 gives 0.25; the value goes past 1 after expiry.
        /// </summary>
        public double Progress => (double)(DateTimeOffset.UtcNow.Ticks - Activation.ActivatedAt.UtcTicks) / (Activation.ValidUntil.UtcTicks - Activation.ActivatedAt.UtcTicks);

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

        public TravelTicketSynthesisViewModel(IProvideActivationDate activationDateProvider, IProvideProductConfigurationVersion productConfigurationVersionProvider, ILoadingPageService loadingPageService, ICustomerProfileService customerProfileService)
        {
            // Sized before any view binds, using the full display with no height cap.
            CalculateBarcodeSize();
            _customerProfileService = customerProfileService;

            // Callbacks start after one second and repeat every second on a thread-pool thread, so
            // PropertyChanged is raised off the UI thread.
            _timer = new Timer(_ =>
            {
                OnPropertyChanged(nameof(Now));
                OnPropertyChanged(nameof(RemainingTime));
                OnPropertyChanged(nameof(Progress));
                OnPropertyChanged(nameof(IsExpired));
                OnPropertyChanged(nameof(ExpiredSince));
            }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        public void Clean()
        {
            Activation?.Dispose();
            _timer?.Change(-1, -1);
            _timer?.Dispose();
        }

        /// <summary>
        /// On iOS the display size is divided by density to get points, elsewhere the raw value is
        /// used. Example: a 1170 by 2532 iOS display at density 3 gives 390 by 844, the smaller
        /// side times 0.8 is 312, and a maxHeight of 250 lowers it to 250.
        /// </summary>
        internal void CalculateBarcodeSize(int? maxHeight = null)
        {
            //ratio between display and barcode size, we want the barcode to be this percent size of the screen
            double ratio = 0.8;

            double width = Device.RuntimePlatform == Device.iOS ? DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density : DeviceDisplay.MainDisplayInfo.Width;
            double height = Device.RuntimePlatform == Device.iOS ? DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density : DeviceDisplay.MainDisplayInfo.Height;

            int barcodeSize = (int)((width < height ? width : height) * ratio);

            if (maxHeight.HasValue && maxHeight.Value < barcodeSize)
                barcodeSize = maxHeight.Value;

            // A new options object is assigned only when the size changes, since the setter
            // compares references and would otherwise notify on every call.
            if (BarcodeOptions == null || BarcodeOptions.Height != barcodeSize)
            {
                BarcodeOptions = new EncodingOptions
                {
                    Width = barcodeSize,
                    Height = barcodeSize,
                    Margin = 5
                };
            }
        }

        public override void OnActivate()
        {

            // Runs its body once per instance; later activations do nothing.
            if (!_isInitialized)
            {
                _isInitialized = true;
                //Get product image
                IProvideProductConfigurationVersion productConfigurationVersionProvider = (IProvideProductConfigurationVersion)CommonServiceLocator.ServiceLocator.Current.GetInstance(typeof(IProvideProductConfigurationVersion));

                Product product = null;
                ProductsConfigurationVersion productConfigurationVersion = productConfigurationVersionProvider.Get();
                // Looks up Activation.ProductId in the list for the current two-letter language,
                // falling back to "en"; if neither list exists or no id matches, ProductImage is
                // left as it was.
                if (productConfigurationVersion?.ProductsByCulture != null)
                {
                    if (productConfigurationVersion.ProductsByCulture.ContainsKey(CultureInfo.CurrentCulture.TwoLetterISOLanguageName))
                        product = productConfigurationVersion.ProductsByCulture[CultureInfo.CurrentCulture.TwoLetterISOLanguageName].FirstOrDefault(x => x.Id == Activation.ProductId);
                    else if (productConfigurationVersion.ProductsByCulture.ContainsKey("en"))
                        product = productConfigurationVersion.ProductsByCulture["en"].FirstOrDefault(x => x.Id == Activation.ProductId);
                }
                if (product != null)
                    ProductImage = product.ImageContentBytes;

                // A stored date for this ActivationId replaces Activation.ActivatedAt, which
                // shifts Progress.
                DateTimeOffset? activationDate = CommonServiceLocator.ServiceLocator.Current.GetInstance<IProvideActivationDate>().Get(Activation.ActivationId);
                if (activationDate != null)
                    Activation.ActivatedAt = activationDate.Value;

                // Only for products whose TypeId is 7, and only when the profile holds a picture.
                if (product != null && product.TypeId == 7)
                {
                    if (_customerProfileService.CustomerPicture != null)
                    {
                        try
                        {
                            // The stream is created lazily when the image loads, so the try covers
                            // only building the source; CustomerImage has no setter, so both
                            // changes are announced by hand.
                            _customerImage = ImageSource.FromStream(() => new System.IO.MemoryStream(_customerProfileService.CustomerPicture));
                            NeedsCustomerImage = true;
                            OnPropertyChanged(nameof(CustomerImage));
                            OnPropertyChanged(nameof(NeedsCustomerImage));
                        }
                        catch (Exception e)
                        {
                            Crashes.TrackError(e);
                        }
                    }
                }
            }
        }
    }
}
