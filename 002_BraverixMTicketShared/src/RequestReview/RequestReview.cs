namespace Braverix.MTicket.Shared.RequestReview
{
    /// <summary>
    /// User feedback; a HideForever type stops further review prompts.
    /// </summary>
    public class RequestReview
    {
        /// <summary>
        /// Type de retour de l'utilisateur (satisfait, peu satisfait, ne plus demander)
        /// </summary>
        public RequestReviewType Type { get; set; }


        /// <summary>
        /// Commentaire libre de l'utilisateur
        /// </summary>
        public string Comment { get; set; }
    }
}
