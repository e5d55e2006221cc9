/*
 * Shows localized help entries in a carousel and moves a cyclist image along as the user pages
 * through them. The page is its own binding context, so bindings resolve Texts and LinkEnabled
 * against this instance. Each carousel change updates LinkEnabled from the current entry and
 * slides the cyclist forward or back by a fixed step. The close button animates the layout
 * downward and hides the custom alert when the animation reaches its end. The link handler opens a
 * fixed web address only while LinkEnabled is true.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using MobileTicket.Forms.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace MobileTicket.Forms.Content.Views.BikeRental
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class BeachBikeRentalHelpView : ContentPage
    {
        /// <summary>
        /// A new list is built on every read. Order 1 resets the cyclist, and other values are only
        /// compared with the previous entry's Order.
        /// </summary>
        public IEnumerable<BeachBikeRentalHelpText> Texts => new List<BeachBikeRentalHelpText>
        {
            new BeachBikeRentalHelpText
            {
                Order = 1,
                Title = Localisation.Translations.BEACHBIKERENTALVIEW_WHEN_TITLE,
                Subtitle = Localisation.Translations.BEACHBIKERENTALVIEW_WHEN_SUBTITLE,
                Line1 = Localisation.Translations.BEACHBIKERENTALVIEW_WHEN_LINE1,
                Line2 = Localisation.Translations.BEACHBIKERENTALVIEW_WHEN_LINE2,
                EndLine = Localisation.Translations.BEACHBIKERENTALVIEW_WHEN_ENDLINE
            },
            new BeachBikeRentalHelpText
            {
                Order = 2,
                Title = Localisation.Translations.BEACHBIKERENTALVIEW_HOW_TITLE,
                Subtitle = Localisation.Translations.BEACHBIKERENTALVIEW_HOW_SUBTITLE,
                Line1 = Localisation.Translations.BEACHBIKERENTALVIEW_HOW_LINE1
            },
            new BeachBikeRentalHelpText
            {
                Order = 3,
                Title = Localisation.Translations.BEACHBIKERENTALVIEW_WHERE_TITLE,
                Line1 = Localisation.Translations.BEACHBIKERENTALVIEW_WHERE_LINE1
            },
            new BeachBikeRentalHelpText
            {
                Order = 4,
                Title = Localisation.Translations.BEACHBIKERENTALVIEW_MORE_TITLE,
                Line1 = Localisation.Translations.BEACHBIKERENTALVIEW_MORE_LINE1,
                Link = Localisation.Translations.BEACHBIKERENTALVIEW_MORE_LINK
            }
        };

        /// <summary>
        /// True only when the current entry has a non-blank Link, which among these entries is the
        /// fourth alone.
        /// </summary>
        public bool LinkEnabled { get; private set; }

        public BeachBikeRentalHelpView()
        {
            // Set before InitializeComponent so bindings created while loading the markup already
            // find this page.
            this.BindingContext = this;

            InitializeComponent();
        }

        private void Button_OnClicked(object sender, EventArgs e)
        {
            // The animated value m runs from 0 to half the main page height, so a height of 800
            // gives 0 to 400 over 150 ms.
            var maximumTranslation = Application.Current.MainPage.Height / 2d;
            var startingTranslation = 0d;
            var animation = new Animation(m =>
            {
                // The top margin follows m while the side margins widen from 40 to 70; m of 200
                // out of 400 gives sides of 55.
                HelpBikeLayout.Margin = new Thickness(40 + 30 * (m / maximumTranslation), m, 40 + 30 * (m / maximumTranslation), 0);
                // Only the final frame reaches the maximum, so the alert is hidden once the slide
                // completes.
                if (m >= maximumTranslation)
                {
                    ServiceLocator.Current.GetInstance<IDisplayCustomAlertService>().HideCustomAlert();
                }

            }, startingTranslation, maximumTranslation, Easing.Linear);

            animation.Commit(this, "ExitAnimation", length: 150);
        }

        private async void CarouselView_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            var text = e.CurrentItem as BeachBikeRentalHelpText;

            if (text != null)
            {
                if (!string.IsNullOrWhiteSpace(text.Link))
                {
                    LinkEnabled = true;
                }
                else
                {
                    LinkEnabled = false;
                }

                // Places the cyclist left of centre: a width of 400 and a cyclist height of 40
                // give -200 + 20 = -180.
                var cyclistStartingPosition = -(HelpBikeLayout.Width / 2d) + (Cyclist.Height / 2d);
                // One paging step; with the same numbers (400 - 20) / 4 = 95.
                var translationValue = (HelpBikeLayout.Width - Cyclist.Height / 2d) / 4d;

                // Returning to the first entry always snaps back to the absolute start position.
                if (text.Order == 1)
                {
                    await Cyclist.TranslateTo(cyclistStartingPosition, 0d, 500, Easing.SinInOut);
                }
                else if (text.Order > 1 && ((BeachBikeRentalHelpText)e.PreviousItem).Order < text.Order)
                {
                    // A higher Order than the previous entry moves right by one step from the
                    // current position, so page 2 lands at -180 + 95 = -85.
                    await Cyclist.TranslateTo(Cyclist.TranslationX + translationValue, 0, 1000, Easing.SinInOut);
                }
                else
                {
                    // Moving back to a lower Order above 1 undoes one step to the left.
                    await Cyclist.TranslateTo(Cyclist.TranslationX - translationValue, 0, 1000, Easing.SinInOut);
                }

            }
        }

        private async void Link_Clicked(object sender, EventArgs e)
        {
            // The launch result is ignored, so a failed open gives no feedback.
            if (LinkEnabled)
            {
                await Launcher.TryOpenAsync(new Uri(
                    "https://www.transit-operator.example/presentation/?rub_code=1&thm_id=34"));

            }
        }
    }
}
