using System.Threading.Tasks;

namespace Orders.Services
{
    /// <summary>
    /// Implemented by the platform: asks the app store for the user's review of the app.
    /// </summary>
    public interface IStoreReviewServices
    {
        Task RequestReview(bool testMode);
    }
}
