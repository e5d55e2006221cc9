using System;

namespace MobileTicket.Forms.Configuration
{
    public interface IProvideRequestReviewConfiguration
    {
        /// <summary>
        /// Passed to the store review request: true asks for the store's test review.
        /// </summary>
        bool DisplayTestReview { get; }

        /// <summary>
        /// Minimum gap between two review requests.
        /// </summary>
        TimeSpan RequestReviewModalTimeBetweenDisplay { get; }
    }
}
