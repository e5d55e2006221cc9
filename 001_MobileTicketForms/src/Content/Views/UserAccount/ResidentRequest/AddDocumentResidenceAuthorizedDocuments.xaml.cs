/*
 * Code-behind for a page that loads its XAML-defined layout when constructed and closes through
 * its button by popping the top modal page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDocumentResidenceAuthorizedDocuments : ContentPage
    {
        public AddDocumentResidenceAuthorizedDocuments()
        {
            InitializeComponent();
        }

        void ButtonClose_Clicked(object sender, EventArgs e)
        {
            // Pops whatever modal page sits on top of the main page's navigation stack, so this
            // closes this page only if it was pushed modally there last.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
