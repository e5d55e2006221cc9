/*
 * Returns the same DataTemplate for every item, whatever the item or container, so all map items
 * render alike.
 */
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.ViewModels.HomePageMap
{
    public class MapItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return DataTemplate;
        }
    }
}
