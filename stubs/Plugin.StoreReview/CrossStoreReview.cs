// Stand-in for Plugin.StoreReview (CrossStoreReview, IStoreReview): the app-store review sheet; a request is only
// counted and written to the console.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    /// <summary>Access to the store review service.</summary>
    public static class CrossStoreReview
    {
        static readonly IStoreReview current = new StoreReviewImplementation();

        public static IStoreReview Current => current;
    }

    /// <summary>The store review service.</summary>
    public interface IStoreReview
    {
        /// <summary>Asks the store to show its review sheet.</summary>
        Task RequestReview(bool testMode);
    }

    /// <summary>Counts the review requests (what a device would show as the store's sheet).</summary>
    public class StoreReviewImplementation : IStoreReview
    {
        int requestCount;

        /// <summary>How many times a review was requested.</summary>
        public int RequestCount => requestCount;

        public Task RequestReview(bool testMode)
        {
            Interlocked.Increment(ref requestCount);
            Console.WriteLine("[StoreReview] 리뷰 요청" + (testMode ? " (test)" : ""));
            return Task.CompletedTask;
        }
    }
}
