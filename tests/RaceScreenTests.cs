/*
 * Drives races through the Harness and Host helpers, which start a mode, press buttons and advance
 * simulated time, then checks the HUD, pausing, ranking and the crash camera effect against the
 * live car state. Player and BlackAndWhite query the race manager and main camera on every read,
 * so each test sees its own race.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceScreenTests
{
    static SAICSmartAICar Player
    {
        get { return CRaceManager.Instance.GetPlayer(); }
    }

    static float BlackAndWhite
    {
        get { return Host.Find("MainCamera").GetComponent<BWEffect>().intensity; }
    }

    [Fact]
    public void HudShowsLapRankSpeedNitroRocketsTimeMinimapAndRankImages()
    {
        Harness.Race("TimeTrialModeButton");
        Player.SetCurrentNitro(50);
        Player.ActiveEffect(CEnum.ECarEffect.IceCreamRocket, false);
        Host.Press("ThrottleButton");
        Host.Run(2.0f);
        Assert.Equal("Lap 1 / 2", Harness.Get<Text>("LapText").text);
        Assert.Equal("Rank " + (Player.GetRank() + 1), Harness.Get<Text>("RankText").text);
        // The " kh" suffix is stripped, and the shown speed may be up to 3 below GetSpeed().
        Assert.InRange(float.Parse(Harness.Get<Text>("SpeedText").text.Replace(" kh", "")), Player.GetSpeed() - 3, Player.GetSpeed());
        // Nitro 50 must fill half the bar, to two decimals.
        Assert.Equal(0.5f, Harness.Get<Image>("NitroBarImage").fillAmount, 2);
        // One ice-cream rocket is expected to show as a third of the rocket image.
        Assert.Equal(1 / 3.0f, Harness.Get<Image>("RocketImage").fillAmount, 3);
        Assert.Matches("^00:0[23]$", Harness.Get<Text>("TimeRacingText").text);

        // Eight minimap slots are probed and missing ones are dropped; the race should have four
        // dots.
        Image[] dots = Enumerable.Range(0, 8).Select(i => Harness.Get<Image>("MiniMapImages" + i)).Where(dot => dot != null).ToArray();
        Assert.Equal(4, dots.Length);
        Image green = Assert.Single(dots, dot => dot.sprite.name == "green");
        Assert.All(dots.Where(dot => dot != green), dot => Assert.Equal("red", dot.sprite.name));
        // World x maps to minimap x as x / 400 * 200 - 100, so x = 200 gives 0, to whole units.
        Assert.Equal(Player.transform.position.x / 400 * 200 - 100, green.transform.localPosition.x, 0);
        // GetRank is zero-based, as the "+ 1" in the rank text shows.
        Assert.Contains(Enumerable.Range(0, 8), i => Host.Find("RankImages" + i) != null);
    }

    [Fact]
    public void PauseStopsTheRaceAndResumesIt()
    {
        Harness.Race("SinglePlayerModeButton");
        Harness.Click("PauseGameButton");
        Assert.Equal(0, Time.timeScale);
        // While paused, the button shows the "play game" sprite.
        Assert.Equal("play game", Harness.Get<Image>("PauseGameButton").sprite.name);
        Vector3[] before = Harness.Racers().Select(car => car.transform.position).ToArray();
        Host.Run(1.0f);
        Assert.Equal(before, Harness.Racers().Select(car => car.transform.position).ToArray());
        Harness.Click("PauseGameButton");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("pause game", Harness.Get<Image>("PauseGameButton").sprite.name);
        Host.Run(1.0f);
        Assert.NotEqual(before, Harness.Racers().Select(car => car.transform.position).ToArray());
    }

    [Fact]
    public void RanksGoByWaypointsPassedThenByDistanceToTheWaypoint()
    {
        Harness.Race("SinglePlayerModeButton");
        // Pausing first keeps the cars from moving while their positions are set.
        CRaceManager.Instance.SetPause(true);
        Host.Frame();
        SAICSmartAICar[] cars = Harness.Racers();
        Transform waypoint = Player.waypointsContainer.waypoints[5];
        for (int i = 0; i < cars.Length; ++i)
        {
            cars[i].currentWaypoint = 5;
            cars[i].totalWaypointPassed = 5;
            cars[i].transform.position = waypoint.position + new Vector3(10 + 10 * i, 0, 0);
        }
        cars[3].totalWaypointPassed = 6;
        cars[0].totalWaypointPassed = 4;
        Host.Frame();
        // Car 3 passed 6 waypoints and ranks 0. Cars 1 and 2 tie on 5, so car 1 at 20 units beats
        // car 2 at 30. Car 0 passed only 4 and ranks 3.
        Assert.Equal(new[] { 3, 1, 2, 0 }, cars.Select(car => car.GetRank()).ToArray());
    }

    [Fact]
    public void CrashingFastIntoTheObstacleOrAFastCarFadesTheCameraToBlackAndWhite()
    {
        Harness.Race("SinglePlayerModeButton");
        Transform obstacle = Host.Find("Obstacle").transform;
        Host.Press("ThrottleButton");
        Host.Run(3.0f);
        Transform camera = Host.Find("MainCamera").transform;
        // The camera must follow about 10 units behind and 4 above the player.
        Assert.True((camera.position - (Player.transform.position - Player.transform.forward * 10 + Vector3.up * 4)).magnitude < 5);

        // Starting 3.2 units short of the obstacle at speed, the effect must reach full within 1.2
        // s and fade out within 1.5 s more.
        Player.transform.position = obstacle.position - Player.transform.forward * 3.2f;
        Host.Run(1.2f);
        Assert.Equal(1, BlackAndWhite);
        Host.Run(1.5f);
        Assert.Equal(0, BlackAndWhite);

        // Slow contacts crash nothing: the obstacle at a standstill, then a frozen car.
        Host.Release("ThrottleButton");
        Host.Press("BrakeButton");
        Host.Run(2.0f);
        // In the infield, away from the racing line.
        obstacle.position = new Vector3(200, 0, 160);
        Player.transform.position = obstacle.position + new Vector3(0, 0, 3);
        SAICSmartAICar other = Harness.Racers().First(car => car != Player);
        other.ActiveEffect(CEnum.ECarEffect.Freeze, false);
        Host.Run(0.1f);
        // The frozen car is set 2 units beside the stopped player.
        other.transform.position = Player.transform.position + new Vector3(2, 0, 0);
        Host.Run(0.5f);
        Assert.Equal(0, BlackAndWhite);

        other = Harness.Racers().First(car => car != Player && car.GetSpeed() >= 30);
        // A car moving at 30 or more hitting the stopped player must still trigger the effect.
        other.transform.position = Player.transform.position + new Vector3(0, 0, 2);
        Host.Run(0.5f);
        Assert.True(BlackAndWhite > 0.3f);
    }
}
