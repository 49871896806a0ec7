namespace ChartboostSDK
{
    /// <summary>
    /// Click errors associated with <see cref="Chartboost.didFailToRecordClick"/>
    /// </summary>
    public enum CBClickError
    {
        /// <summary>
        /// The URI is invalid.
        /// </summary>
        UriInvalid = 0,
        /// <summary>
        /// The URI scheme is unrecognized.
        /// </summary>
        UriUnrecognized = 1,
        /// <summary>
        /// The age gate failed.
        /// </summary>
        AgeGateFailure = 2,
        /// <summary>
        /// Could not record the click due to an internal error.
        /// </summary>
        Internal = 3
    }
}
