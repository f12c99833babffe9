/// <summary>
/// Languages the game tells apart; each name equals a UnityEngine.SystemLanguage name, since
/// NCLanguageHelper matches them as strings. Any other system language reads as English.
/// </summary>
public enum NCLanguage
{
	English,
	Japanese,
}
