using UnityEngine;

/// <summary>
/// Main menu of Scene_GameMain (on "Menus"): opens the market over the town and switches to
/// photo and placement modes.
/// </summary>
public class MainMenuController : MonoBehaviour
{
	/// <summary>Scene option key telling the menu what to open when its scene starts.</summary>
	public const string SceneOptionKey = "MainMenu";
	public enum SceneOption
	{
		GoMarketNormal,
	}
	public enum Mode
	{
		Menu,
		Market,
		Photo,
		Put,
	}

	public static MainMenuController instance { private set; get; }
	public GameObject marketPrefab;
	/// <summary>Set with bannerItemID when a banner opens the market; the market clears it.</summary>
	public bool bMarketFlg;
	/// <summary>Template id of the banner's item as eight upper-case hex digits.</summary>
	public string bannerItemID;
	public Mode mode { private set; get; }

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if( instance == this ) instance = null;
	}

	void Start() {
		if( Fade.SharedInstance != null ) Fade.SharedInstance.In( 0.5f );
		UICamera.allowInput = true;
		// Market pops its own scene with GoMarketNormal to be shown again here.
		object option = TalroraApp.SharedInstance.SceneManager.sceneOptions[ SceneOptionKey ];
		if( option != null && (SceneOption)option == SceneOption.GoMarketNormal ) OpenMarket();
	}

	void OnClickMarket() {
		if( !TutorialCompletion.UnlockButton( TutorialCompletion.ButtonID.Lock ) ) return;
		if( Market.instance != null ) return;
		SoundPlayer.PlaySE( SoundPlayer.SE.Decide );
		OpenMarket();
	}

	/// <summary>A banner's tap: opens the market as OnClickMarket does, on the tab of the banner's item (template id as eight upper-case hex digits), centred on it.</summary>
	public void OnClickBanner( string itemID ) {
		bMarketFlg = true;
		bannerItemID = itemID;
		OnClickMarket();
	}

	/// <summary>Town touches stay off until Market.Destroy turns them back on.</summary>
	void OpenMarket() {
		GameObject market = Instantiate( marketPrefab ) as GameObject;
		market.transform.parent = transform;
		if( TouchWorld.SharedInstance != null ) TouchWorld.SharedInstance.IsTouchEnabled = false;
		mode = Mode.Market;
	}

	public static void ReturnMainMenu() {
		if( instance != null ) instance.mode = Mode.Menu;
	}

	public void GoPhotoMode() {
		mode = Mode.Photo;
	}

	/// <summary>Placement mode for a placed item, or with null for PutMenuController's item.</summary>
	public void GoPutMenu( MapObjectPutList.Item item ) {
		if( item != null ) PutMenuController.SetPutItemID( item.templateId );
		mode = Mode.Put;
	}
}
