/*
 * Plays whole races through Harness and Host and checks the game from outside. It covers the
 * loading sequence and rocket pool, AI driving (laps, brake zones, obstacle dodging, nitro), AI
 * rocket fire, the player's buttons, the conditions for firing a rocket, and nitro limits. Private
 * state is read with Harness.Field by field name, so renaming those fields in the game classes
 * breaks these tests. The first test walks the menus by hand; the others start from the named mode
 * button through Harness.Race.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceTests
{
    static SAICSmartAICar Player
    {
        get { return CRaceManager.Instance.GetPlayer(); }
    }

    [Fact]
    public void RaceLoadsMapCarsPlayerAndSixteenRocketsWithTheBarRisingThenStarts()
    {
        Harness.Boot();
        Harness.Click("NewGameButton");
        Harness.Click("NextSelectModeButton");
        Harness.Click("NextSelectMapButton");
        Harness.Click("AlreadyPlayButton");
        List<float> shown = new List<float>();
        // Captures console output over 250 frames, 5 s at 0.02 s a frame, while sampling the
        // loading bar whenever it exists.
        string output = Harness.Output(() =>
        {
            for (int i = 0; i < 250; ++i)
            {
                Host.Frame();
                Image bar = Harness.Get<Image>("MaxLoadingProcessImage");
                if (bar != null) shown.Add(bar.fillAmount);
            }
        });
        // Sorting the samples must leave them unchanged, so the bar never moves backwards, though
        // it may repeat a value.
        Assert.Equal(shown.OrderBy(value => value), shown);
        Assert.InRange(shown.Last(), 0.95f, 1.0f);
        Assert.Null(Host.Find("LoadingPanel"));
        Assert.Contains("no ad loaded", output);

        CRaceManager race = CRaceManager.Instance;
        SAICSmartAICar[] racers = Harness.Racers();
        // Four racers, exactly one driven by hand and all ready. The player's name is the full
        // prefab path.
        Assert.Equal(4, racers.Length);
        Assert.Single(racers, car => car.GetCarControl() == CCarController.ECarControl.Manual);
        Assert.All(racers, car => Assert.True(car.GetCarAlready()));
        Assert.Equal("Prefabs/Car/FireFighter - 3", Player.name);

        // The pool holds sixteen rockets and runs dry after them.
        List<CEffectBehaviour> rockets = new List<CEffectBehaviour>();
        for (CEffectBehaviour rocket = race.GetEffect("IceCreamRocket"); rocket != null; rocket = race.GetEffect("IceCreamRocket")) rockets.Add(rocket);
        Assert.Equal(16, rockets.Distinct().Count());
        // A rocket handed back with SetEffect is the very next one GetEffect returns, so rockets
        // are reused from the pool.
        race.SetEffect("IceCreamRocket", rockets[0]);
        Assert.Same(rockets[0], race.GetEffect("IceCreamRocket"));
    }

    [Fact]
    public void AiCarsLapBrakeInTheZoneAvoidTheObstacleAndBurnNitro()
    {
        Harness.Race("ChallengeModeButton");
        SAICSmartAICar[] cars = Harness.Racers().Where(car => car != Player).ToArray();
        Vector3 obstacle = Host.Find("Obstacle").transform.position;
        foreach (SAICSmartAICar car in cars) car.SetCurrentNitro(100);
        Host.Run(1.0f);
        // Starting from 100, one second of driving must burn 20 to 30 nitro.
        Assert.All(cars, car => Assert.InRange(car.GetCurrentNitro(), 70, 80));

        float zoneSpeed = 0;
        Dictionary<SAICSmartAICar, int> zoneFrames = cars.ToDictionary(car => car, car => 0);
        bool dodged = false;
        // 2500 frames, 50 s of race time at 0.02 s a frame.
        for (int frame = 0; frame < 50 * 50; ++frame)
        {
            Host.Frame();
            foreach (SAICSmartAICar car in cars)
            {
                // A second into the zone the car keeps to the zone's speed.
                zoneFrames[car] = Harness.Field<bool>(car, "inBrakeZone") ? zoneFrames[car] + 1 : 0;
                if (zoneFrames[car] > 50) zoneSpeed = Mathf.Max(zoneSpeed, car.speed);
                // The obstacle is expressed in the car's own frame. The car counts as dodging when
                // its raycast is active, the obstacle is 0 to 20 units ahead, and the steer
                // input's sign is opposite to the obstacle's x, so it steers away.
                Vector3 toObstacle = car.transform.InverseTransformPoint(obstacle);
                dodged |= car.raycasting && toObstacle.z > 0 && toObstacle.z < 20 && toObstacle.x * car.newInputSteer < 0;
            }
        }
        Assert.Contains(cars, car => car.GetLap() >= 1);
        Assert.All(cars, car => Assert.True(car.GetTotalWaypointPass() > 10));
        // The fastest speed seen after a car's first in-zone second must lie between 30 and 50.5.
        Assert.InRange(zoneSpeed, 30, 50.5f);
        Assert.True(dodged);

        // On a track raised above the pass radius the cars still pass their waypoints.
        cars[0].waypointsContainer.transform.root.position += Vector3.up * 30;
        foreach (SAICSmartAICar car in cars) car.transform.position += Vector3.up * 30;
        // Counts before the lift, matched to cars by index.
        int[] passed = cars.Select(car => car.GetTotalWaypointPass()).ToArray();
        Host.Run(3.0f);
        Assert.Contains(cars, car => car.GetTotalWaypointPass() > passed[Array.IndexOf(cars, car)]);
    }

    [Fact]
    public void AiCarFiresItsRocketAtTheRacerAheadWhichIsConfused()
    {
        Harness.Race("SinglePlayerModeButton");
        Host.Run(2.0f);
        SAICSmartAICar shooter = Harness.Racers()[1];
        shooter.ActiveEffect(CEnum.ECarEffect.IceCreamRocket, false);
        CCarController target = null;
        // Waits up to 10 s (500 frames) for any active rocket object and reads which car it
        // chases.
        for (int frame = 0; frame < 50 * 10 && target == null; ++frame)
        {
            Host.Frame();
            GameObject rocket = Host.Objects.FirstOrDefault(o => o.activeInHierarchy && o.GetComponent<CIceCreamRocketEffect>() != null);
            if (rocket != null) target = Harness.Field<CCarController>(rocket.GetComponent<CIceCreamRocketEffect>(), "m_Target");
        }
        Assert.Equal(0, shooter.GetCurrentRocket());
        Assert.NotSame(shooter, target);
        // Waits up to 10 s more for the hit to set the target's m_ConfusionTime.
        for (int frame = 0; frame < 50 * 10 && Harness.Field<float>(target, "m_ConfusionTime") <= 0; ++frame) Host.Frame();
        Assert.True(Harness.Field<float>(target, "m_ConfusionTime") > 0);
    }

    [Fact]
    public void PlayerCarAnswersItsButtons()
    {
        Harness.Race("SinglePlayerModeButton");
        Vector3 start = Player.transform.position;
        Host.Press("ThrottleButton");
        Host.Run(3.0f);
        // Three seconds of throttle must give a speed of 60 to 66 and more than 25 units of travel
        // along world x.
        Assert.InRange(Player.GetSpeed(), 60, 66);
        Assert.True(Player.transform.position.x - start.x > 25);
        // Driven by hand, the car counts the waypoints it passes.
        Assert.True(Player.GetTotalWaypointPass() > 0);
        Host.Press("TurnLeftButton");
        Host.Run(0.5f);
        Host.Release("TurnLeftButton");
        // If the car heads along +x, forward.z of 0.4 to 0.6 means half a second of left turn
        // swung it about 24 to 37 degrees. The same time to the right must bring it back to within
        // 0.05.
        Assert.InRange(Player.transform.forward.z, 0.4f, 0.6f);
        Host.Press("TurnRightButton");
        Host.Run(0.5f);
        Host.Release("TurnRightButton");
        Assert.InRange(Player.transform.forward.z, -0.05f, 0.05f);

        Player.SetCurrentNitro(20);
        Host.Press("NitroButton");
        Host.Run(0.2f);
        Assert.NotNull(Host.Find("SpeedForceImage"));
        // Nitro falls from 20 to about 15 in 0.2 s, a rate of 25 a second. At that rate it runs
        // out at 0.8 s, inside the 1.2 s run, and the speed image goes with it.
        Assert.Equal(15, Player.GetCurrentNitro(), 3);
        Host.Run(1.0f);
        Assert.Equal(0, Player.GetCurrentNitro());
        Assert.Null(Host.Find("SpeedForceImage"));
        Host.Release("NitroButton");

        Host.Release("ThrottleButton");
        Host.Press("BrakeButton");
        Host.Run(2.5f);
        Assert.Equal(0, Player.GetSpeed());
        Host.Release("BrakeButton");
        Vector3 stopped = Player.transform.position;
        Host.Press("ReversingButton");
        Host.Run(1.0f);
        // A negative projection on its own forward means the car moved more than one unit
        // backwards.
        Assert.True(Vector3.Dot(Player.transform.position - stopped, Player.transform.forward) < -1);

        Player.ActiveEffect(CEnum.ECarEffect.IceCreamRocket, false);
        Host.Click("RocketButton");
        // With one rocket in hand, a single click fires it at once.
        Assert.Equal(0, Player.GetCurrentRocket());
    }

    [Fact]
    public void RocketsNeedOneInHandARacerAheadAndAFreeRocket()
    {
        CRaceManager race = Harness.Race("SinglePlayerModeButton");
        SAICSmartAICar[] racers = Harness.Racers();
        for (int i = 0; i < 5; ++i) Player.ActiveEffect(CEnum.ECarEffect.IceCreamRocket, false);
        // Five pickups stop at the cap; the check at the next SpawnRocket shows that cap is 3
        // here.
        Assert.Equal(Player.GetMaxRocket(), Player.GetCurrentRocket());

        List<CEffectBehaviour> taken = new List<CEffectBehaviour>();
        for (CEffectBehaviour rocket = race.GetEffect("IceCreamRocket"); rocket != null; rocket = race.GetEffect("IceCreamRocket")) taken.Add(rocket);
        // With the pool drained, SpawnRocket fires nothing and all three rockets stay in hand.
        Player.SpawnRocket();
        Assert.Equal(3, Player.GetCurrentRocket());
        race.SetEffect("IceCreamRocket", taken[0]);
        Player.SpawnRocket();
        Assert.Equal(2, Player.GetCurrentRocket());
        Assert.True(taken[0].gameObject.activeSelf);
        // The fired rocket must chase the entry of Racers() at index rank minus one; for rank 2
        // that is racers[1].
        Assert.Same(racers[Player.GetRank() - 1], Harness.Field<CCarController>(taken[0], "m_Target"));

        racers[0].ActiveEffect(CEnum.ECarEffect.IceCreamRocket, false);
        race.SetEffect("IceCreamRocket", taken[1]);
        racers[0].SpawnRocket();
        // The race leader can fire too once a rocket is free, leaving it none.
        Assert.Equal(1, racers[0].GetCurrentRocket());

        // Back in the pool once it lands, the rocket flies its next flight from the set speed again.
        Host.Run(0.1f);
        float speed = Harness.Field<float>(taken[0], "m_Speed");
        // Waits up to 10 s for the first flight to end, which switches the rocket off, before
        // firing it again.
        for (int frame = 0; frame < 50 * 10 && taken[0].gameObject.activeSelf; ++frame) Host.Frame();
        Player.SpawnRocket();
        Assert.True(taken[0].gameObject.activeSelf);
        Host.Run(0.1f);
        Assert.Equal(speed, Harness.Field<float>(taken[0], "m_Speed"), 3);
    }

    [Fact]
    public void NitroIsKeptWithinZeroAndAHundredAndRaisesTheTopSpeed()
    {
        Harness.Race("SinglePlayerModeButton");
        // A car taking the random gift may roll a hammer that freezes the player.
        Host.Find("RandomGift").GetComponent<CGilfBehaviour>().SetActive(false);
        Player.SetCurrentNitro(90);
        // 90 + 25 = 115 is cut to 100.
        Player.SetCurrentNitro(Player.GetCurrentNitro() + 25);
        Assert.Equal(100, Player.GetCurrentNitro());
        Host.Press("ThrottleButton");
        Host.Run(8.0f);
        float topSpeed = Player.GetSpeed();
        // After 8 s of throttle the speed settles at 120, compared after rounding to one decimal.
        Assert.Equal(120, topSpeed, 1);
        Host.Press("NitroButton");
        Host.Run(3.0f);
        Assert.True(Player.GetSpeed() > 150);
        // Three seconds at 25 a second burn 75 of the 100, leaving 25.
        Assert.Equal(25, Player.GetCurrentNitro(), 1);
    }
}
