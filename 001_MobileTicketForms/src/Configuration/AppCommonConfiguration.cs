/*
 * One object serves as the fixed settings behind five interfaces, so each consumer asks only for
 * its own part.
 */
using System;

namespace MobileTicket.Forms.Configuration
{
    /// <summary>
    /// Settings shared by every platform.
    /// </summary>
    public class AppCommonConfiguration : IProvide3DSecureInformation,
        IProvideActivationDiplayInformation,
        IProvideNotificationInformation,
        IProvideRequestReviewConfiguration,
        IProvideTransactionHistoryInformation
    {
        /// <summary>
        /// Added to ValidUntil, this keeps an expired ticket on screen for half an hour.
        /// </summary>
        public TimeSpan DisplayTicketAfterExpirationDuration { get; } = TimeSpan.FromMinutes(30);

        public TimeSpan BeforeExpirationNotification { get; } = TimeSpan.FromMinutes(10);

        public bool DisplayTestReview { get; } = false;

        /// <summary>
        /// A review request appears at most once every thirty days.
        /// </summary>
        public TimeSpan RequestReviewModalTimeBetweenDisplay { get; } = TimeSpan.FromDays(30);

        public int DisplayedHistoryTransactionNumber { get; } = 10;
    }
}
