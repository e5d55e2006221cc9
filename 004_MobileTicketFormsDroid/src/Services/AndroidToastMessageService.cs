/*
 * Shows short or long toast messages using the application context, so no activity reference is
 * needed.
 */
using Android.App;
using Android.Widget;

using MobileTicket.Forms.Services;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidToastMessageService : IToastMessageService
    {
        public void ShortAlert(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Short).Show();
        }

        public void LongAlert(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Long).Show();
        }
    }
}
