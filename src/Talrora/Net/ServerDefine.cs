namespace Talrora.Net
{
	/// <summary>
	/// Quest clear types, quest types and unlock types shared with the server; the server's data
	/// uses these same values. PLAYER_INVALID_ID doubles as the main-quest type and the town-level
	/// unlock type.
	/// </summary>
	public enum ServerDefine
	{
		PLAYER_INVALID_ID			= 0,
		OBJECT_STATUS_BUILDING		= 1,
		OBJECT_STATUS_SET			= 2,
		OBJECT_STATUS_GROW			= 3,
		UNLOCK_TYPE_PRETTY_2		= 4,
		UNLOCK_TYPE_QUEST_CLEAR		= 5,
		UNLOCK_TYPE_PRETTY_3		= 6,
		UNLOCK_TYPE_PRETTY_4		= 7,
		UNLOCK_TYPE_PRETTY_5		= 8,
		UNLOCK_TYPE_PRETTY_6		= 9,
		UNLOCK_TYPE_PRETTY_7		= 10,
		UNLOCK_TYPE_PRETTY_8		= 11,
		UNLOCK_TYPE_PRETTY_9		= 12,
		PRESENT_TWEET_LV			= 13,
		PRESENT_FEED_TIME			= 14,
		PRESENT_FEED_LV				= 15,
		PRESENT_LINE_TIME			= 16,
		PRESENT_LINE_LV				= 17,
		PRESENT_REWARD				= 18,
		PRESENT_TWEET_LOGIN_BONUS	= 19,
	}

	/// <summary>
	/// Character groups told apart by character id (tm_character_list_list.Kind).
	/// </summary>
	public enum CharacterKind
	{
		Kitty,
		NaviCat,
		Mory,
		Guest,
	}
}
