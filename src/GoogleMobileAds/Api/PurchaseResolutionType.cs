namespace GoogleMobileAds.Api
{
    /// <summary>
    /// In-app purchase resolution type.
    /// </summary>
    public enum PurchaseResolutionType
    {
        /// <summary>
        /// There was a failure resolving the purchase.
        /// </summary>
        Failure = 0,

        /// <summary>
        /// Resolution was successful and and the product has been added to the user's account.
        /// </summary>
        Success = 1,

        /// <summary>
        /// The purchase was canceled by the user.
        /// </summary>
        Cancelled = 2,

        /// <summary>
        /// The product ID is invalid.
        /// </summary>
        InvalidProduct = 3
    }
}
