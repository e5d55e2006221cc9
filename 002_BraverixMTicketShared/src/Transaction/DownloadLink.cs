namespace Braverix.MTicket.Shared.Transaction
{
    /// <summary>
    /// Link to a downloadable document.
    /// </summary>
    public class DownloadLink
    {
        /// <summary>
        /// The url is required at construction.
        /// </summary>
        public DownloadLink(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Url du document (ex : pdf) à télécharger
        /// </summary>
        public string Url { get; set; }


    }
}
