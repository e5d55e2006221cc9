/*
 * Builds a travel-ticket card in code. Rows for the name, the progress bar or customer photo,
 * remaining time or expiry, details and the barcode show or hide from the bound IsExpired and
 * NeedsCustomerImage flags. Styles, colours and converters come from the application resources, so
 * they must be loaded before InitializeComponent runs.
 */
using System;
using MobileTicket.Forms.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.ETickets {
    
    
    /// <summary>
    /// TravelTicketSynthesisTemplate
    /// </summary>
    public partial class TravelTicketSynthesisTemplate : Xamarin.Forms.ContentView {
        
        private Grid TravelProductLayout;
        private ProgressBar TravelProgressBar;

        private void InitializeComponent() {
            Padding = new Thickness(0, 0, 0, 5);

            var cardFrame = new Frame {
                Style = GetResource<Style>("ETicketSynthesisFrame"),
                HasShadow = false
            };
            cardFrame.Triggers.Add(CreateDataTrigger(typeof(Frame), new Binding("IsExpired"), Frame.BorderColorProperty, GetResource<Color>("Red")));

            TravelProductLayout = new Grid {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            TravelProductLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Activation", converter: GetResource<IValueConverter>("TravelProductActivatedModelToTrueConverter")));
            TravelProductLayout.SetBinding(VisualElement.IsEnabledProperty, new Binding("Activation", converter: GetResource<IValueConverter>("TravelProductActivatedModelToTrueConverter")));
            TravelProductLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            TravelProductLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TravelProductLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TravelProductLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TravelProductLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Row 0: product name
            var productNameLabel = new Label {
                HeightRequest = 40,
                Margin = new Thickness(-10, 0, -10, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = GetResource<Color>("Neutral"),
                Style = GetResource<Style>("LargeFont")
            };
            productNameLabel.SetBinding(Label.TextProperty, "Activation.Name");
            Grid.SetRow(productNameLabel, 0);
            TravelProductLayout.Children.Add(productNameLabel);

            // Row 1: validity progress
            TravelProgressBar = new ProgressBar {
                ProgressColor = GetResource<Color>("VertBraverix"),
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                Visual = VisualMarker.Default
            };
            TravelProgressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");
            TravelProgressBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("NeedsCustomerImage", converter: GetResource<IValueConverter>("ReverseBooleanConverter")));
            TravelProgressBar.Triggers.Add(CreateDataTrigger(typeof(ProgressBar), new Binding("IsExpired"), ProgressBar.ProgressColorProperty, GetResource<Color>("Red")));
            Grid.SetRow(TravelProgressBar, 1);
            TravelProductLayout.Children.Add(TravelProgressBar);

            // Row 1: customer photo
            var customerImage = new Image {
                Aspect = Aspect.AspectFill
            };
            customerImage.SetBinding(Image.SourceProperty, "CustomerImage");
            customerImage.SetBinding(VisualElement.IsVisibleProperty, "NeedsCustomerImage");

            var customerImageFrame = new Frame {
                HeightRequest = 150,
                WidthRequest = 150,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                IsClippedToBounds = true,
                CornerRadius = Device.RuntimePlatform == Device.iOS ? 40f : Device.RuntimePlatform == Device.Android ? 100f : 0f,
                Content = customerImage
            };
            customerImageFrame.SetBinding(VisualElement.IsVisibleProperty, "NeedsCustomerImage");

            var customerImageLayout = new StackLayout();
            customerImageLayout.Children.Add(customerImageFrame);
            Grid.SetRow(customerImageLayout, 1);
            TravelProductLayout.Children.Add(customerImageLayout);

            // Row 2: remaining time or expiry
            var remainingTimeLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(15, 0, 15, 0)
            };

            var remainingTimeTitleLabel = new Label {
                Text = Translate("TRAVELTICKETSYNTHESISVIEW_REMAININGTIME"),
                VerticalTextAlignment = TextAlignment.End,
                Style = GetResource<Style>("MediumFont")
            };
            remainingTimeTitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExpired", converter: GetResource<IValueConverter>("ReverseBooleanConverter")));
            remainingTimeLayout.Children.Add(remainingTimeTitleLabel);

            var remainingTimeValueLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };

            var remainingTimeWithoutSecondsLabel = new Label {
                TextColor = GetResource<Color>("VertBraverix"),
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.End,
                Style = GetResource<Style>("MediumFont")
            };
            remainingTimeWithoutSecondsLabel.SetBinding(Label.TextProperty, new Binding("RemainingTime", converter: GetResource<IValueConverter>("RemainingTimeSpanWithoutSecondsConverter")));
            remainingTimeWithoutSecondsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExpired", converter: GetResource<IValueConverter>("ReverseBooleanConverter")));
            remainingTimeValueLayout.Children.Add(remainingTimeWithoutSecondsLabel);

            var remainingTimeSecondsLabel = new Label {
                TextColor = GetResource<Color>("VioletBraverix"),
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = GetResource<Style>("MediumFont")
            };
            remainingTimeSecondsLabel.SetBinding(Label.TextProperty, new Binding("RemainingTime", converter: GetResource<IValueConverter>("RemainingTimeSpanSecondsConverter")));
            remainingTimeSecondsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExpired", converter: GetResource<IValueConverter>("ReverseBooleanConverter")));
            remainingTimeValueLayout.Children.Add(remainingTimeSecondsLabel);

            remainingTimeLayout.Children.Add(remainingTimeValueLayout);

            var expiredLabel = new Label {
                Text = Translate("TRAVELTICKETSYNTHESISVIEW_EXPIRED"),
                TextColor = GetResource<Color>("Red"),
                VerticalTextAlignment = TextAlignment.End,
                Style = GetResource<Style>("MediumFont")
            };
            expiredLabel.SetBinding(VisualElement.IsVisibleProperty, "IsExpired");
            remainingTimeLayout.Children.Add(expiredLabel);

            var expiredSinceLabel = new Label {
                TextColor = GetResource<Color>("Red"),
                VerticalTextAlignment = TextAlignment.End,
                Style = GetResource<Style>("MediumFont")
            };
            expiredSinceLabel.SetBinding(Label.TextProperty, new Binding("ExpiredSince", converter: GetResource<IValueConverter>("RemainingTimeSpanConverter")));
            expiredSinceLabel.SetBinding(VisualElement.IsVisibleProperty, "IsExpired");
            remainingTimeLayout.Children.Add(expiredSinceLabel);

            Grid.SetRow(remainingTimeLayout, 2);
            TravelProductLayout.Children.Add(remainingTimeLayout);

            // Row 3: details
            var detailsLayout = new StackLayout {
                Margin = new Thickness(15, 0, 15, 0)
            };

            var validUntilLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };
            validUntilLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("NeedsCustomerImage", converter: GetResource<IValueConverter>("ReverseBooleanConverter")));

            var validUntilTitleLabel = new Label {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("TRAVELTICKETSYNTHESISVIEW_VALIDUNTIL"),
                Style = GetResource<Style>("MediumFont")
            };
            validUntilLayout.Children.Add(validUntilTitleLabel);

            var validUntilValueLabel = new Label {
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("MediumFont")
            };
            validUntilValueLabel.SetBinding(Label.TextProperty, new Binding("Activation.ValidUntil", converter: GetResource<IValueConverter>("ValidUntilToHumanReadableConverter")));
            validUntilLayout.Children.Add(validUntilValueLabel);

            detailsLayout.Children.Add(validUntilLayout);

            var passengerCountLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };
            passengerCountLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("NeedsCustomerImage", converter: GetResource<IValueConverter>("ReverseBooleanConverter")));

            var passengerCountTitleLabel = new Label {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = Translate("TRAVELTICKETSYNTHESISVIEW_PASSENGERCOUNT"),
                Style = GetResource<Style>("MediumFont")
            };
            passengerCountLayout.Children.Add(passengerCountTitleLabel);

            var passengerCountValueLabel = new Label {
                HorizontalOptions = LayoutOptions.End,
                Style = GetResource<Style>("MediumFont")
            };
            passengerCountValueLabel.SetBinding(Label.TextProperty, new Binding("Activation.PassengerCount", BindingMode.TwoWay));
            passengerCountLayout.Children.Add(passengerCountValueLabel);

            detailsLayout.Children.Add(passengerCountLayout);

            var validSinceLabel = new Label {
                TextColor = GetResource<Color>("Red"),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("MediumFont")
            };
            validSinceLabel.SetBinding(Label.TextProperty, new Binding("Activation.ValidSince", stringFormat: Translate("TRAVELTICKETSYNTHESISVIEW_ACTIVATEDSINCEFORMAT")));
            validSinceLabel.SetBinding(VisualElement.IsVisibleProperty, "Activation.IsValidSinceVisible");
            detailsLayout.Children.Add(validSinceLabel);

            Grid.SetRow(detailsLayout, 3);
            TravelProductLayout.Children.Add(detailsLayout);

            // Row 4: barcode
            var barCodeFrame = new Frame {
                Style = GetResource<Style>("ETicketSynthesisFrame"),
                Content = new BarCode()
            };
            barCodeFrame.Triggers.Add(CreateDataTrigger(typeof(Frame), new Binding("Activation.FailedRenew"), Frame.BorderColorProperty, GetResource<Color>("OrangeBraverix")));
            Grid.SetRow(barCodeFrame, 4);
            TravelProductLayout.Children.Add(barCodeFrame);

            cardFrame.Content = TravelProductLayout;
            Content = cardFrame;
        }

        /// <summary>
        /// Looks in the merged dictionaries too; throws if the key is missing or holds another type.
        /// </summary>
        private static T GetResource<T>(string key) {
            return Application.Current.Resources.TryGetValue(key, out var value) ? (T)value : throw new System.Collections.Generic.KeyNotFoundException(key);
        }

        private static string Translate(string key) {
            // The extension runs outside XAML with no service provider, and its result is cast to
            // string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static DataTrigger CreateDataTrigger(Type targetType, BindingBase binding, BindableProperty property, object value) {
            var trigger = new DataTrigger(targetType) {
                Binding = binding,
                Value = true
            };
            // The setter applies only while the bound value equals true; otherwise the property
            // falls back to its style value.
            trigger.Setters.Add(new Setter { Property = property, Value = value });
            return trigger;
        }
    }
}
