/*
 * Defines a Xamarin.Forms content page whose layout comes from XAML, which the XamlCompilation
 * attribute compiles at build time.
 */
namespace MobileTicket.Forms.Content.Views
{
    #region Usings
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    #endregion

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingIndicatorPage : ContentPage
    {
        public LoadingIndicatorPage()
        {
            // Builds the XAML-defined elements; they cannot be used before this call.
            InitializeComponent();
        }
    }
}
