namespace MobileTicket.Forms.Content.Views.UserAccount.AddressForm
{
    /// <summary>
    /// Address found by the address search service (api-adresse.data.gouv.fr) or typed by hand.
    /// Citycode is the INSEE code; X and Y are the service's projected coordinates.
    /// </summary>
    public class GeoApiAddress : AddressListItem
    {
        public string Housenumber { get; set; }
        public string Street { get; set; }
        public string Postcode { get; set; }
        public string City { get; set; }
        public string Citycode { get; set; }
        public string Country { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public AddressType Type { get; set; }

        /// <summary>
        /// e.g. "12 Rue de la Loge"; a street without number gives only the street.
        /// </summary>
        public string HouseAndStreet => $"{Housenumber} {Street}".Trim();

        /// <summary>
        /// e.g. "34000 Montpellier".
        /// </summary>
        public string PostcodeAndCity => $"{Postcode} {City}".Trim();

        /// <summary>
        /// The whole address on one line, used as the search text when the address is edited.
        /// </summary>
        public override string ToString() => $"{HouseAndStreet} {PostcodeAndCity}".Trim();
    }
}
