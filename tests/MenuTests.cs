/*
 * Walks the menu scenes by named clicks and checks what each screen changes: the splash bar, the
 * music and sound toggles with their saved settings, the fly camera, and the car, mode and map
 * pickers with their wrapping and ownership rules. Every test boots afresh, and purchases and
 * opened links are checked through the printed output.
 */
using System.Linq;
using IAPC.Android.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void SplashFillsTheBarInASecondThenOpensTheMainMenu()
    {
        Harness.Boot(splash: 0.5f);
        Assert.Equal("LoadingScene", Harness.Scene);
        // Half a second of splash should leave the bar half filled, with some slack for frame
        // timing.
        Assert.InRange(Harness.Get<Image>("LoadingBar").fillAmount, 0.45f, 0.55f);
        Assert.Matches(@"^(49|50|51) %$", Harness.Get<Text>("LoadingPercent").text);
        // 0.6 more seconds pass the one-second fill, so the main menu is loaded by now.
        Host.Run(0.6f);
        Assert.Equal("MainMenuScene", Harness.Scene);
    }

    [Fact]
    public void MainMenuOpensCarSelectionTheStoreAndQuits()
    {
        Harness.Boot();
        // The store link is only printed, so the test captures the console output of the click.
        Assert.Contains("Open URL: https://play.google.com/store/apps/developer?id=SampleStudio", Harness.Output(() => Harness.Click("MoreGameButton")));
        Harness.Click("ExitButton");
        Assert.True(Host.QuitRequested);
        Harness.Click("NewGameButton");
        Assert.Equal("SelectCarScene", Harness.Scene);
    }

    [Fact]
    public void VolumeButtonTogglesMusicAndIconAndTheChoiceSurvivesARestart()
    {
        Harness.Boot();
        // The music is the last audio source of the sound manager, read through its private field
        // by reflection.
        AudioSource music = Harness.Field<AudioSource[]>(CSoundManager.Instance, "m_AudioSources").Last();
        Assert.True(music.isPlaying);
        Harness.Click("VolumeButton");
        // The default of 1 makes the check fail unless a 0 was actually stored.
        Assert.Equal(0, PlayerPrefs.GetInt("PLAYER_VOLUMN", 1));
        Assert.Equal("volume_off", Harness.Get<Image>("VolumeButton").sprite.name);
        Assert.False(music.isPlaying);

        // Keeping the settings file makes the second boot start muted, with the icon already
        // switched.
        Harness.Boot(keepPrefs: true);
        music = Harness.Field<AudioSource[]>(CSoundManager.Instance, "m_AudioSources").Last();
        Assert.Equal("volume_off", Harness.Get<Image>("VolumeButton").sprite.name);
        Assert.False(music.isPlaying);
        Harness.Click("VolumeButton");
        Assert.Equal("volume_on", Harness.Get<Image>("VolumeButton").sprite.name);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void SoundButtonTogglesTheListenerAndItsClickSoundIsGoneASecondLater()
    {
        Harness.Boot();
        Assert.Equal(1.0f, AudioListener.volume);
        Harness.Click("SoundButton");
        Assert.Equal(0.0f, AudioListener.volume);
        Assert.Equal((int)Sound.Off, PlayerPrefs.GetInt("volume"));
        // The icon shows volume_on while sound is off and volume_off while it is on.
        Assert.Equal("volume_on", Harness.Get<Image>("SoundButton").sprite.name);
        // The click sound lives on one object with DestroyAfterSecond, which is gone one second
        // later.
        Assert.Single(Host.Objects, o => o.GetComponent<DestroyAfterSecond>() != null);
        Host.Run(1.0f);
        Assert.DoesNotContain(Host.Objects, o => o.GetComponent<DestroyAfterSecond>() != null);
        Harness.Click("SoundButton");
        Assert.Equal(1.0f, AudioListener.volume);
        Assert.Equal("volume_off", Harness.Get<Image>("SoundButton").sprite.name);
    }

    [Fact]
    public void FlyCamMovesTowardItsWaypoints()
    {
        Harness.Boot();
        Transform camera = Host.Find("FlyCamera").transform;
        float before = (WaypointCam.waypoints[0].position - camera.position).magnitude;
        Host.Run(1.0f);
        // Over one second the camera should close 9 to 10.1 units on its first waypoint.
        Assert.InRange(before - (WaypointCam.waypoints[0].position - camera.position).magnitude, 9.0f, 10.1f);
    }

    [Fact]
    public void CarSelectionWrapsFollowsTheStatsAndSellsOnlyWhatIsPaid()
    {
        Harness.Boot();
        Harness.Click("NewGameButton");
        Assert.Null(Host.Find("BuyCarButton"));
        // Back from the first car wraps to the last, index 5, which is not owned and shows its
        // stats.
        Harness.Click("BackCarButton");
        Assert.Equal(5, CSelectCarController.Instance.GetCurrentCarIndex());
        Assert.True(Host.Find("Hearse").activeSelf);
        // The third argument is the number of decimal places compared.
        Assert.Equal(160 / 220.0f, Harness.Get<Image>("CarTopSpeedImage").fillAmount, 3);
        Assert.Equal(0.55f, Harness.Get<Image>("CarStrengthImage").fillAmount, 3);
        Assert.Null(Host.Find("NextSelectModeButton"));
        string cars = PlayerPrefs.GetString("PLAYER_CARS");
        // The purchase comes back unpaid, so the saved car list must stay the same and the buy
        // button must stay.
        Assert.Contains("unpaid", Harness.Output(() => Harness.Click("BuyCarButton")));
        Assert.Equal(cars, PlayerPrefs.GetString("PLAYER_CARS"));
        Assert.NotNull(Host.Find("BuyCarButton"));

        Harness.Click("NextCarButton");
        Harness.Click("NextCarButton");
        // Two steps forward from index 5 wrap through 0 to 1.
        Assert.Equal(1, CSelectCarController.Instance.GetCurrentCarIndex());
        Assert.Null(Host.Find("BuyCarButton"));
        Harness.Click("NextSelectModeButton");
        Assert.Equal("SelectModeScene", Harness.Scene);
        Assert.Equal(1, CRaceManager.SelectedCarIndex);
        Harness.Click("BackSelectCarButton");
        Harness.Click("BackMainMenuButton");
        Assert.Equal("MainMenuScene", Harness.Scene);
    }

    [Fact]
    public void OwnedCarsComeFromTheStoreOnlineAndFromTheSavedListOffline()
    {
        Harness.Boot();
        Harness.Click("NewGameButton");
        CSelectCarController cars = CSelectCarController.Instance;
        cars.SaveCar("taxi");
        Assert.Equal("{taxi},{firefighter},{truck}", PlayerPrefs.GetString("PLAYER_CARS"));
        Assert.True(cars.CheckCarBought(1));
        Assert.False(cars.CheckCarBought(3));

        IAPCrossStore.AddOwnedProduct("hearse");
        IAPManager.Instance.LoadInventoryIAP();
        // A product the store reports as owned counts as bought while online.
        Assert.True(cars.CheckCarBought(5));

        // Offline the saved list is consulted instead of the store: index 3, not bought online,
        // now counts, and the hearse owned only in the store does not.
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.True(cars.CheckCarBought(3));
        Assert.False(cars.CheckCarBought(5));
        Assert.True(cars.CheckCarBought(0));
    }

    [Fact]
    public void ModeSelectionSetsTheModeAndSwapsTheSprites()
    {
        Harness.Boot();
        Harness.Click("NewGameButton");
        Harness.Click("NextSelectModeButton");
        Assert.Equal(CEnum.EMode.SinglePlayer, CRaceManager.SelectedMode);
        Harness.Click("TimeTrialModeButton");
        Assert.Equal(CEnum.EMode.TimeTrial, CRaceManager.SelectedMode);
        Assert.Equal("time_trial_selection", Harness.Get<Image>("TimeTrialModeButton").sprite.name);
        Harness.Click("ChallengeModeButton");
        Assert.Equal(CEnum.EMode.Challenge, CRaceManager.SelectedMode);
        Assert.Equal("time_trial_normal", Harness.Get<Image>("TimeTrialModeButton").sprite.name);
        Assert.Equal("challenges_selection", Harness.Get<Image>("ChallengeModeButton").sprite.name);
        Harness.Click("MultiPlayerModeButton");
        // The multiplayer button leaves the selected mode unchanged.
        Assert.Equal(CEnum.EMode.Challenge, CRaceManager.SelectedMode);
        Harness.Click("SinglePlayerModeButton");
        Assert.Equal("signle_selection", Harness.Get<Image>("SinglePlayerModeButton").sprite.name);
        Harness.Click("NextSelectMapButton");
        Assert.Equal("SelectMapScene", Harness.Scene);
        Harness.Click("BackSelectModeButton");
        Assert.Equal("SelectModeScene", Harness.Scene);
    }

    [Fact]
    public void MapSelectionWrapsShowsTheDescriptionAndOpensThatRace()
    {
        Harness.Boot();
        Harness.Click("NewGameButton");
        Harness.Click("NextSelectModeButton");
        Harness.Click("NextSelectMapButton");
        Assert.Equal("Map 1\nStadium loop, 80% size", Harness.Get<Text>("MapDetailText").text);
        // Back from map 1 wraps to map 3, and two steps forward then wrap through map 1 to map 2.
        Harness.Click("BackMapButton");
        Assert.Equal(CEnum.EScene.Map3Scene, CRaceManager.SelectedScene);
        Assert.Equal("MiniMap3", Harness.Get<Image>("MapImage").sprite.name);
        Harness.Click("NextMapButton");
        Harness.Click("NextMapButton");
        Assert.Equal(CEnum.EScene.Map2Scene, CRaceManager.SelectedScene);
        Harness.Click("AlreadyPlayButton");
        Assert.Equal("Map2Scene", Harness.Scene);
        // The race scene opens behind its loading panel.
        Assert.NotNull(Host.Find("LoadingPanel"));
    }
}
