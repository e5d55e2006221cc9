using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Assets
{
    /// <summary>
    /// Xaml content: the colours and named styles merged by App.xaml.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Style : ResourceDictionary
    {
        public Style()
        {
            InitializeComponent();
        }
    }
}
