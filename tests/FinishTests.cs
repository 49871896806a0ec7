/*
 * Drives each race mode from the menus to its finish screen and checks the rank, the mission
 * result and that the player's car is handed to the AI. Finish fakes progress by writing the
 * player's lap, waypoint count and race time, then runs one frame so the race manager notices.
 * AssertFinished reads the finish panel's texts and requires the play panel to be gone.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FinishTests
{
    static SAICSmartAICar Player
    {
        get { return CRaceManager.Instance.GetPlayer(); }
    }

    static void AssertFinished(string rank, string mission)
    {
        Assert.True(CRaceManager.Instance.FinishRace);
        Assert.Equal(rank, Harness.Get<Text>("FinishRankText").text);
        Assert.Equal(mission, Harness.Get<Text>("MissionText").text);
        Assert.Null(Host.Find("PlayScenePanel"));
        Assert.Equal(CCarController.ECarControl.AI, Player.GetCarControl());
    }

    /// <summary>
    /// Puts the player on its last lap, ahead by waypoints or at its start place, after the given race time.
    /// </summary>
    static void Finish(int lap, bool ahead, float time = 0)
    {
        // Only a positive time is written, so the default 0 leaves the running race clock as it
        // is.
        if (time > 0) Scenes.Set(CRaceManager.Instance, "m_CurrentTime", time);
        Player.lap = lap;
        if (ahead) Player.totalWaypointPassed = 100;
        Host.Frame();
    }

    [Fact]
    public void SinglePlayerIsWonOnlyInFirstPlaceWithinTheTime()
    {
        Harness.Race("SinglePlayerModeButton");
        // Not ahead of anyone, the player is expected last, rank 4, and the mission fails.
        Finish(1, false);
        AssertFinished("Your rank 4", "Mission Fail");

        Harness.Race("SinglePlayerModeButton");
        Finish(1, true);
        AssertFinished("Your rank 1", "Mission Complete");

        Harness.Race("SinglePlayerModeButton");
        // Even in first place, a race time of 181 seconds is expected to fail the mission.
        Finish(1, true, 181.0f);
        AssertFinished("Your rank 1", "Mission Fail");
    }

    [Fact]
    public void TimeTrialCountsOnlyTheTimeOfTwoLaps()
    {
        Harness.Race("TimeTrialModeButton");
        // Handed to the AI driver, the player's car drives its two laps itself.
        Player.SetCarControl(CCarController.ECarControl.AI);
        // Capped at 10000 frames so that a race which never finishes ends the loop instead of
        // hanging.
        for (int frame = 0; frame < 50 * 200 && !CRaceManager.Instance.FinishRace; ++frame) Host.Frame();
        Assert.Equal(2, Player.GetLap());
        // GetRank is zero-based, hence the +1 in the expected text.
        AssertFinished("Your rank " + (Player.GetRank() + 1), "Mission Complete");

        Harness.Race("TimeTrialModeButton");
        Finish(2, false, 301.0f);
        AssertFinished("Your rank 4", "Mission Fail");
    }

    [Fact]
    public void ChallengeShowsTheGateNearTheEndAndNeedsTheTopThree()
    {
        Harness.Race("ChallengeModeButton");
        Assert.Equal(8, CRaceManager.Instance.GetMaxRacer());
        Assert.Null(Host.Find("FinishGate"));
        Player.lap = 2;
        // Three waypoints before the end of lap 2 is near enough for the finish gate to appear
        // after one frame.
        Player.currentWaypoint = Player.waypointsContainer.waypoints.Count - 3;
        Host.Frame();
        Assert.NotNull(Host.Find("FinishGate"));
        Finish(3, false);
        AssertFinished("Your rank 8", "Mission Fail");

        Harness.Race("ChallengeModeButton");
        Finish(3, true);
        AssertFinished("Your rank 1", "Mission Complete");

        Harness.Click("AgainButton");
        Assert.Equal("Map1Scene", Harness.Scene);
        Assert.False(CRaceManager.Instance.LoadingComplete);
        Host.Run(5.0f);
        Assert.True(CRaceManager.Instance.LoadingComplete);
        Assert.False(CRaceManager.Instance.FinishRace);
        Player.lap = 3;
        Host.Frame();
        Harness.Click("ExitRaceButton");
        Assert.Equal("MainMenuScene", Harness.Scene);
    }
}
