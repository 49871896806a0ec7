/// <summary>
/// 광고의 로드 상황
/// </summary>
public enum M_AdLoadState
{
    /// <summary>
    /// Undefined is first, so a new field starts in that state.
    /// </summary>
    Undefined, Loaded, Failed, InProgress
}
