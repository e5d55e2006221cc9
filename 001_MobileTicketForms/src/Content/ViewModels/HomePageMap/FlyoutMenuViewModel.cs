/*
 * Empty view model for the flyout menu; it holds no state or behaviour.
 */
namespace MobileTicket.Forms.Content.ViewModels.HomePageMap
{
    public class FlyoutMenuViewModel
    {
        public FlyoutMenuViewModel()
        {
        }
    }
}
