/*
 * Sends Google Analytics Measurement Protocol hits as HTTP GET requests. Awake keeps one
 * persistent instance. Start fills the values shared by every hit: screen size, device id, app
 * version and device model. Each Log method escapes its arguments, reads the current language and
 * player data, builds a collect URL, starts the request through WWW and logs the URL. LogScreen
 * sends a screenview, while LogEvent, LogMiniGame and LogMarket send events with custom
 * dimensions.
 */
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public string propertyID;

	public static GoogleAnalytics instance;
	public string bundleID;
	public string appName ;
	string appVersion;
	/// <summary>
	/// These per-hit values are stored as fields, but each Log call that uses them rewrites them
	/// before building its URL.
	/// </summary>
	string language  ;
	string player_Id ;
	string device_Name;
	string player_Lv ;
	string minigame_Score ;
	string screenRes;
	string clientID;
	
	void Awake ()
	{
		// A second copy destroys its whole GameObject at once, so the first instance stays in
		// instance and survives scene loads.
		if (instance) {
			DestroyImmediate (gameObject);
		} else {
			DontDestroyOnLoad (gameObject);
			instance = this;
		}
	}

	void Start ()
	{
		// These assignments replace any bundleID and propertyID values set in the Inspector.
		bundleID = "jp.quarovo.www.HKKT_1";

		propertyID = "UA-00000000-0";

		//Common Info
		screenRes = Screen.width + "x" + Screen.height;
		// The identifier is stored raw; each hit escapes it when it builds the URL.
		clientID = SystemInfo.deviceUniqueIdentifier;
		// The two version numbers are joined with no separator, e.g. 29 and 10 become "2910"
		// before escaping.
		appVersion = WWW.EscapeURL (Talrora.ClientVersion.CurrentVersion.ToString() + Talrora.ClientVersion.AndroidVersion.ToString ());
		device_Name = SystemInfo.deviceModel.ToString ();
	}


	//子画面の初期化
	public void LogScreen (string title)
	{
		// A Log call made before Start has run finds screenRes and appVersion still null, and
		// concatenation turns them into empty text. Localization.instance must already exist here.
		language	=	WWW.EscapeURL (Localization.instance.currentLanguage);
		title		=	WWW.EscapeURL (title);
		string url	=	"http://www.google-analytics.com/collect?v=1&ul="
				+ language + "&t=screenview" + "&sr=" + screenRes
				+ "&an=" + WWW.EscapeURL (appName) + "&a=448166238&tid=" + propertyID + "&aid=" + bundleID
				+ "&cid=" + WWW.EscapeURL (clientID) + "&_u=.sB&av=" + appVersion
				+ "&_v=ma1b3" + "&cd=" + title + "&qt=2500&z=185";
		WWW www = new WWW(url);
		Debug.Log(url);
	}

	//子画面のアクションジャンプ（たぎん、ログアウト等)
	public void LogEvent (string eCategory, string eAction)
	{
		language = WWW.EscapeURL (Localization.instance.currentLanguage);
		// With town level 5 this becomes "Town_Level:5", and EscapeURL percent-encodes the colon.
		player_Lv	=	WWW.EscapeURL ("Town_Level:" + Talrora.GameDataManager.TownInfo.level.ToString ());
		player_Id	=	WWW.EscapeURL (Talrora.GameDataManager.PlayerInfo.player_id.ToString ());
		
		eCategory	=	WWW.EscapeURL (eCategory);
		eAction		=	WWW.EscapeURL (eAction);
		
		// Uses the same base parameters as LogScreen, but with t=event, a category and an action.
		// cd1 to cd5 carry the player id, language, town level, operating system and device model.
		string url	=	"http://www.google-analytics.com/collect?v=1&ul="
				+ language + "&t=event" + "&sr=" + screenRes
				+ "&an=" + WWW.EscapeURL (appName) + "&a=448166238&tid=" + propertyID + "&aid=" + bundleID
				+ "&cid=" + WWW.EscapeURL (clientID) + "&_u=.sB&av=" + appVersion + "&_v=ma1b3"
				+ "&ec=" + eCategory + "&ea=" + eAction

				+ "&cd1=" + player_Id		//user id
				+ "&cd2=" + language		//user language
				+ "&cd3=" + player_Lv		//user lv
				+ "&cd4=" + WWW.EscapeURL (SystemInfo.operatingSystem.ToString ())
				+ "&cd5=" + WWW.EscapeURL (device_Name)
				+ "&qt=2500&z=185";
		WWW www = new WWW(url);
		Debug.Log(url);
	}
	
	//MiniGame用
	public void LogMiniGame (string eCategory, string eAction, string eLabel, string eValue)
	{
		language = WWW.EscapeURL (Localization.instance.currentLanguage);
		player_Lv	=	WWW.EscapeURL ("Town_Level:" + Talrora.GameDataManager.TownInfo.level.ToString ());
		player_Id	=	WWW.EscapeURL (Talrora.GameDataManager.PlayerInfo.player_id.ToString ());
		// eValue is already a string, so a null eValue throws here before any request starts.
		minigame_Score	=	WWW.EscapeURL (eValue.ToString ());

		eCategory	=	WWW.EscapeURL (eCategory);
		eAction		=	WWW.EscapeURL (eAction);
		eLabel		=	WWW.EscapeURL (eLabel);

		// Adds the label as el and the score as cd6 on top of the fields LogEvent sends.
		string url	=	"http://www.google-analytics.com/collect?v=1&ul="
				+ language + "&t=event" + "&sr=" + screenRes 
				+ "&an=" + WWW.EscapeURL(appName) + "&a=448166238&tid="
				+ propertyID + "&aid=" + bundleID + "&cid=" + WWW.EscapeURL (clientID) + "&_u=.sB&av="
				+ appVersion + "&_v=ma1b3" + "&ec=" + eCategory 
				+ "&ea=" + eAction + "&el=" + eLabel
	
				+ "&cd1="	+ player_Id
				+ "&cd2="	+ language
				+ "&cd3="	+ player_Lv
				+ "&cd4="	+ WWW.EscapeURL (SystemInfo.operatingSystem.ToString ())
				+ "&cd5="	+ WWW.EscapeURL (device_Name)
				+ "&cd6="	+ minigame_Score
				+ "&qt=2500&z=185";
		WWW www = new WWW(url);
		Debug.Log(url);
	}

	//market用
	public void LogMarket (string eCategory, string eAction, string eLabel)
	{
		language = WWW.EscapeURL (Localization.instance.currentLanguage);
		player_Lv	=	WWW.EscapeURL ("Town_Level:" + Talrora.GameDataManager.TownInfo.level.ToString ());
		player_Id	=	WWW.EscapeURL (Talrora.GameDataManager.PlayerInfo.player_id.ToString ());
		
		eCategory	=	WWW.EscapeURL (eCategory);
		eAction		=	WWW.EscapeURL (eAction);
		eLabel		=	WWW.EscapeURL (eLabel);
		
		// Sends the same fields as LogMiniGame, without the cd6 score.
		string url	=	"http://www.google-analytics.com/collect?v=1&ul="
				+ language + "&t=event" + "&sr=" + screenRes + "&an=" 
				+ WWW.EscapeURL (appName) + "&a=448166238&tid=" + propertyID + "&aid=" + bundleID + "&cid="
				+ WWW.EscapeURL (clientID) + "&_u=.sB&av=" + appVersion + "&_v=ma1b3"
				+ "&ec=" + eCategory + "&ea=" + eAction + "&el=" + eLabel

				+ "&cd1=" + player_Id
				+ "&cd2=" + language
				+ "&cd3=" + player_Lv
				+ "&cd4=" + WWW.EscapeURL (SystemInfo.operatingSystem.ToString ())
				+ "&cd5=" + WWW.EscapeURL (device_Name)
				+ "&qt=2500&z=185";
		WWW www = new WWW(url);
		Debug.Log( url );
	}

}
