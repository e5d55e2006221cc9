/*
 * A ticket list cell that gives its progress bar grid the Material look, unless Android reports an
 * OS version of 22 or lower.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MobileTicket.Forms.Services;
using CommonServiceLocator;

namespace MobileTicket.Forms.Content.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActivatedTicketItem : ViewCell
	{
		public ActivatedTicketItem ()
		{
			// This creates ProgressbarGrid, so it must run before the grid is used.
			InitializeComponent();

            var os = ServiceLocator.Current.GetInstance<IProvideOsVersion>();
            // Version "22" keeps the default look, while "23" or an unparseable string gets
            // Material.
            if (Device.RuntimePlatform != Device.Android
                || !int.TryParse(os.GetOsVersion(), out int osVer)
                || osVer > 22)
            {
                //We can't use material on android 5 or below on progressbar so use default looks.
                ProgressbarGrid.Visual = new Xamarin.Forms.VisualMarker.MaterialVisual();
            }
        }
    }
}
