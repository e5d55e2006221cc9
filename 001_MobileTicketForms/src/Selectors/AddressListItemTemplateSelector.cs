/*
 * Picks a list item's template by type: GeoApiAddress items get GeoApiAddressTemplate, and every
 * other item, null included, gets ManualEntryTemplate.
 */
using MobileTicket.Forms.Content.Views.UserAccount.AddressForm;
using Xamarin.Forms;

namespace MobileTicket.Forms.Selectors
{
    public class AddressListItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GeoApiAddressTemplate { get; set; }
        public DataTemplate ManualEntryTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is GeoApiAddress)
            {
                return GeoApiAddressTemplate;
            }
            // Both templates are settable properties; if one was never assigned, null is returned
            // here.
            return ManualEntryTemplate;
        }
    }
}
