/*
 * Tells whether the app should now ask the user for a review.
 */
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public interface IRequestReviewService
    {
        Task<bool> ShouldDisplayRequestReview();
    }
}
