/*
 * Builds the ticket summary in code as a six-row grid bound to the inherited BindingContext.
 * Triggers hide the activation rows while Activation is null and the countdown rows once IsExpired
 * is true, which is when the expired-since label appears.
 */
using System;
using MobileTicket.Forms.Content.ViewModels;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.Views.ETickets
{
    public partial class TravelTicketSynthesisTemplate : ContentView
    {
        private Grid TravelProductLayout;
        private ProgressBar TravelProgressBar;

        private void InitializeComponent()
        {
            var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
            nameLabel.SetBinding(Label.TextProperty, "Activation.Name");
            nameLabel.Triggers.Add(HideWhenNull("Activation", typeof(Label)));

            var validUntilLabel = new Label();
            validUntilLabel.SetBinding(Label.TextProperty, "Activation.ValidUntil", stringFormat: "{0:g}");

            var passengerCountLabel = new Label();
            passengerCountLabel.SetBinding(Label.TextProperty, "Activation.PassengerCount", stringFormat: "{0}");

            var validSinceLabel = new Label();
            validSinceLabel.SetBinding(Label.TextProperty, "Activation.ValidSince", stringFormat: "{0:hh\\:mm}");
            validSinceLabel.SetBinding(IsVisibleProperty, "Activation.IsValidSinceVisible");

            var validityLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { validUntilLabel, passengerCountLabel, validSinceLabel }
            };
            validityLayout.Triggers.Add(HideWhenNull("Activation", typeof(StackLayout)));

            TravelProgressBar = new ProgressBar();
            TravelProgressBar.SetBinding(ProgressBar.ProgressProperty, nameof(TravelTicketSynthesisViewModel.Progress));
            TravelProgressBar.Triggers.Add(HideWhenExpired(typeof(ProgressBar)));

            var remainingTimeLabel = new Label();
            remainingTimeLabel.SetBinding(Label.TextProperty, nameof(TravelTicketSynthesisViewModel.RemainingTime), stringFormat: "{0:hh\\:mm\\:ss}");
            remainingTimeLabel.Triggers.Add(HideWhenExpired(typeof(Label)));

            var expiredSinceLabel = new Label();
            expiredSinceLabel.SetBinding(Label.TextProperty, nameof(TravelTicketSynthesisViewModel.ExpiredSince), stringFormat: "{0:hh\\:mm\\:ss}");
            expiredSinceLabel.SetBinding(IsVisibleProperty, nameof(TravelTicketSynthesisViewModel.IsExpired));

            var customerImage = new Image { Aspect = Aspect.AspectFit };
            customerImage.SetBinding(Image.SourceProperty, nameof(TravelTicketSynthesisViewModel.CustomerImage));
            customerImage.SetBinding(IsVisibleProperty, nameof(TravelTicketSynthesisViewModel.NeedsCustomerImage));

            TravelProductLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            TravelProductLayout.Children.Add(nameLabel, 0, 0);
            TravelProductLayout.Children.Add(validityLayout, 0, 1);
            TravelProductLayout.Children.Add(TravelProgressBar, 0, 2);
            TravelProductLayout.Children.Add(remainingTimeLabel, 0, 3);
            TravelProductLayout.Children.Add(expiredSinceLabel, 0, 4);
            TravelProductLayout.Children.Add(customerImage, 0, 5);

            Content = TravelProductLayout;
        }

        /// <summary>
        /// A DataTrigger's setter reverts when its binding stops matching, so the element shows
        /// again once the path becomes non-null.
        /// </summary>
        private static DataTrigger HideWhenNull(string path, Type targetType)
        {
            return new DataTrigger(targetType)
            {
                Binding = new Binding(path),
                Value = null,
                Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
            };
        }

        private static DataTrigger HideWhenExpired(Type targetType)
        {
            return new DataTrigger(targetType)
            {
                Binding = new Binding(nameof(TravelTicketSynthesisViewModel.IsExpired)),
                Value = true,
                Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
            };
        }
    }
}
