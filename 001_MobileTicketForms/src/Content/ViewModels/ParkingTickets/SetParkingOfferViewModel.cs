/*
 * Drives the hourly parking screen in two steps that share the first offer kept in _offer.
 * DisplayFirstOffer must run first to fill the pickers and texts. Confirm then turns the picked
 * day, hour and minute into an end time, has the offer provider recalculate it, falls back to the
 * minimal offer when needed and opens checkout. Properties with plain setters raise no change
 * event, so only the values set in DisplayFirstOffer reach the view, each through an explicit
 * OnPropertyChanged call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Braverix.MTicket.Shared.Parking;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.Views;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.ParkingTickets
{
    /// <summary>
    /// Day the parking may end on, as listed in the day picker.
    /// </summary>
    public class AvailableDay
    {
        public DateTime Date { get; set; }

        public string DayDescriptor { get; set; }
    }

    /// <summary>
    /// View model of the hourly parking screen: the rider picks the day and time the parking ends,
    /// the offer is recalculated for that end and checkout opens with it.
    /// </summary>
    public class SetParkingOfferViewModel : INotifyPropertyChanged
    {
        readonly IProvideParkingOffer _parkingOfferProvider;
        readonly ILoadingPageService _loadingPageService;
        /// <summary>
        /// Set only by DisplayFirstOffer and never replaced by Confirm, so every recalculation
        /// starts again from the first offer's id, start, limits and FlowbirdOfferJson.
        /// </summary>
        Offer _offer;

        public SetParkingOfferViewModel(IProvideParkingOffer parkingOfferProvider, ILoadingPageService loadingPageService)
        {
            _parkingOfferProvider = parkingOfferProvider;
            _loadingPageService = loadingPageService;
            ConfirmCommand = new Command(async () => await Confirm());
        }

        public INavigation Navigation { get; internal set; }

        public VehicleModel Vehicle { get; set; }

        public bool HasFreeTime { get; private set; }

        /// <summary>
        /// Kept as text for the entry fields; Confirm does nothing when either one does not parse
        /// as an integer.
        /// </summary>
        public string ExpireAtHour { get; set; }

        public string ExpireAtMinute { get; set; }

        public List<AvailableDay> AvailableDays { get; private set; }

        public AvailableDay SelectedDay { get; set; }

        public string ParkingInformation { get; private set; }

        public double FpsAmount { get; private set; }

        public ICommand ConfirmCommand { get; }

        /// <summary>
        /// Fills the screen from the offer the server proposed: its end time is preselected, and
        /// the days run from today to the day of the latest allowed end. Called once the bindings
        /// exist, so each value is notified, the days before the selected day.
        /// </summary>
        public void DisplayFirstOffer(Offer offer)
        {
            _offer = offer;
            var end = offer.EndParkingDate.ToLocalTime();
            // A default MaxParkingDate means no latest end is given, so the list stops at the day
            // of the proposed end.
            var lastDay = offer.MaxParkingDate == default(DateTimeOffset) ? end.Date : offer.MaxParkingDate.ToLocalTime().Date;

            // One entry per day from today to lastDay inclusive. With today the 10th and lastDay
            // the 12th, Days is 2 and the list holds today, tomorrow and "in 2 days". A lastDay in
            // the past is clamped, so today is always listed.
            AvailableDays = Enumerable.Range(0, Math.Max(0, (lastDay - DateTime.Today).Days) + 1)
                .Select(i => new AvailableDay
                {
                    Date = DateTime.Today.AddDays(i),
                    DayDescriptor = i == 0 ? Translations.SETPARKINGOFFERVIEW_DAYDESCRIPTORTODAY
                        : i == 1 ? Translations.SETPARKINGOFFERVIEW_DAYDESCRIPTORTOMORROW
                        : string.Format(Translations.SETPARKINGOFFERVIEW_DAYDESCRIPTORINFEWDAYS, i)
                })
                .ToList();
            OnPropertyChanged(nameof(AvailableDays));
            // An end whose day is not listed falls back to today; First cannot throw because the
            // list has at least one entry.
            SelectedDay = AvailableDays.FirstOrDefault(x => x.Date == end.Date) ?? AvailableDays.First();
            OnPropertyChanged(nameof(SelectedDay));

            // Two-digit 24-hour parts, e.g. an end at 14:05 gives "14" and "05", which Confirm
            // parses back.
            ExpireAtHour = end.ToString("HH");
            OnPropertyChanged(nameof(ExpireAtHour));
            ExpireAtMinute = end.ToString("mm");
            OnPropertyChanged(nameof(ExpireAtMinute));

            HasFreeTime = offer.RemainingFreeTime > TimeSpan.Zero;
            OnPropertyChanged(nameof(HasFreeTime));
            FpsAmount = offer.FpsAmount;
            OnPropertyChanged(nameof(FpsAmount));
            ParkingInformation = string.Format(Translations.SETPARKINGOFFERVIEW_STARTAT, offer.StartParkingDate.ToLocalTime().ToString("HH:mm"));
            OnPropertyChanged(nameof(ParkingInformation));
        }

        /// <summary>
        /// An end past the latest allowed one is brought back to it, and a paid amount under the
        /// minimal one (or an end not after the start) is replaced by the minimal offer; checkout
        /// is told of either change so it can say so.
        /// </summary>
        public async Task Confirm()
        {
            // Without a selected day or a numeric hour and minute nothing happens, not even the
            // loading page.
            if (SelectedDay == null || !int.TryParse(ExpireAtHour, out var hour) || !int.TryParse(ExpireAtMinute, out var minute))
            {
                return;
            }

            try
            {
                // Shown and hidden through the main thread queue; the finally block hides it on
                // every path past this point, on success or on error.
                Device.BeginInvokeOnMainThread(() => _loadingPageService.ShowLoadingPage());

                // SelectedDay.Date is a local midnight, so the end carries the device's offset.
                // Hours and minutes are added without range checks, so an hour of 25 moves into
                // the next day.
                var end = new DateTimeOffset(SelectedDay.Date.AddHours(hour).AddMinutes(minute));
                var displayMaximalDurationErrorMessage = _offer.MaxParkingDate != default(DateTimeOffset) && end > _offer.MaxParkingDate;
                if (displayMaximalDurationErrorMessage)
                {
                    end = _offer.MaxParkingDate;
                }

                Offer offer = null;
                // An end at or before the start skips the recalculation, and offer stays null,
                // which forces the minimal offer below.
                if (end > _offer.StartParkingDate)
                {
                    offer = await _parkingOfferProvider.UpdateParkingOffer(new CalculateOfferRequest
                    {
                        ProductId = _offer.Id,
                        Name = _offer.Name,
                        StartDate = _offer.StartParkingDate,
                        EndDate = end,
                        FlowbirdOfferJson = _offer.FlowbirdOfferJson
                    }, CancellationToken.None);
                }

                // An amount of exactly zero keeps the recalculated offer: with a minimal amount of
                // 0.50, an amount of 0.30 is replaced but 0 is not.
                var displayMinimalDurationErrorMessage = offer == null || (offer.Amount > 0 && offer.Amount < _offer.MinimalOfferAmount);
                if (displayMinimalDurationErrorMessage)
                {
                    offer = await _parkingOfferProvider.GetMinimalParkingOfferFromAmount(new CalculateMinimalOfferRequest
                    {
                        ProductId = _offer.Id,
                        Name = _offer.Name,
                        StartDate = _offer.StartParkingDate,
                        MinimalAmount = _offer.MinimalOfferAmount,
                        FlowbirdOfferJson = _offer.FlowbirdOfferJson
                    }, CancellationToken.None);
                }

                // Pushed on the main page's navigation stack rather than on the Navigation
                // property; the offer passed is the one just fetched.
                await Application.Current.MainPage.Navigation.PushAsync(
                    new CompleteOrderView(offer, displayMinimalDurationErrorMessage, displayMaximalDurationErrorMessage, Vehicle), true);
            }
            catch (NetworkInformationException)
            {
                // Connection failures get their own message and are not sent to crash reporting.
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                Translations.GLOBAL_ERRORMODAL_UNABLECONNECT,
                                                                Translations.GLOBAL_ERRORMODAL_RETURN);
            }
            catch (Exception e)
            {
                // Any other failure, including a failed recalculation, is reported to App Center
                // before the generic alert.
                Crashes.TrackError(e);
                await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                Translations.SETPARKINGOFFERVIEWMODEL_ERROR_UPDATEOFFER_TEXT,
                                                                Translations.GLOBAL_ERRORMODAL_RETURN);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => _loadingPageService.HideLoadingPage());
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
