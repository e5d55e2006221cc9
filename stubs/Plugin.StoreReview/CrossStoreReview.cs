// Stands in for Plugin.StoreReview: there is no store on this phone, so a review request is
// recorded in Requests and printed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        Task RequestReview(bool testMode);
    }

    public class StoreReviewImplementation : IStoreReview
    {
        /// <summary>
        /// One entry per request: whether it was asked in test mode.
        /// </summary>
        public List<bool> Requests { get; } = new List<bool>();

        public Task RequestReview(bool testMode)
        {
            Requests.Add(testMode);
            Console.WriteLine("[store review] requested" + (testMode ? " (test mode)" : ""));
            return Task.CompletedTask;
        }
    }

    public static class CrossStoreReview
    {
        public static bool IsSupported => true;

        public static IStoreReview Current { get; } = new StoreReviewImplementation();
    }
}
