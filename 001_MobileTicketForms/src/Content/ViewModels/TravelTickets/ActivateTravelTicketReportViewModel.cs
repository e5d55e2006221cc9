/*
 * Backs the report shown after a travel ticket is activated and lets the user add one more
 * passenger to that activation. AddPassenger shows the loading page, asks the travel ticket
 * service for the new count, broadcasts TravelTicketPassengerAdded and replaces
 * ProductActivationResult with the updated values. On failure it reports the error and shows an
 * alert, leaving the old result in place.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Messages;
using MobileTicket.Forms.Services;
using Braverix.MTicket.Shared.Transport;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.TravelTickets
{
    public class ActivateTravelTicketReportViewModel : INotifyPropertyChanged
    {
        private readonly ITravelTicketService _travelTicketService;
        private readonly ILoadingPageService _loadingPageService;
        private ProductActivationResult _productActivationResult;

        public ProductActivationResult ProductActivationResult
        {
            get => _productActivationResult;
            set
            {
                // Compares references, so a replacement object always notifies even with identical
                // values; AddPassenger relies on this by building a new instance.
                if (ReferenceEquals(value, _productActivationResult)) return;
                _productActivationResult = value;
                OnPropertyChanged();
            }
        }

        public ActivateTravelTicketReportViewModel(ITravelTicketService travelTicketService, ILoadingPageService loadingPageService)
        {
            _travelTicketService = travelTicketService;
            _loadingPageService = loadingPageService;
        }

        public async System.Threading.Tasks.Task AddPassenger()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _loadingPageService.ShowLoadingPage();
            });

            try
            {
                // Requests the current count plus one, so with PassengerCount 2 the request asks
                // for 3, and passes no cancellation token. A null ProductActivationResult throws
                // here inside the try and ends in the error alert.
                var res = await _travelTicketService.AddPassengerAsync(
                    new AddPassengerToProductRequest
                    {
                        ActivationId = ProductActivationResult.ActivationId,
                        ActivationCount = ProductActivationResult.PassengerCount + 1
                    }, default);

                MessagingCenter.Send(Application.Current, AppMessage.TravelTicketPassengerAdded);

                // Fields come from the response except Name and ActivationId, which carry over
                // from the previous result because the initializer reads them before the property
                // is replaced.
                ProductActivationResult = new ProductActivationResult
                {
                    ProductId = res.ProductId,
                    ActivatedAt = res.ActivatedAt,
                    PassengerCount = res.PassengerCount,
                    Name = ProductActivationResult.Name,
                    ValidUntil = res.ValidUntil,
                    RemainingActivationCount = res.RemainingActivationCount,
                    ActivationId = ProductActivationResult.ActivationId,
                    Barcode = res.Barcode,
                    BarcodeExpirationDate = res.BarcodeExpirationDate,
                    ContractId = res.ContractId
                };
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await Application.Current.MainPage.DisplayAlert(Translations.ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGERERRORTITLE, Translations.ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGERERRORMESSAGE, Translations.ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGERERRORBUTTON);
            }
            finally
            {
                // Hides the loading page on success and failure alike.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _loadingPageService.HideLoadingPage();
                });
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
