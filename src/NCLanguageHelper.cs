/*
 * Maps the system language to the NCLanguage member with exactly the same name, and falls back to
 * English when no name matches.
 */
using UnityEngine;

public class NCLanguageHelper
{
	public NCLanguageHelper ()
	{

	}
	
	public static NCLanguage GetCurrentLanguage ()
	{
		string localeString = Application.systemLanguage.ToString ();
		
		foreach (string enumString in System.Enum.GetNames(typeof(NCLanguage))) {
			if (enumString == localeString) {
				return (NCLanguage)System.Enum.Parse (typeof(NCLanguage), enumString);
			}
		}

		return NCLanguage.English;
	}
}
