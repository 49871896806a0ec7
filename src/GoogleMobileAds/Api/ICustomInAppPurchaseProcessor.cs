namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Interface for manual processing in-app purchases.
    ///
    /// CAUTION: Only use this if you have enabled manual resolution in the
    /// AdMob front-end.
    /// </summary>
    public interface ICustomInAppPurchaseProcessor
    {
        /// <summary>
        /// Called when an in-app purchase is ready to be processed manually.
        /// </summary>
        /// <param name="purchase">In-app purchase.</param>
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
