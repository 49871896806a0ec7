namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Numeric values are fixed explicitly, so reordering members keeps them stable.
    /// </summary>
    public enum Gender
    {
        /// The user's gender is unknown.
        Unknown = 0,

        /// The user is male.
        Male = 1,

        /// The user is female.
        Female = 2
    }
}
