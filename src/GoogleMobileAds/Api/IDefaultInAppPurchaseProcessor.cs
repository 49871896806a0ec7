namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Interface used to customize the in-app purchase mediation flow. Provides
    /// hooks for mediation adapters to attempt to automatically dispose of the
    /// purchase.
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor
    {
        /// <summary>
        /// Called after an in-app purchase attempt is made. Only called if the
        /// product ID has been verified by calling IsValidPurchase.
        /// </summary>
        /// <param name="result">In-app purchase result.</param>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

        /// <summary>
        /// Call to verify that the in-app purchase product ID is valid.
        /// </summary>
        /// <param name="sku">Product ID.</param>
        /// <returns><c>true</c> if product ID is valid, otherwise <c>false</c>.</returns>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// Gets the android public key.
        /// </summary>
        /// <value>The android public key.</value>
        string AndroidPublicKey { get; }
    }
}
