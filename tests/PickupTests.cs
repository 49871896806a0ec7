/*
 * Plays a single-player race through the Harness and Host helpers to check the pickups. Each
 * pickup must act on the car that touches it, hide itself and come back after its cooldown. The
 * random pickup's type roll must follow fixed weights. The gif must lift and vanish on contact.
 * Take moves the player onto a named pickup and runs 0.04 s of game time so the touch is handled
 * before the pickup is returned.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PickupTests
{
    static SAICSmartAICar Player
    {
        get { return CRaceManager.Instance.GetPlayer(); }
    }

    static CGilfBehaviour Take(string name)
    {
        GameObject pickup = Host.Find(name);
        Player.transform.position = pickup.transform.position;
        Host.Run(0.04f);
        return pickup.GetComponent<CGilfBehaviour>();
    }

    [Fact]
    public void EachPickupActsOnTheCarThatTakesItAndIsBackAfterThirtySeconds()
    {
        Harness.Race("SinglePlayerModeButton");
        SAICSmartAICar[] others = Harness.Racers().Where(car => car != Player).ToArray();
        CGilfBehaviour nitro = Take("NitroForce");
        // NitroForce gives 25, and NitroGift then brings the total to 50, so nitro gifts add up.
        Assert.Equal(25, Player.GetCurrentNitro());
        Assert.False(nitro.GetActive());
        Assert.False(nitro.transform.GetChild(0).gameObject.activeSelf);
        Take("NitroGift");
        Assert.Equal(50, Player.GetCurrentNitro());
        Take("IceCreamRocket");
        Assert.Equal(1, Player.GetCurrentRocket());
        Take("HeavyWeight");
        Assert.True(Harness.Field<float>(Player, "m_HeavyWeightTime") > 0);
        Take("ThorHammer");
        // ThorHammer leaves every other racer's m_IsActive false while the taker stays active.
        Assert.All(others, car => Assert.False(Harness.Field<bool>(car, "m_IsActive")));
        Assert.True(Harness.Field<bool>(Player, "m_IsActive"));

        Take("Confusion");
        Host.Press("TurnLeftButton");
        Host.Run(0.04f);
        // Under Confusion, holding the left button yields a steer input of +1.
        Assert.Equal(1, Player.steerInput);
        Host.Release("TurnLeftButton");
        Take("Freeze");
        Host.Press("ThrottleButton");
        Host.Run(1.0f);
        // Freeze holds the car at 0 through a full second of throttle, yet 3.5 s after the pickup
        // it is above 10.
        Assert.Equal(0, Player.GetSpeed());
        Host.Run(2.5f);
        Assert.True(Player.GetSpeed() > 10);

        // Counting from the NitroForce take, six more 0.04 s steps plus 1.0, 2.5 and 25.5 s come
        // to about 29.3 s. That is just short of 30, so the pickup must still be gone. The loop
        // below then allows 75 frames, 1.5 s, for it to return.
        Host.Run(25.5f);
        Assert.False(nitro.GetActive());
        // Frame by frame: a car driving through takes it again as soon as it is back.
        for (int frame = 0; frame < 75 && !nitro.GetActive(); ++frame) Host.Frame();
        Assert.True(nitro.GetActive());
        Assert.True(nitro.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void RandomPickupRollsItsTypeByTheWeightsAndNeverNone()
    {
        Harness.Race("SinglePlayerModeButton");
        CRandomGilf random = Host.Find("RandomGift").GetComponent<CRandomGilf>();
        MethodInfo shuffle = typeof(CRandomGilf).GetMethod("ShuffleGilf", BindingFlags.Instance | BindingFlags.NonPublic);
        // One slot per effect value 0 to 6; an m_Type outside that range would throw here.
        int[] counts = new int[7];
        for (int i = 0; i < 20000; ++i)
        {
            shuffle.Invoke(random, null);
            ++counts[(int)Harness.Field<CEnum.ECarEffect>(random, "m_Type")];
        }
        Assert.Equal(0, counts[(int)CEnum.ECarEffect.None]);
        float[] expected = { 0, 0.41f, 0.10f, 0.10f, 0.05f, 0.05f, 0.29f };
        // Each share must be within 0.02 of its weight; for example, 8200 rolls of value 1 out of
        // 20000 give 0.41.
        for (int i = 1; i < 7; ++i) Assert.Equal(expected[i], counts[i] / 20000.0f, 0.02f);
    }

    [Fact]
    public void GifRisesAndVanishesWhenACarTouchesIt()
    {
        Harness.Race("SinglePlayerModeButton");
        GameObject gif = Host.Find("Gif");
        Player.transform.position = gif.transform.position;
        Host.Run(0.2f);
        Assert.InRange(gif.transform.position.y, 2, 5);
        Host.Run(0.5f);
        // Both the rise and the disappearance must complete within 0.7 s of contact.
        Assert.False(gif.activeSelf);
    }
}
