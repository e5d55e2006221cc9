namespace MobileTicket.Forms.Content.ViewModels.RequestReview
{
    /// <summary>
    /// Answers the rider can give on the review prompt.
    /// </summary>
    public enum RequestReviewActionEnum
    {
        Satisfied,
        NotSatisfiedConfirm,
        NotSatisfiedCancel,
        HideForever,
        MaybeLater
    }
}
