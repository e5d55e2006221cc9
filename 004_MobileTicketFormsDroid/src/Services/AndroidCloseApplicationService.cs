/*
 * Closes the app by finishing the main activity and every activity below it in the same task.
 */
using MobileTicket.Forms.Services;
using Plugin.CurrentActivity;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidCloseApplicationService : ICloseApplicationService
    {
        public void Close()
        {
            MainActivity.Current.FinishAffinity();
        }
    }
}
