/*
 * Opens this app's store listing, trying the store app's market link first and a web link second.
 */
using Android.App;
using Android.Content;
using MobileTicket.Forms.Services;

namespace MobileTicket.Forms.Droid.Services
{
    public class AndroidApplicationStoreService : IApplicationStoreService
    {
        private readonly ISystemActionsService _actionsService;

        public AndroidApplicationStoreService(ISystemActionsService actionsService)
        {
            _actionsService = actionsService;
        }

        public void OpenAppInStore()
        {
            string appPackageName = Application.Context.PackageName;
            try
            {
                // OpenUrl throws ActivityNotFoundException when no app handles the market scheme.
                // The catch then opens the web page of the same listing instead.
                _actionsService.OpenUrl("market://details?id=" + appPackageName);
            }
            catch (ActivityNotFoundException)
            {
                _actionsService.OpenUrl("http://play.google.com/store/apps/details?id=" + appPackageName);
            }
        }
    }
}
