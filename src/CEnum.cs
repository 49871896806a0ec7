/// <summary>
/// Game-wide enums; EScene member names are the scene names.
/// </summary>
public class CEnum
{
    public enum EMode
    {
        SinglePlayer,
        TimeTrial,
        Challenge,
        MultiPlayer
    }

    public enum EScene
    {
        MainMenuScene,
        SelectCarScene,
        SelectModeScene,
        SelectMapScene,
        Map1Scene,
        Map2Scene,
        Map3Scene
    }

    public enum ECarEffect
    {
        None,
        NitroForce,
        Freeze,
        Confusion,
        HeavyWeight,
        ThorHammer,
        IceCreamRocket
    }
}
