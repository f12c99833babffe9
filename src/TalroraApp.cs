using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MeldavelMC.Unity;
using Talrora;
using Talrora.Net;
using Talrora.Net.App;

/// <summary>
/// The game's application object: owns the managers reached through SharedInstance.
/// </summary>
public class TalroraApp
{
	/// <summary>Null until Create runs.</summary>
	public static TalroraApp SharedInstance { private set; get; }

	public TalroraSceneManager SceneManager { private set; get; }
	public ItemTemplateManager ItemTemplateManager { private set; get; }
	public VersionManager VersionManager { private set; get; }
	public AssetBundleManager MapAssetManager { private set; get; }
	/// <summary>Character bundles ship in the streaming assets and are never downloaded.</summary>
	public AssetBundleManager CharaAssetManager { private set; get; }
	public AssetBundleManager GachaAssetManager { private set; get; }

	/// <summary>
	/// Replaces SharedInstance with fresh managers. The version manager reads its cache file and
	/// the chara manager takes the streaming assets path now, so both must be set up before.
	/// </summary>
	public static TalroraApp Create()
	{
		TalroraApp app = new TalroraApp();
		app.SceneManager = new TalroraSceneManager();
		app.VersionManager = new VersionManager();
		app.ItemTemplateManager = new ItemTemplateManager();
		app.MapAssetManager = new AssetBundleManager( VersionType.map, ClientDefine.LocalMapAssetBundleDirectory );
		app.GachaAssetManager = new AssetBundleManager( VersionType.gacha, ClientDefine.LocalGachaAssetBundleDirectory );
		app.CharaAssetManager = new AssetBundleManager( VersionType.chara, ClientDefine.LocalCharaAssetBundleDirectory, true );
		SharedInstance = app;
		return app;
	}

	/// <summary>
	/// The game's start: saved data, fresh managers, then Boot on the coroutine object. The host
	/// sets the caches folder and the streaming assets path first.
	/// </summary>
	public static TalroraApp Start()
	{
		KeyChainBinding.Init( MCSystem.CachesDirectoryPath, ClientDefine.KeychainDesKey, ClientDefine.KeychainPreferenceKey );
		SaveDataManager.Load();
		TalroraApp app = Create();
		MCCoroutineObject.ExecCoroutine( app.Boot() );
		return app;
	}

	/// <summary>
	/// Version file; master tables (downloaded when their version changed, else from the cache);
	/// map and gacha bundles; the versions are kept only when all of these succeeded. Then the item
	/// catalogue, the login that fills the game data, and the first scene. A failure shows an
	/// alert whose OK runs Boot again.
	/// </summary>
	IEnumerator Boot()
	{
		bool done = false, error = false;
		VersionManager.DownloadVersionFile( e => { error = e; done = true; } );
		while( !done ) yield return null;
		if( error ) { Retry(); yield break; }
		if( VersionManager.CheckAppVersion() ) { Application.OpenURL( VersionManager.GetStore() ); yield break; }

		List<AbstractDownloader.ResultCode> results = new List<AbstractDownloader.ResultCode>();
		System.Action<AbstractDownloader.ResultCode> didLoad = r => results.Add( r );
		int count = 2;
		if( VersionManager.CheckVersion( VersionType.item ) ) {
			count++;
			ItemTemplateManager.CheckVersionAndDownload( VersionManager, didLoad );
		} else {
			ItemTemplateManager.LoadAll();
		}
		MapAssetManager.CheckVersionAndDownload( VersionManager, didLoad );
		GachaAssetManager.CheckVersionAndDownload( VersionManager, didLoad );
		while( results.Count < count ) yield return null;
		if( results.Exists( r => r != AbstractDownloader.ResultCode.Success ) ) { Retry(); yield break; }
		VersionManager.SaveRemoteVersion();
		VersionManager.LoadLocalVersion();

		MapObjectInfo.Init();
		MapObjectInfo.AddShopList( ItemTemplateManager.Get<tm_shop_info>() );
		MapObjectInfo.AddHouseList( ItemTemplateManager.Get<tm_house_info>() );
		MapObjectInfo.AddObjectList( ItemTemplateManager.Get<tm_object_info>() );
		MapObjectInfo.AddPuzzleList( ItemTemplateManager.Get<tm_puzzle_info>() );
		MapObjectInfo.AddPlanterList( ItemTemplateManager.Get<tm_planter_info>() );
		MapObjectInfo.AddDecorationList( ItemTemplateManager.Get<tm_decoration_info>() );

		ReqLogin login = new ReqLogin();
		login.Connect();
		while( login.IsConnecting ) yield return null;
		if( login.IsError ) { Retry(); yield break; }
		Dictionary<ServerClassCode, IMsgPack> loginResult = login.Response.Result;
		GameDataManager.PlayerInfo = loginResult[ ServerClassCode.roc_player_info ] as roc_player_info;
		GameDataManager.TownInfo = loginResult[ ServerClassCode.roc_town_info ] as roc_town_info;
		GameDataManager.TotalInfo = loginResult[ ServerClassCode.roc_total_info ] as roc_total_info;
		GameDataManager.QuestList = loginResult[ ServerClassCode.roc_quest_list ] as roc_quest_list;
		GameDataManager.FriendList = loginResult[ ServerClassCode.roc_friend_list ] as roc_friend_list;
		GameDataManager.PictureBookList = loginResult[ ServerClassCode.roc_picture_book_list ] as roc_picture_book_list;
		GameDataManager.QuestList.Init();
		GameDataManager.FriendList.Init();
		GameDataManager.PictureBookList.Init();
		MapObjectPutList.Set( loginResult[ ServerClassCode.roc_house_list ] as roc_house_list, loginResult[ ServerClassCode.roc_object_list ] as roc_object_list,
			loginResult[ ServerClassCode.roc_planter_list ] as roc_planter_list, loginResult[ ServerClassCode.roc_puzzle_list ] as roc_puzzle_list,
			loginResult[ ServerClassCode.roc_decoration_list ] as roc_decoration_list );
		TalroraRequestManager.SharedInstance.ResendAsyncQueue();

		if( GameDataManager.QuestList.Update() == roc_quest_list.QuestUpdateState.ExistsMainQuest ) {
			MainQuest.Go( "Scene_GameMain" );
		} else {
			SceneManager.GoToScene( "Scene_GameMain" );
		}
		// Purchases paid but not yet credited come back through StoreKitEventListener.
		while( !StoreKitEventListener.IsCanPayment ) yield return null;
		IABPlugin.queryInventory( new string[0] );
	}

	void Retry()
	{
		PopUpWindowFactory.CreateOkLocalize( "TITLE_001", () => MCCoroutineObject.ExecCoroutine( Boot() ) );
	}
}

/// <summary>
/// Scene changes with a return stack; each change keeps its options in sceneOptions for the next
/// scene to read.
/// </summary>
public class TalroraSceneManager
{
	private Stack<string> returnScenes = new Stack<string>();

	/// <summary>Options of the last change; an empty table when none were given.</summary>
	public Hashtable sceneOptions { private set; get; }

	public TalroraSceneManager()
	{
		sceneOptions = new Hashtable();
	}

	/// <summary>Loads a scene and forgets every scene to return to.</summary>
	public void GoToScene( string scene, Hashtable options = null )
	{
		returnScenes.Clear();
		Load( scene, options );
	}

	/// <summary>Loads a scene; PopScene comes back to the current one.</summary>
	public void PushScene( string scene, Hashtable options )
	{
		returnScenes.Push( Application.loadedLevelName );
		Load( scene, options );
	}

	/// <summary>Goes back to the scene the last PushScene left; throws when nothing was pushed.</summary>
	public void PopScene( Hashtable options = null )
	{
		Load( returnScenes.Pop(), options );
	}

	private void Load( string scene, Hashtable options )
	{
		sceneOptions = options ?? new Hashtable();
		Application.LoadLevel( scene );
	}
}
