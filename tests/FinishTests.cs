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

    [Fact]
    public void SinglePlayerIsWonOnlyInFirstPlaceWithinTheTime()
    {
        Harness.Race("SinglePlayerModeButton");
        Player.lap = 1;
        Host.Frame();
        AssertFinished("Your rank 4", "Mission Fail");

        Harness.Race("SinglePlayerModeButton");
        Player.lap = 1;
        Player.totalWaypointPassed = 100;
        Host.Frame();
        AssertFinished("Your rank 1", "Mission Complete");

        Harness.Race("SinglePlayerModeButton");
        Scenes.Set(CRaceManager.Instance, "m_CurrentTime", 181.0f);
        Player.lap = 1;
        Player.totalWaypointPassed = 100;
        Host.Frame();
        AssertFinished("Your rank 1", "Mission Fail");
    }

    [Fact]
    public void TimeTrialCountsOnlyTheTimeOfTwoLaps()
    {
        Harness.Race("TimeTrialModeButton");
        // Handed to the AI driver, the player's car drives its two laps itself.
        Player.SetCarControl(CCarController.ECarControl.AI);
        for (int frame = 0; frame < 50 * 200 && !CRaceManager.Instance.FinishRace; ++frame) Host.Frame();
        Assert.Equal(2, Player.GetLap());
        AssertFinished("Your rank " + (Player.GetRank() + 1), "Mission Complete");

        Harness.Race("TimeTrialModeButton");
        Scenes.Set(CRaceManager.Instance, "m_CurrentTime", 301.0f);
        Player.lap = 2;
        Host.Frame();
        AssertFinished("Your rank 4", "Mission Fail");
    }

    [Fact]
    public void ChallengeShowsTheGateNearTheEndAndNeedsTheTopThree()
    {
        Harness.Race("ChallengeModeButton");
        Assert.Equal(8, CRaceManager.Instance.GetMaxRacer());
        Assert.Null(Host.Find("FinishGate"));
        Player.lap = 2;
        Player.currentWaypoint = Harness.Field<SAICWaypointsContainer>(Player, "waypointsContainer").waypoints.Count - 3;
        Host.Frame();
        Assert.NotNull(Host.Find("FinishGate"));
        Player.lap = 3;
        Host.Frame();
        AssertFinished("Your rank 8", "Mission Fail");

        Harness.Race("ChallengeModeButton");
        Player.lap = 3;
        Player.totalWaypointPassed = 100;
        Host.Frame();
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
