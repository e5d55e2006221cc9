using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Content.Views.UserAccount.AddressForm
{
    /// <summary>
    /// Row of the address list: an address found by the search service or the manual entry row.
    /// </summary>
    public abstract class AddressListItem
    {
    }

    /// <summary>
    /// Row that opens the form to type the address by hand.
    /// </summary>
    public class ManualEntryItem : AddressListItem
    {
        public string Label => Translations.ENTERADDRESSVIEW_MANUALENTRY;
    }

    /// <summary>
    /// Kind of address the search service returned: a full address or only a street.
    /// </summary>
    public enum AddressType
    {
        Housnumber,
        Street
    }
}
