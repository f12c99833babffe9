/// <summary>
/// State of the game main scene shared with the store screens.
/// </summary>
public static class GameMainManager
{
	/// <summary>True while the store UI is up: the clock is not corrected then.</summary>
	public static bool bDisableFixTime;
}
