using System;

namespace ChartboostSDK
{
    /// <summary>
    /// Enum to represent how the plugin should treat fullscreen UI. Use this enum with 
    /// <see cref="Chartboost.setStatusBarBehavior"/>.
    /// <para />
    /// NOTE: This should be set before Awake is triggered for your scripts calling Chartboost.
    /// </summary>
    public enum CBStatusBarBehavior
    {
        /// <summary>
        /// Ignore view changes.
        /// </summary>
        Ignore = 0,
        /// <summary>
        /// Respect changes but allow persistent navigation buttons (i.e. don't force users to 
        /// swipe to show nav buttons or tap in order to hide them).
        /// <para />
        /// <see cref="http://developer.android.com/training/system-ui/immersive.html"/>
        /// </summary>
        RespectButtons = 1, 
        /// <summary>
        /// Respect view changes while overwriting navigation button settings to not persist. SDK 
        /// version 5.3.3.
        /// </summary>
        Respect = 2
    }
}
