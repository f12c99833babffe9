namespace Talrora.Net
{
	/// <summary>
	/// Versioned data kinds of the version file; the lower-case names also name the remote and cache folders.
	/// </summary>
	public enum VersionType
	{
		item,
		player,
		chara,
		localize,
		sound,
		map,
		api,
		gacha,
		ios,
		android,
	}
}
