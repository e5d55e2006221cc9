/*
 * Shows one of three help sections picked by the constructor, and on a button click slides the
 * help layout down while narrowing it, then asks the custom alert service to hide the alert once
 * the slide reaches half the main page height.
 */
using System;
using CommonServiceLocator;
using MobileTicket.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MobileTicket.Forms.Content.Views.BikeRental
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BikeRentalHelpView : ContentPage
    {
        /// <summary>
        /// Values start at 1; the constructor's switch has no default, so any other value leaves
        /// the XAML visibility unchanged.
        /// </summary>
        public enum BikeHelpChapter
        {
            TakingABike = 1,
            UsingPadlock = 2,
            ReturningBike = 3
        }

        public BikeRentalHelpView(BikeHelpChapter chapter)
        {
            InitializeComponent();
            switch (chapter)
            {
                case BikeHelpChapter.TakingABike:
                    TakingBike.IsVisible = true;
                    ReturnBike.IsVisible = false;
                    UsePadlock.IsVisible = false;
                    break;
                case BikeHelpChapter.UsingPadlock:
                    TakingBike.IsVisible = false;
                    ReturnBike.IsVisible = false;
                    UsePadlock.IsVisible = true;
                    break;
                case BikeHelpChapter.ReturningBike:
                    TakingBike.IsVisible = false;
                    ReturnBike.IsVisible = true;
                    UsePadlock.IsVisible = false;
                    break;
            }
        }


        private void Button_OnClicked(object sender, EventArgs e)
        {
            const uint rate = 16;
            const uint length = 150;

            // The top margin animates from 0 to this value.
            var max = Application.Current.MainPage.Height / 2;

            var exitAnimation = new Animation(m =>
            {
                // With max 400 and m 200, the side margins are 55 and the top margin is 200.
                HelpBikeLayout.Margin = new Thickness(40 + 30 * (m / max), m, 40 + 30 * (m / max), 0);
                if (m >= max)
                    ServiceLocator.Current.GetInstance<IDisplayCustomAlertService>().HideCustomAlert();
            }, 0, max);

            // Ticks every 16 ms over 150 ms.
            exitAnimation.Commit(this, "ExitAnimation", rate, length);
        }
    }
}
