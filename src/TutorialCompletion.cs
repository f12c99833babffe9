using Talrora;

/// <summary>
/// Tutorial gates. The tutorial runs while the player's tutorial flag
/// (roc_player_info.tutorial_count) is still 0; it then closes every button and item to the
/// player. After it, or before any player data, everything is open.
/// </summary>
public static class TutorialCompletion
{
	public enum SceneID
	{
		Market,
		MainQuest,
	}

	public enum ButtonID
	{
		/// <summary>A button the tutorial keeps closed.</summary>
		Lock,
	}

	/// <summary>The screen the player last opened.</summary>
	public static SceneID topScene;

	/// <summary>True while the tutorial runs.</summary>
	public static bool PlayFlag()
	{
		return GameDataManager.PlayerInfo != null && GameDataManager.PlayerInfo.tutorial_count == 0;
	}

	public static bool UnlockButton( ButtonID id )
	{
		return !PlayFlag();
	}

	public static bool UnlockItem( int itemID )
	{
		return !PlayFlag();
	}
}
