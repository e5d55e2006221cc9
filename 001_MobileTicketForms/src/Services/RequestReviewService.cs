/*
 * Decides whether to show the review prompt, using the customer record in secure storage and a
 * configured minimum gap between prompts.
 */
using System;
using System.Threading.Tasks;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.ExtensionMethods;

namespace MobileTicket.Forms.Services
{
    public class RequestReviewService : IRequestReviewService
    {
        readonly IProvideRequestReviewConfiguration _requestReviewConfigurationProvider;

        public RequestReviewService(
            IProvideRequestReviewConfiguration requestReviewConfigurationProvider)
        {
            _requestReviewConfigurationProvider = requestReviewConfigurationProvider;
        }

        public async Task<bool> ShouldDisplayRequestReview()
        {
            var customerData = await SecureStorageExtensions.GetDataAsync<SecureStorageKeys.CustomerData>("MTICKET:CUSTOMER_DATA");
            if (customerData == null)
            {
                return false;
            }

            // True only when the RequestReview flag is set and either no prompt was shown before
            // or the gap has passed. With a 7-day gap and a last prompt 10 days ago, last plus 7
            // days falls 3 days before now, so the result is true.
            return customerData.RequestReview && (!customerData.LastRequestReview.HasValue ||
                                                  customerData.LastRequestReview.Value
                                                              .Add(_requestReviewConfigurationProvider
                                                                  .RequestReviewModalTimeBetweenDisplay)
                                                              .IsBefore(DateTimeOffset.UtcNow));
        }
    }
}
