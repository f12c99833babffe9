/// <summary>
/// State of the game main scene shared with the store screens.
/// </summary>
public static class GameMainManager
{
	/// <summary>True while the store UI is up (meant to hold off clock corrections; none of these scripts reads it).</summary>
	public static bool bDisableFixTime;
}
