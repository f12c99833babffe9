using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talrora;
using Talrora.Net;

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
		UnityHost.Engine.LoadScene( scene );
	}
}
