/*
 * Picks the summary view for an e-ticket by the view model's type, covering travel, parking and
 * bike rental tickets, and throws for any other item. The three templates get default view types
 * at construction and can be replaced through their setters.
 */
using System;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Content.ViewModels.BikeRental;
using MobileTicket.Forms.Content.Views.ETickets;
using Xamarin.Forms;

namespace MobileTicket.Forms.Selectors
{
    public class ETicketSynthesisViewSelector : DataTemplateSelector
    {
        public DataTemplate TravelTicketTemplate { get; set; }
        public DataTemplate ParkingTicketTemplate { get; set; }
        public DataTemplate BikeRentalTicketTemplate { get; set; }

        /// <summary>
        /// Defaults mean the selector works without any templates set in XAML; values set
        /// afterwards replace these.
        /// </summary>
        public ETicketSynthesisViewSelector()
        {
            TravelTicketTemplate = new DataTemplate(typeof(TravelTicketSynthesisTemplate));
            ParkingTicketTemplate = new DataTemplate(typeof(ParkingTicketSynthesisTemplate));
            BikeRentalTicketTemplate = new DataTemplate(typeof(BikeRentalTicketSynthesisTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is TravelTicketSynthesisViewModel)
            {
                return TravelTicketTemplate;
            }

            if (item is ParkingTicketSynthesisViewModel)
            {
                return ParkingTicketTemplate;
            }

            if (item is BikeRentalTicketSynthesisViewModel)
            {
                return BikeRentalTicketTemplate;
            }

            // Any other item, null included, ends up here, so a new ticket view model type needs
            // its own branch above or rendering it throws.
            throw new NotSupportedException();
        }
    }
}
