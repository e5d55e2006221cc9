/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time; the constructor
 * loads its entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms
{
    /// <summary>
    /// Xaml content
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GlobalResources : ResourceDictionary
    {
        public GlobalResources()
        {
            InitializeComponent();
        }
    }
}
