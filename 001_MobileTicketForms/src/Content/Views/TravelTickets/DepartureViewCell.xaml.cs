/*
 * Fills a list cell for a timetable row by copying the row's RouteType and Route into the Source
 * of LineType and Line each time the cell's binding context changes.
 */
namespace MobileTicket.Forms.Content.Views.TravelTickets
{
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;

    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DepartureViewCell : global::Xamarin.Forms.ViewCell
    {
        public DepartureViewCell()
        {
            this.InitializeComponent();
        }
        
        protected override void OnBindingContextChanged()
        {
            // Clearing both sources first means a reused cell, or one bound to something other
            // than a TimeTableRow, keeps nothing from the row it showed before.
            this.LineType.Source = null;
            this.Line.Source = null;
            MobileTicket.Forms.Content.ViewModels.HomePageMap.TimeTableRow dataContext = this.BindingContext as MobileTicket.Forms.Content.ViewModels.HomePageMap.TimeTableRow;
            if (dataContext != null)
            {
                this.LineType.Source = dataContext.RouteType;
                this.Line.Source = dataContext.Route;
            }
            base.OnBindingContextChanged();
        }
    }
}
