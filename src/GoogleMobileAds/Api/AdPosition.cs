namespace GoogleMobileAds.Api
{
    // Specify the position of the banner ad in the screen.
    public enum AdPosition
    {
        // Banner at the top of the screen.
        Top = 0,

        // Banner at the bottom of the screen.
        Bottom = 1,

        // Banner at the top left of the screen.
        TopLeft = 2,

        // Banner at the top right of the screen.
        TopRight = 3,

        // Banner at the bottom left of the screen.
        BottomLeft = 4,

        // Banner at the bottom right of the screen.
        BottomRight = 5
    }
}
