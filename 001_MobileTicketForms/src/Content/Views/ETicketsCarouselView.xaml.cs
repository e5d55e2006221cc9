/*
 * Builds the carousel of single activated tickets. The constructor gets the carousel view model
 * from the service locator and wraps each activated product in a synthesis view model that matches
 * its type: travel, parking or bike rental. It marks the wrapper of the tapped item as active,
 * then binds and initialises the page. Items of any other type are skipped without error. The
 * binding context is set before InitializeComponent, so the XAML bindings see the filled model
 * from the start, and OnInitialize runs last.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.Content.ViewModels.BikeRental;

using CommonServiceLocator;

namespace MobileTicket.Forms.Content.Views
{
    /// <summary>
    /// L'affichage des billets à l'unité du carrousel
    /// </summary>
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ETicketsCarouselView : CarouselPage
    {
        public ETicketsCarouselView(ProductActivatedModel activatedItem, IEnumerable<ProductActivatedModel> activatedItems)
        {
            var Model = ServiceLocator.Current.GetInstance<ETicketsCarouselViewModel>();

            // The order of activatedItems sets the order of the carousel pages. If activatedItem
            // is not in the sequence, no branch here sets ActiveItem.
            foreach (var item in activatedItems)
            {
                if (item is TravelProductActivatedModel travelModel)
                {
                    var TravelSynthesisViewModel = ServiceLocator.Current.GetInstance<TravelTicketSynthesisViewModel>();
                    TravelSynthesisViewModel.Activation = travelModel;
                    Model.ProductsActivated.Add(TravelSynthesisViewModel);
                    // Uses == against the item passed in. If several entries match, each
                    // assignment overwrites the last, so the final match becomes active.
                    if (item == activatedItem)
                    {
                        Model.ActiveItem = TravelSynthesisViewModel;
                    }
                }
                else if(item is ParkingProductActivatedModel parkingModel)
                {
                    var ParkingSynthesisViewModel = ServiceLocator.Current.GetInstance<ParkingTicketSynthesisViewModel>();
                    // The parking view model is the only one given this page's Navigation object.
                    ParkingSynthesisViewModel.Navigation = this.Navigation;
                    ParkingSynthesisViewModel.Activation = parkingModel;
                    Model.ProductsActivated.Add(ParkingSynthesisViewModel);
                    if (item == activatedItem)
                    {
                        Model.ActiveItem = ParkingSynthesisViewModel;
                    }
                }
                else if (item is BikeRentalProductActivatedModel bikeRentalModel)
                {
                    var BikeRentalSynthesisViewModel = ServiceLocator.Current.GetInstance<BikeRentalTicketSynthesisViewModel>();
                    BikeRentalSynthesisViewModel.Activation = bikeRentalModel;
                    Model.ProductsActivated.Add(BikeRentalSynthesisViewModel);
                    if (item == activatedItem)
                    {
                        Model.ActiveItem = BikeRentalSynthesisViewModel;
                    }
                }
            }

            BindingContext = Model;
            // InitializeComponent runs after the binding context is assigned, so bindings created
            // while loading the XAML resolve against the already populated ProductsActivated and
            // ActiveItem.
            InitializeComponent();


            /* Lancement du Commencement du module */
            Model.OnInitialize();
        }
    }
}
