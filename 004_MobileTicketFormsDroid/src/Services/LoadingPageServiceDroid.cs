/*
 * Shows a Forms page as a full-screen, non-cancelable loading dialog over the current activity.
 * The dialog is built once, either by InitLoadingPage or lazily by the first ShowLoadingPage, and
 * is then shown and hidden repeatedly. _isDisplayed keeps ShowLoadingPage from opening it twice.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using MobileTicket.Forms.Content.Views;
using MobileTicket.Forms.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;

using VisualElement = Android.Views.View;

namespace MobileTicket.Forms.Droid.Services
{
    public class LoadingPageServiceDroid : ILoadingPageService
    {
        private VisualElement _nativeView;
        private Dialog _dialog;
        /// <summary>
        /// Stays false when InitLoadingPage gets null, so the next ShowLoadingPage builds the
        /// default LoadingIndicatorPage.
        /// </summary>
        private bool _isInitialized;
        private bool _isDisplayed;

        public void InitLoadingPage(ContentPage loadingIndicatorPage)
        {
            if (loadingIndicatorPage != null)
            {
                // The page is laid out at the main page's size before its native view is built, so
                // it fills the dialog.
                loadingIndicatorPage.Parent = Xamarin.Forms.Application.Current.MainPage;
                loadingIndicatorPage.Layout(new Rectangle(0, 0, Xamarin.Forms.Application.Current.MainPage.Width, Xamarin.Forms.Application.Current.MainPage.Height));
                var renderer = loadingIndicatorPage.GetOrCreateRenderer();

                _nativeView = renderer.View;

                // The dialog is tied to the activity that is current at init time and is reused
                // for every later show.
                _dialog = new Dialog(CrossCurrentActivity.Current.Activity);
                _dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                // The dialog is not cancelable, so the back button cannot dismiss the loading
                // page.
                _dialog.SetCancelable(false);
                _dialog.SetContentView(_nativeView);
                Window dialogWindow = _dialog.Window;
                dialogWindow.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.MatchParent);
                dialogWindow.ClearFlags(WindowManagerFlags.DimBehind);
                dialogWindow.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));

                _isInitialized = true;
                _isDisplayed = false;
            }
        }

        public void ShowLoadingPage()
        {
            if (!_isInitialized)
            {
                InitLoadingPage(new LoadingIndicatorPage());
            }

            // The dialog is shown only while the main activity exists and is not finishing;
            // otherwise it stays marked as hidden.
            if (!_isDisplayed && MainActivity.Current != null && !MainActivity.Current.IsFinishing)
            {
                _dialog.Show();
                _isDisplayed = true;
            }
        }

        public void HideLoadingPage()
        {
            // Before any init, the dialog is null and only the flag is reset.
            _dialog?.Dismiss();
            _isDisplayed = false;
        }
    }
}
