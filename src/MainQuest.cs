/*
 * Plays a scripted story scene from a text asset and then moves on to another scene. Go marks the
 * quest as shown, saves, fades out and loads the story scene with scene options. OnLevelWasLoaded
 * reads those options before Start picks the text asset whose name matches the path. QuestPlay
 * runs the script line by line, waiting on most commands, and both the normal end and the
 * load-failure end call Destroy, which loads the stored next scene. Character slots in
 * charaObject, the shared bFade flag and the message window state carry over between the commands
 * of one run.
 */
using UnityEngine;
using System.Collections;
using System.Text;

using MeldavelMC.Unity;
using Talrora;

public class MainQuest : MonoBehaviour
{
	/// <summary>
	/// Script assets; one is chosen when its name equals the path that Go passes.
	/// </summary>
	public TextAsset[] questText;
	
	/// <summary>
	/// Indexed by the first argument of EffectPlay.
	/// </summary>
	public GameObject[] effectList;
	
	/// <summary>
	/// Indexed by the argument of WindowOpen.
	/// </summary>
	public GameObject[] messagePrefab;
	public const int CharaObjectMAX = 8;
	/// <summary>
	/// Slots filled by CharaOpen and read by the other Chara commands; QuestStart resets them to
	/// CharaObjectMAX empty entries, so an index of 8 or more throws.
	/// </summary>
	public static GameObject[] charaObject;
	
	public AnimationClip animeOpenDoor;
	public AnimationClip animeOpenCamera;

	private GameObject cameraMenu;
	private string questPath;
	private string nextScene;
	
	/// <summary>
	/// Set before a fade starts and cleared by the fade's completion callback; the fade coroutines
	/// poll it each frame.
	/// </summary>
	private static bool bFade = false;
	private GameObject messageWindow = null;
	/// <summary>
	/// Stays true while a message waits for the tap that clears it in OnMessageWindow.
	/// </summary>
	private bool bMessage;
	private TypewriterEffectSys sysLabel;
	public static bool IsShow()
	{
		int quest_id = GameDataManager.QuestList.GetMainQuestId();
		return IsShow( quest_id );
	}
	public static bool IsShow( int quest_id )
	{
		// Quest ids of 0 or below never show; any other id shows only until Go records it as
		// shown.
		return ( 0 < quest_id ) && !SaveDataManager.SaveData.questList.IsShowProduction( quest_id );
	}
	public static void Go( string nextScene )
	{
		int quest_id = GameDataManager.QuestList.GetMainQuestId();
		Go( quest_id, nextScene );
	}
	public static void Go( int quest_id, string nextScene )
	{
		// The quest is marked shown and saved before the fade, so IsShow returns false for it from
		// this point on.
		SaveDataManager.SaveData.questList.SetShowProduction( quest_id );
		SaveDataManager.Save();
		UICamera.allowInput = false;
		Fade.SharedInstance.Out( 0.5f, () =>
		{
			Hashtable o = new Hashtable();
			// The path is the id as eight uppercase hex digits, e.g. 26 becomes "0000001A", and it
			// must equal a questText asset name.
			o[ "Path" ] = quest_id.ToString( "X8" );
			o[ "NextScene" ] = nextScene;
			o[ "IsPush" ] = false;
			TalroraApp.SharedInstance.SceneManager.GoToScene( "Scene_MainQuest", o );
		} );
	}

	void OnLevelWasLoaded ( int level )
	{
		// A missing key yields null, and a null path matches no asset, so QuestStart ends the
		// quest at once.
		Hashtable o = TalroraApp.SharedInstance.SceneManager.sceneOptions;
		questPath = ( string ) o[ "Path" ];
		nextScene = ( string ) o[ "NextScene" ];
	}
	void Start ()
	{
		TutorialCompletion.topScene = TutorialCompletion.SceneID.MainQuest;
		cameraMenu = GameObject.Find( "Camera (Default)" );
		QuestStart();
		// Go switched input off; it comes back on once the script has started.
		if(Fade.SharedInstance != null)Fade.SharedInstance.In(0.1f,null);
		UICamera.allowInput = true;
	}
	public void QuestStart()
	{
		charaObject = new GameObject[CharaObjectMAX];
		int i = 0;
		for( ; i < questText.Length ; i++)
		{
			// Names are compared exactly, and only the first matching asset runs.
			if(questText[i].name != questPath)continue;
			StartCoroutine(QuestPlay(QuestEncoding(questText[i].text)));
			break;
		}
		// When no asset matched, i equals the array length and the quest ends straight away.
		if(questText.Length <= i)Destroy();
	}
	/// <summary>
	/// Strips a leading byte order mark: the text is encoded as UTF-8 and, if it starts with EF BB
	/// BF (U+FEFF), those three bytes are dropped before decoding; other text comes back unchanged.
	/// </summary>
	public string QuestEncoding(string str)
	{
		UTF8Encoding utf8noBOM = new UTF8Encoding(false);
		byte[] buffer = utf8noBOM.GetBytes(str);

		int index = 0;
		if( ( buffer.Length >= 3 )
		&&  ( buffer[ 0 ] == 0xef )
		&&  ( buffer[ 1 ] == 0xbb )
		&&  ( buffer[ 2 ] == 0xbf ) ) index = 3;

		byte[] outBuf = new byte[buffer.Length - index];
		for(int i = index; i < buffer.Length; i++)
		{
			outBuf[i - index] = buffer[i];
		}

		return utf8noBOM.GetString(outBuf);
	}
	public void Destroy()
	{
		UICamera.allowInput = false;
		Object.Destroy(gameObject);
		TalroraApp.SharedInstance.SceneManager.GoToScene( nextScene, null );
	}
	private IEnumerator QuestPlay(string quest)
	{
		// Each line is one command. Tokens are split on spaces, commas, tabs and carriage returns,
		// so "CharaMove 0,100,50,2" gives five tokens. Blank lines are skipped, and a line with
		// fewer tokens than its command reads throws.
		string[] questList = quest.Split( '\n' );
		foreach(string info in questList)
		{
			char[] delim = {' ', ',','\t','\n','\r'};
			string[] command = info.Split(delim,System.StringSplitOptions.RemoveEmptyEntries);
			if(command.Length == 0)continue;
			if(command[0] == "CharaOpen")
			{
				yield return StartCoroutine(FunctionCharaOpen(command[1],command[2]));
			}
			else if(command[0] == "CharaMove")
			{
				// Not awaited, so the move runs alongside the commands that follow; a Wait
				// afterwards holds the script until the move is done.
				StartCoroutine(FunctionCharaMove(command[1],command[2],command[3],command[4]));
			}
			else if(command[0] == "CharaAnime")
			{
				// Runs at once and does not wait for the animation.
				FunctionCharaAnime(command[1],command[2]);
			}
			else if(command[0] == "CharaAnimeSync")
			{
				yield return StartCoroutine(FunctionCharaAnimeSync(command[1],command[2]));
			}
			else if(command[0] == "WindowOpen")
			{
				yield return StartCoroutine(FunctionWindowOpen(command[1]));
			}
			else if(command[0] == "WindowClose")
			{
				yield return StartCoroutine(FunctionWindowClose());
			}
			else if(command[0] == "Message")
			{
				yield return StartCoroutine(FunctionMessage(command[1]));
			}
			else if(command[0] == "EffectPlay")
			{
				yield return StartCoroutine(FunctionEffectPlay(command[1],command[2],command[3],command[4]));
			}
			else if(command[0] == "Wait")
			{
				yield return StartCoroutine(FunctionWait(command[1]));
			}
			else if(command[0] == "FadeIN")
			{
				yield return StartCoroutine(FunctionFadeIN(command[1]));
			}
			else if(command[0] == "FadeOUT")
			{
				yield return StartCoroutine(FunctionFadeOUT(command[1]));
			}
			else if(command[0] == "Exit")
			{
				// Exit only plays the closing animation; any lines after it still run, and Destroy
				// follows the last line.
				yield return StartCoroutine(FunctionSceneEnd());
			}
			else
			{
				// Unknown commands are logged and skipped.
				MCDebug.LogError("ErrorCommand:" + command[0]);
			}
		}
		Destroy();
	}
	private IEnumerator FunctionSceneEnd()
	{
		Animation dorAnime =  gameObject.transform.Find("QuestEv").GetComponent<Animation>();
		dorAnime.AddClip(animeOpenDoor,animeOpenDoor.name);
		// Blending to weight 1 over zero seconds starts the door clip at full weight immediately.
		dorAnime.Blend("QuestEv_Open_Door",1,0);
		// The Animation component is added to the menu camera for this run and is destroyed again
		// after the fade.
		Animation camAnime = cameraMenu.AddComponent<Animation>();
		camAnime.AddClip(animeOpenCamera,animeOpenCamera.name);
		camAnime.Play("QuestEv_Open_Cam");
		bFade = true;
		Fade.SharedInstance.Out(1f,() => {bFade = false;});
		while(bFade)yield return null;

		// メニューのみ使用する
		Camera cam = cameraMenu.GetComponent<Camera>();
		// Unity's orthographicSize is half the visible height, so the view becomes ScreenSize.y
		// tall before the camera serves the menu again.
		cam.orthographicSize = MCCameraResizer2D.ScreenSize.y / 2f;
		Object.Destroy( camAnime );
		yield break;
	}
	private IEnumerator FunctionWait(string val)
	{
		// The argument is a number of seconds, such as "1.5".
		yield return new WaitForSeconds(float.Parse(val));
	}
	private IEnumerator FunctionFadeIN(string val)
	{
		bFade = true;
		Fade.SharedInstance.In(float.Parse(val),() => {bFade = false;});
		while(bFade)yield return null;
		yield break;
	}
	private IEnumerator FunctionFadeOUT(string val)
	{
		bFade = true;
		Fade.SharedInstance.Out(float.Parse(val),() => {bFade = false;});
		while(bFade)yield return null;
		yield break;
	}
	private IEnumerator FunctionWindowOpen(string reg0)
	{
		if(messageWindow != null)yield return null;
		messageWindow = Instantiate(messagePrefab[int.Parse(reg0)]) as GameObject;
		messageWindow.transform.parent = transform;
		messageWindow.transform.localPosition = Vector3.zero;
		
		// A screen-sized collider in front of the window (z -200) catches taps anywhere on screen,
		// and UIButtonMessage forwards each click to OnMessageWindow.
		BoxCollider collider = messageWindow.AddComponent<BoxCollider>();
		collider.center = new Vector3(0,0,-200);
		collider.size = new Vector3(MCCameraResizer2D.ScreenSize.x,MCCameraResizer2D.ScreenSize.y,0);
		UIButtonMessage msg = messageWindow.AddComponent<UIButtonMessage>();
		msg.target = gameObject;
		msg.functionName = "OnMessageWindow";
		
		UISysFontLabel label = messageWindow.transform.Find("anm/Moko4/Label_QuestEv").GetComponent<UISysFontLabel>();
		label.Text = string.Empty;
		
		Animation anm =  messageWindow.transform.Find("anm").GetComponent<Animation>();
		// The intro clip has to finish before the looping clip starts.
		anm.Play("QuestEv_Balloon_In");
		while(anm.IsPlaying("QuestEv_Balloon_In"))yield return null;
		anm.Play("QuestEv_Ballone_Loop");
		yield break;
	}
	private IEnumerator FunctionWindowClose()
	{
		if(messageWindow == null)yield break;
		Animation anm =  messageWindow.transform.Find("anm").GetComponent<Animation>();
		anm.Play("QuestEv_Balloon_Out");
		while(anm.IsPlaying("QuestEv_Balloon_Out"))yield return null;
		// With sysLabel cleared, OnMessageWindow no longer reaches into the destroyed window's
		// label.
		sysLabel = null;
		Object.Destroy(messageWindow);
	}
	private IEnumerator FunctionMessage(string key)
	{
		// Needs a window already opened by WindowOpen; the key is looked up through Localization.
		sysLabel = messageWindow.transform.Find("anm/Moko4/Label_QuestEv").GetComponent<TypewriterEffectSys>();
		sysLabel.SetText( Localization.instance.Get( key ) );
		bMessage = true;
		while(bMessage)yield return null;
		sysLabel.EndText();
		yield break;
	}
	/// <summary>
	/// A tap while the text is still typing shows the full text; the next tap clears bMessage,
	/// which ends the Message command.
	/// </summary>
	private void OnMessageWindow()
	{
		if(sysLabel != null && sysLabel.isPlaying)
		{
			//終了
			sysLabel.EndText();
		}
		else bMessage = false;
	}
	private IEnumerator FunctionCharaOpen(string cmd0,string cmd1)
	{
		int index = int.Parse(cmd0);
		// The load callback clears this flag, and the loop below waits for it.
		bool bWaiting = true;

		TalroraApp.SharedInstance.CharaAssetManager.Load( cmd1 + ClientDefine.AssetBundleExtension, ( bundle, IsError ) =>
		{
			// When a load fails, the story ends here and play goes on to the next scene, as it does
			// for a quest without a script.
			if ( IsError ||  bundle == null ) { Destroy(); return; }

			GameObject obj = Instantiate( bundle as GameObject ) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localPosition = Vector3.zero;
			// Triples width and height; every child starts hidden until CharaAnime or
			// CharaAnimeSync shows one.
			obj.transform.localScale = new Vector3(3,3,1);
			obj.layer = 0;
			foreach(Transform child in obj.transform)
			{
				child.gameObject.SetActive(false);
			}
			// The first argument selects the slot; reusing an index replaces the reference without
			// destroying the earlier object.
			charaObject[index] = obj;
			bWaiting = false;
		} );
		while ( bWaiting ) yield return null;
	}
	/// <summary>
	/// Moves in a straight line from the current position to (ex, ey) over the given seconds: going
	/// from x 0 to 100 over 2 s, after 0.5 s the rate is 0.25 and x is 25. The last line snaps to
	/// the exact end, and a duration of 0 jumps there at once; z is set to -100 throughout.
	/// </summary>
	private IEnumerator FunctionCharaMove(string cmd0,string cmd1,string cmd2,string cmd3)
	{
		int index = int.Parse(cmd0);
		float sx = charaObject[index].transform.localPosition.x;
		float sy = charaObject[index].transform.localPosition.y;
		int ex = int.Parse(cmd1);
		int ey = int.Parse(cmd2);
		float end = float.Parse(cmd3);
		float starttime = Time.time;
		float endtime = Time.time + end;
		while(Time.time < endtime)
		{
			float now = Time.time - starttime;
			float rate = now / end;
			float x = sx + (ex - sx) * rate;
			float y = sy + (ey - sy) * rate;
			charaObject[index].transform.localPosition = new Vector3(x,y,-100);
			yield return null;
		}
		charaObject[index].transform.localPosition = new Vector3(ex,ey,-100);
	}
	/// <summary>
	/// Shows only the child named by the second argument, hides its siblings and sets its animation
	/// to loop, without waiting.
	/// </summary>
	private void FunctionCharaAnime(string cmd0,string cmd1)
	{
		int index = int.Parse(cmd0);
		foreach(Transform child in charaObject[index].transform)
		{
			if(child.gameObject.name == cmd1)
			{
				child.gameObject.SetActive(true);
				Animation anme = child.gameObject.GetComponent<Animation>();
				if(anme != null)
				{
					anme.wrapMode = WrapMode.Loop;
				}
			}
			else child.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Like FunctionCharaAnime, but the animation plays once and the command waits until it stops;
	/// with no matching child, or no Animation on it, it returns at once.
	/// </summary>
	private IEnumerator FunctionCharaAnimeSync(string cmd0,string cmd1)
	{
		int index = int.Parse(cmd0);
		Animation anme = null;
		foreach(Transform child in charaObject[index].transform)
		{
			if(child.gameObject.name == cmd1)
			{
				child.gameObject.SetActive(true);
				anme = child.gameObject.GetComponent<Animation>();
				if(anme != null)
				{
					anme.wrapMode = WrapMode.Once;
				}
			}
			else child.gameObject.SetActive(false);
		}
		if(anme != null)while(anme.isPlaying)yield return null;
	}
	private IEnumerator FunctionEffectPlay(string reg0,string reg1,string reg2,string reg3)
	{
		GameObject body = new GameObject();
		body.transform.parent = transform;
		// The arguments are effect index, x, y and x scale, so a scale of -1 mirrors the effect.
		// The effect sits under an empty parent that carries this position and scale.
		body.transform.localPosition = new Vector3(int.Parse(reg1),int.Parse(reg2),-500);
		body.transform.localScale = new Vector3(int.Parse(reg3),1,1);
		GameObject effect = Instantiate(effectList[int.Parse(reg0)]) as GameObject;
		effect.transform.parent = body.transform;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = Vector3.one;
		
		Animation anm = effect.GetComponent<Animation>();
		while(anm.isPlaying)yield return null;
		// Destroying the parent also removes the effect once its animation has stopped.
		Object.Destroy(body);
		
	}
}
