/*
 * Page code-behind that gets its view model from the service locator, binds it, and keeps an
 * editor from holding blank lines as the user types.
 */
using System;
using CommonServiceLocator;
using MobileTicket.Forms.Content.ViewModels.RequestReview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.RequestReview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestReviewView : ContentPage
    {
        private readonly RequestReviewViewModel _vm;

        public RequestReviewView()
        {
            _vm = ServiceLocator.Current.GetInstance<RequestReviewViewModel>();
            BindingContext = _vm;
            InitializeComponent();
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            var editor = sender as Editor;

            if (editor == null)
            {
                return;
            }

            // Assigning Text raises TextChanged again, so "\n\n\n" becomes "\n\n" on one pass and
            // "\n" on the next.
            editor.Text = editor.Text.Replace("\n\n", "\n");
        }
    }
}
