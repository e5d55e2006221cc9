/*
 * Holds the meter's profiles and the vehicle being parked. SelectProfileCommand takes the tapped
 * Profile and pushes a BuyParkingOfferView with that vehicle and the profile's offers onto the
 * main page's navigation stack. Any failure is tracked in App Center and shown as an alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Braverix.MTicket.Shared.Parking;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.Views.ParkingTickets;
using MobileTicket.Forms.Localisation;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.ParkingTickets
{
    /// <summary>
    /// View model of the profile choice shown when the meter offers several parking profiles;
    /// choosing one lists that profile's offers.
    /// </summary>
    public class ParkingOfferProfilesViewModel
    {
        public ParkingOfferProfilesViewModel()
        {
            // The async lambda runs as async void inside Command, so its exceptions must be caught
            // here or they escape to the UI thread.
            SelectProfileCommand = new Command<Profile>(async profile =>
            {
                try
                {
                    // A null profile or Offers throws here and lands in the catch below, like a
                    // navigation failure.
                    await Application.Current.MainPage.Navigation.PushAsync(new BuyParkingOfferView(Vehicle, profile.Offers));
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                    // This alert is awaited inside the catch, so the command ends only after the
                    // user closes it.
                    await Application.Current.MainPage.DisplayAlert(Translations.GLOBAL_ERRORMODAL_TITLE,
                                                                    Translations.PARKINGOFFERPROFILESVIEWMODEL_ERRORMESSAGE,
                                                                    Translations.GLOBAL_ERRORMODAL_RETURN);
                }
            });
        }

        public INavigation Navigation { get; internal set; }

        public VehicleModel Vehicle { get; set; }

        public ObservableCollection<Profile> Profiles { get; set; }

        public ICommand SelectProfileCommand { get; }
    }
}
