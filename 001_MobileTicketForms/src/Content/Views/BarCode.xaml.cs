/*
 * Wraps a XAML-compiled view that only loads its markup on construction.
 */
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class BarCode : ContentView
    {
        public BarCode()
        {
            // Creates the child elements declared in the paired XAML; without this call the view
            // has no content.
            InitializeComponent();
        }
    }
}
