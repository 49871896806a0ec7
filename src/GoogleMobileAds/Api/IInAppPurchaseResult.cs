namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Interface for in-app purchase helper.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// Gets the product ID for this in-app purchase.
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// Call this to finish the in-app purchase.
        /// </summary>
        void FinishPurchase();
    }
}
