namespace ChartboostSDK
{
    /// <summary>
    /// Level types assigned to a user's progression in a mobile video game.
    /// <para />
    /// Chartboost can use this information to better target users.For example, 
    /// a user who has earned some virtual currency, found a helpful item, or completed 
    /// a level quickly in a game may be more interested in downloading a sponsored game 
    /// than someone who died immediately.
    /// <para />
    /// Used with a <see cref="Chartboost.recordLevelInfo"/>
    /// </summary>
    public enum CBLevelType
    {
        /// <summary>
        /// The highest level a user has reached in a mobile video game.
        /// <para />
        /// For example, if a mobile video game begins the user at level 1, and later 
        /// they clear level 10, that user's level type would be HIGHEST_LEVEL_REACHED. 
        /// or "1".
        /// </summary>
        HIGHEST_LEVEL_REACHED = 1,
        /// <summary>
        /// The game level in a mobile video game the user is currently on.
        /// <para />
        /// If the user is using different maps, or zones, and has multiple game 
        /// characters, this level type is meant to capture the current zone the user 
        /// is operating in. For example, 
        /// if a user is on the 4th zone, that user's level type would be CURRENT_AREA.
        /// </summary>
        CURRENT_AREA = 2,
        /// <summary>
        /// The leveling earned in a role playing game or a game where the main character 
        /// has experience points and their users often begin at a level that is greater 
        /// than 1.
        /// <para />
        /// For example, let's say a user has a first-person shooter game that she's played 
        /// for 30 minutes who now has a level three character. That user's level type would 
        /// be CHARACTER_LEVEL.
        /// </summary>
        CHARACTER_LEVEL = 3,
        /// <summary>
        /// Other sequential leveling, for example, measurements like days played or number of 
        /// monsters killed.
        /// <para />
        /// For example, let's say your user has a game set up where they gain extra points toward 
        /// a reward by playing up to 10 times a day. Each day they play and gain those points they 
        /// can, for example, unlock special items. That user's level type would be OTHER_SEQUENTIAL 
        /// and their level value could be either their number of days played, or number of experience 
        /// that user earned each consecutive day.
        /// </summary>
        OTHER_SEQUENTIAL = 4,
        /// <summary>
        /// Other non-sequential leveling.
        /// <para />
        /// If a user's mobile video game allows them to 
        /// select a character class, or type, that unlocks different gameplay for various sessions 
        /// that use is OTHER_NONSEQUENTIAL. The level name could be the character class, or type, 
        /// that user selects.
        /// <para />
        /// For example, 
        /// let's say your user has a platform game where she plays a train operator who has worked 
        /// on multiple trains. Each time she switches trains, she starts from zero experience 
        /// points she's earned playing another type of train. These experience points are called 
        /// licenses. Her license for the train she just operated has 0 experience points.
        /// </summary>
        OTHER_NONSEQUENTIAL = 5
    }
}
