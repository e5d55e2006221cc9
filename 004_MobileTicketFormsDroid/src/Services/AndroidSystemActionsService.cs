/*
 * Runs Android system actions for shared code: a permission check, hiding the keyboard, opening
 * settings screens and opening URLs.
 */
using System.Threading.Tasks;

using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Provider;
using Android.Views.InputMethods;

using AndroidX.Core.Content;

using MobileTicket.Forms.Services;

using Plugin.CurrentActivity;

using Xamarin.Essentials;

using Application = Android.App.Application;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidSystemActionsService : ISystemActionsService
    {
        public async Task<PermissionStatus> CheckBluetoothPermissionAsync()
        {
            // Checks the location-when-in-use permission, which Android ties to Bluetooth device
            // scanning.
            return await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
        }

        public void DismissKeyboard()
        {
            var inputManager = (InputMethodManager)CrossCurrentActivity.Current.Activity.ApplicationContext.GetSystemService(Context.InputMethodService);
            // The keyboard is hidden for the current activity's window, found through its decor
            // view's token.
            inputManager.HideSoftInputFromWindow(CrossCurrentActivity.Current.Activity.Window.DecorView.WindowToken, HideSoftInputFlags.NotAlways);
        }

        public void OpenAppSettings()
        {
            var intent = new Intent(Settings.ActionApplicationDetailsSettings, Uri.Parse("package:" + Application.Context.PackageName));
            // NewTask is needed because the activity is started from the application context, not
            // from an activity. The same holds for both settings methods below.
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }

        public void OpenBluetoothDeviceSettings()
        {
            var intent = new Intent(new Intent(Settings.ActionBluetoothSettings));
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }

        public void OpenGpsDeviceSettings()
        {
            var intent = new Intent(new Intent(Settings.ActionLocationSourceSettings));
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }

        public void OpenUrl(string url)
        {
            Intent intent = new Intent(Intent.ActionView, Uri.Parse(url));
            // Throws ActivityNotFoundException when no app can open the URL, and
            // AndroidApplicationStoreService relies on that to fall back to a web link.
            MainActivity.Current.StartActivityForResult(intent, 0);
        }
    }
}
