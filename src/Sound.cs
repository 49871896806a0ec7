/// <summary>
/// Sound setting; the value is used as the listener volume, so Off is 0 and On is 1.
/// </summary>
public enum Sound
{
    Off = 0,
    On = 1
}
