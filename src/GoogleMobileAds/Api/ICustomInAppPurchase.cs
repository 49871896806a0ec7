namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Interface for in-app purchases resolved manually.
    ///
    /// CAUTION: Only use this if you have enabled manual resolution in the
    /// AdMob front-end.
    /// </summary>
    public interface ICustomInAppPurchase
    {
        /// <summary>
        /// Gets the product ID for this purchase.
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// Provide this method with the results of the in-app purchase
        /// resolution.
        /// </summary>
        /// <param name="resolution">Resolution type.</param>
        void RecordResolution(PurchaseResolutionType resolution);
    }
}
