using System.Collections.Generic;

/// <summary>
/// Sound effects. Nothing is audible here: each request is kept in Played for the host to read.
/// </summary>
public static class SoundPlayer
{
	public enum SE
	{
		Select,
		Return1,
		Decide,
		COMMON_DISABLE,
		COMMON_OK,
	}

	/// <summary>Effects requested so far, oldest first; the host may clear it.</summary>
	public static readonly List<SE> Played = new List<SE>();

	public static void PlaySE( SE se )
	{
		Played.Add( se );
	}
}
