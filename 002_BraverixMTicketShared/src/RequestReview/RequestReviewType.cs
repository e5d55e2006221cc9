namespace Braverix.MTicket.Shared.RequestReview
{
    /// <summary>
    /// Type de retour de l'utilisateur
    /// </summary>
    public enum RequestReviewType
    {
        /// <summary>
        /// Values start at 1, so a default of 0 matches no member.
        /// </summary>
        Satisfied = 1,
        NotSatisfied = 2,
        HideForever = 3,
        Positive = 4,
        Negative = 5
    }
}
