using System.Collections.Generic;
using System.Collections;
using System;
using Talrora;
using Talrora.Net;
using Talrora.Net.App;
using Talrora.Net.Command.Status;
using UnityEngine;

public class Market : MonoBehaviour
{
	public enum Tab {
		None = -1,
		Special,
		House,
		Decoration,
		Ticket,
		Coin,
		Carpet, // 5
		Planter, // 6
		Beginner,//7
		Max
	}

	const int BEGINNER_OPEN_TOWN_LEVEL = 15;
	/// <summary>
	/// Bits 16 to 23 of a template id select the item category, and each *_PRE constant is one
	/// value of that byte. For example, 0x0012ABCD masks to 0x00120000, which is a building.
	/// </summary>
	const int TEMPLATE_ID_FLAGS_MASK = 0x00FF0000;
	const int TEMPLATE_ID_FLAGS_EXPENDABLES_PRE = 0x00100000;
	const int TEMPLATE_ID_FLAGS_PLANTER_PRE = 0x00110000;
	const int TEMPLATE_ID_FLAGS_BUILDING_PRE = 0x00120000;
	const int TEMPLATE_ID_FLAGS_FLOOR_CLOTHS_PRE = 0x00130000;
	const int RESTRICTION_TIME_DLC = 0;
	const long BEGINNER_PRODUCT_END_TIME = 6L;
	const int UNLOCK_FLAG_FULL_BUILD = 8;

	public static Market instance { get; private set;}
	public static GameObject thmAtlas;
	public GameObject itemPrefab;
	public GameObject coinPrefab;
	public GameObject information00Prefab;
	public GameObject information01Prefab;
	public GameObject information02Prefab;
	public GameObject information03Prefab;
	public GameObject information05Prefab;
	public GameObject information06Prefab;
	public GameObject purchaseItemPrefab;
	public GameObject goCameraButton;
	public UISysFontLabel labelMoney;
	public UISysFontLabel labelTicket;
	public static GameObject[] itemObject;
	public static GameObject informationObject;
	private MapObjectInfo.Item[] itemList;
	static UIPanel listUIPanel;
	static int informationID;
	static float[] listOffset = new float[(int)Tab.Max];
	static Market.Tab localTab = Market.Tab.None;
	static Market.Tab selectTab = Market.Tab.Special;
	static int ticket_ID = 0;
	string Beginner_Shop;
	bool Beginner_flg;

	List<android_shop_info> androidShopInfos;

	GameObject cameraGame = null;
	int centeredObjectId;
	bool bEnableUpdate;

	void Awake() {
		centeredObjectId = 0;
		bEnableUpdate = false;
		instance = this;
	}

	// Use this for initialization
	void Start () {

		TutorialCompletion.topScene = TutorialCompletion.SceneID.Market;
		UpdateTicketLabel();
		cameraGame = GameObject.Find("Camera (Game)");
		// From town level 15 the beginner tab button is hidden, and a pending Beginner selection
		// is redirected to Special.
		if(GameDataManager.TownInfo.level >= BEGINNER_OPEN_TOWN_LEVEL){
			GameObject.Find("ButtonTab18").SetActive(false);
			if(selectTab == Market.Tab.Beginner){
				selectTab = Market.Tab.Special;
			}
			Beginner_flg = false;
		}else{
			GameObject.Find("ButtonTab18").SetActive(true);
			Beginner_flg = true;
		}

		Beginner_Shop = PlayerPrefs.GetString("Beginner_Shop");
		if(Beginner_Shop == null) Beginner_Shop = "0";

		// When opened from a banner, the target tab is chosen before the list is built.
		if( Application.loadedLevelName == "Scene_GameMain" && MainMenuController.instance.bMarketFlg){
			BannerMarket();
		}

		if( Application.loadedLevelName == "Scene_GameMain" ) {
			// Input stays off until WaitAppear finishes. If the atlas load fails, input comes back
			// for a notice whose OK closes the market.
			UICamera.allowInput = false;

			TalroraApp.SharedInstance.MapAssetManager.Load( "Thm_Building_Atlas" + ClientDefine.AssetBundleExtension, 
			(bundle , IsError) => {

				if(IsError || bundle == null) {
					UICamera.allowInput = true;
					PopUpWindowFactory.CreateOkLocalize("MARKET_011", ()=>{
						MainMenuController.ReturnMainMenu();
						Destroy();
					}, false);
					return;
				}

				thmAtlas = (GameObject)Instantiate(bundle);
				thmAtlas.transform.parent = this.transform;

				CreateItemList();

				StartCoroutine( WaitAppear() );
			});

		}
		else {
			goCameraButton.SetActive(false);
			CreateItemList();
			StartCoroutine( WaitAppear() );
			Fade.SharedInstance.In(0.5f);
		}
	}

	/// <summary>
	/// Centring on a requested item and re-enabling input happen two frames after the list is
	/// created.
	/// </summary>
	IEnumerator WaitAppear() {

		yield return null;
		yield return null;

		if( centeredObjectId != 0 ) {
			SetCenter(centeredObjectId);
			centeredObjectId = 0;
		}

		if(cameraGame != null) {
			// The game camera is turned off while the market is open. Destroy turns it back on.
			cameraGame.camera.enabled = false;
			cameraGame.GetComponent<UICamera>().enabled = false;
		}

		UICamera.allowInput = true;
		bEnableUpdate = true;

	}

	void OnDestroy() {
		instance = null;
	}

	public void Destroy() {
		bEnableUpdate = false;
		// Coroutines are stopped before the game camera and touch input are restored, so
		// WaitAppear cannot disable them again afterwards.
		StopAllCoroutines();

		ResetTab();
		
		if(cameraGame != null) {
			cameraGame.camera.enabled = true;
			cameraGame.GetComponent<UICamera>().enabled = true;
		}

		if(TouchWorld.SharedInstance != null) {
			TouchWorld.SharedInstance.IsTouchEnabled = true;
		}

		// Destroy(GameObject) here calls Unity's overload, not this method.
		Destroy(this.gameObject);
	}

	void CreateItemList() {
		if(selectTab == Tab.Ticket) {
			RequestProductIDList(selectTab);
		}
		else if(selectTab == Tab.Coin) {
			CreateCoinList(selectTab);
		}
		else {
			CreateItemList(selectTab);
		}

		ChangeTabImageButton();
	}

	public static void SetTab(Market.Tab t) {
		localTab = selectTab = t;
	}
	
	void SelectTabHouse() {
		if(!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock)) return;
		SoundPlayer.PlaySE(SoundPlayer.SE.Select);
		selectTab = Tab.House;
		if(Application.loadedLevelName != "Scene_GameMain") ReturnGameMainMarket();
	}

	void SelectTabDecoration() {
		if(!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock)) return;
		SoundPlayer.PlaySE(SoundPlayer.SE.Select);
		selectTab = Tab.Decoration;
		if(Application.loadedLevelName != "Scene_GameMain") ReturnGameMainMarket();
	}

	void SelectTabSpecial() {
		if(!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock)) return;
		SoundPlayer.PlaySE(SoundPlayer.SE.Select);
		selectTab = Tab.Special;
		if(Application.loadedLevelName != "Scene_GameMain") ReturnGameMainMarket();
	}

	void _SelectTabTicket() {
		//プレハブから呼ばれた時専用
		SelectTabTicket();
	}
	/// <summary>
	/// Outside Scene_GameMain this does nothing beyond the sound.
	/// </summary>
	public static void SelectTabTicket() {
		if(!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock)) return;
		SoundPlayer.PlaySE(SoundPlayer.SE.Select);
		if(Application.loadedLevelName == "Scene_GameMain") {
			UICamera.allowInput = false;
			// Ticket purchases run in their own scene, pushed after the fade. selectTab is set
			// only after the fade completes.
			Fade.SharedInstance.Out( 0.5f , ()=>{
				if(instance != null){
					instance.bEnableUpdate = false;
				}
				selectTab = Tab.Ticket;
				TalroraApp.SharedInstance.SceneManager.PushScene( "Scene_MarketTicket" , null );
			} );
		}
	}

	void _SelectTabCoin() {
		//プレハブから呼ばれた時専用
		SelectTabCoin();
	}
	public static void SelectTabCoin() {
		if(!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock)) return;
		SoundPlayer.PlaySE(SoundPlayer.SE.Select);
		selectTab = Tab.Coin;
		if(Application.loadedLevelName != "Scene_GameMain") {
			// Outside Scene_GameMain the market scene is popped and reopened in the game scene
			// with the new selectTab.
			if(instance != null) instance.ReturnGameMainMarket();
		}
	}
	
	void SelectTabCarpet() {
		if(!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock)) return;
		SoundPlayer.PlaySE(SoundPlayer.SE.Select);
		selectTab = Tab.Carpet;
		if(Application.loadedLevelName != "Scene_GameMain") ReturnGameMainMarket();
	}
	
	void SelectTabPlanter() {
		if(!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock)) return;
		SoundPlayer.PlaySE(SoundPlayer.SE.Select);
		selectTab = Tab.Planter;
		if(Application.loadedLevelName != "Scene_GameMain") ReturnGameMainMarket();
	}
	
	void SelectTabBeginner() {
		if(!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock)) return;
		SoundPlayer.PlaySE(SoundPlayer.SE.Select);
		selectTab = Tab.Beginner;
		if(Application.loadedLevelName != "Scene_GameMain") ReturnGameMainMarket();
	}

	void ReturnGameMainMarket() {
		UICamera.allowInput = false;
		bEnableUpdate = false;
		Fade.SharedInstance.Out( 0.5f , ()=>{
			Hashtable option = new Hashtable();
			// GoMarketNormal tells the main menu to reopen the market once the scene is popped.
			option[MainMenuController.SceneOptionKey] = MainMenuController.SceneOption.GoMarketNormal;
			TalroraApp.SharedInstance.SceneManager.PopScene(option);
		} );
	}

	void ChangeTabImageButton() {
		UIImageButton imageButton;
		UISprite sprite;

		imageButton = transform.Find("ButtonTab00").GetComponent<UIImageButton>();
		imageButton.normalSprite = selectTab == Tab.House ? "05bt02b" : "05bt02";

		imageButton = transform.Find("ButtonTab02").GetComponent<UIImageButton>();
		imageButton.normalSprite = selectTab == Tab.Decoration ? "05bt03b" : "05bt03";

		imageButton = transform.Find("ButtonTab10").GetComponent<UIImageButton>();
		imageButton.normalSprite = selectTab == Tab.Special ? "05bt01b" : "05bt01";

		imageButton = transform.Find("ButtonTab04").GetComponent<UIImageButton>();
		imageButton.normalSprite = selectTab == Tab.Carpet ? "05bt05b" : "05bt05";
		
		imageButton = transform.Find("ButtonTab08").GetComponent<UIImageButton>();
		imageButton.normalSprite = selectTab == Tab.Planter ? "05bt04b" : "05bt04";

		if(Beginner_flg == true){
			imageButton = GameObject.Find("ButtonTab18").GetComponent<UIImageButton>();
			imageButton.normalSprite = selectTab == Tab.Beginner ? "market_clover_B" : "market_clover";
		}

		sprite = transform.Find("ButtonTab00/Background").GetComponent<UISprite>();
		sprite.spriteName = selectTab == Tab.House ? "05bt02b" : "05bt02";
		sprite.MakePixelPerfect();

		sprite = transform.Find("ButtonTab02/Background").GetComponent<UISprite>();
		sprite.spriteName = selectTab == Tab.Decoration ? "05bt03b" : "05bt03";
		sprite.MakePixelPerfect();

		sprite = transform.Find("ButtonTab10/Background").GetComponent<UISprite>();
		sprite.spriteName = selectTab == Tab.Special ? "05bt01b" : "05bt01";
		sprite.MakePixelPerfect();

		sprite = transform.Find("ButtonTab04/Background").GetComponent<UISprite>();
		sprite.spriteName = selectTab == Tab.Carpet ? "05bt05b" : "05bt05";
		sprite.MakePixelPerfect();

		sprite = transform.Find("ButtonTab08/Background").GetComponent<UISprite>();
		sprite.spriteName = selectTab == Tab.Planter ? "05bt04b" : "05bt04";
		sprite.MakePixelPerfect();

		if(Beginner_flg == true){
			sprite = GameObject.Find("ButtonTab18/Background").GetComponent<UISprite>();
			sprite.spriteName = selectTab == Tab.Beginner ? "market_clover_B" : "market_clover";
			sprite.MakePixelPerfect();
		}
	}

	void LateUpdate() {
		if(!bEnableUpdate) return;

		// localTab records which tab the list was built for, and selectTab records what was asked
		// for. Any mismatch rebuilds the list once, because each builder sets localTab on entry.
		if(localTab != selectTab) {
			CreateItemList();
		}

		if(selectTab == Tab.Coin) {
			int newId = GetCenterObject().GetComponent<MarketItemCoin>().itemID;
			// Information is rewritten only when the centred item changes. No sound plays when
			// informationID is 0, the value right after a list rebuild.
			if(informationID != newId) {
				if(informationID != 0) SoundPlayer.PlaySE(SoundPlayer.SE.Select);
				informationID = newId;
				ReinformationCoin(informationID);
			}
		}
		else if(selectTab == Tab.Ticket) {
			GameObject obj = GetCenterObject();
			if(obj) {
				MarketItemPurchase item = obj.GetComponent<MarketItemPurchase>();
				if(item) {
					int newId = item.ID;
					if(informationID != newId) {
						if(informationID != 0) SoundPlayer.PlaySE(SoundPlayer.SE.Select);
						informationID = newId;
						ReinformationPurchase(item);
					}
				}
			}
		}
		else {
			GameObject obj = GetCenterObject();
			if(obj != null) {
				int newId = obj.GetComponent<MarketItem>().itemID;
				if(informationID != newId) {
					if(informationID != 0) SoundPlayer.PlaySE(SoundPlayer.SE.Select);
					informationID = newId;
					Reinformation(informationID);
				}
			}
		}

		if(listUIPanel != null) {
			// The scroll position is saved per tab, so coming back to a tab restores where it was
			// left. listOffset has one slot per tab value from 0 to 7.
			listOffset[(int)localTab] = -listUIPanel.clipRange.x;
		}
	}

	void Reinformation(int itemID) {
		MapObjectInfo.Item item = MapObjectInfo.GetItemFromID(itemID);
		if(item == null) return;
		
		RewriteInformation("Label/LabelTime", InformationTimerToString(item.BuildTime));
		RewriteInformation("Label/LabelXP", InformationValueToString(item.BuildXP));
		RewriteInformation("Label/LabelBonusMoney", InformationValueToString(item.get_money) );
		RewriteInformation("Label/LabelBonusTime", InformationTimerToString(item.get_time) );
		RewriteInformation("Label/LabelBonusXP", InformationValueToString(item.get_exp) );
		RewriteInformation("Label/Label_itemname", Localization.instance.Get("ITEM_NAME_" + item.ID.ToString("X8")));
		string text = Localization.instance.Get ("ITEM_TEXT_" + item.ID.ToString ("X8"));
		// A localized text of "-" marks an item with no description, so the label is cleared.
		if (text == "-") {
			RewriteInformation("Label/LabelInfo", string.Empty);
		} else {
			RewriteInformation("Label/LabelInfo", text);
		}

		Transform t = informationObject.transform.Find("Label/Label_number");
		if(t) {
			UISysFontLabel label = t.GetComponent<UISysFontLabel>();
			label.Text = InformationLimitNumber(item);
			// Items carrying the full-build unlock flag show their count in red. All other items
			// use the normal brown text.
			if((GetCenterObject().GetComponent<MarketItem>().unlockFlag & UNLOCK_FLAG_FULL_BUILD) != 0){
				label.color = new Color(1f, 0f, 0f, 1f);
			}else{
				label.color = new Color(50f / 255, 40f / 255, 20f / 255, 1f);
			}
		}
	}

	void ReinformationCoin(int itemID) {
		RewriteInformation("Label_itemname", Localization.instance.Get("ITEM_NAME_" + itemID.ToString("X8")));
	}

	void ReinformationPurchase(MarketItemPurchase item) {
		RewriteInformation("Label_itemname", item.Title);
		RewriteInformation("LabelInfo", Localization.instance.Get (item.IsRewardItem ? "MARKET_019" : "MARKET_003"));
		RewriteInformation("LabelInfo2", Localization.instance.Get (item.IsRewardItem ? "MARKET_018" : "MARKET_002"));
	}

	void RewriteInformation(string name , string text) {
		Transform t = informationObject.transform.Find(name);
		if(!t) return;
		
		UISysFontLabel label = t.GetComponent<UISysFontLabel>();
		label.Text = text;
	}
	
	public static string InformationValueToString(int value) {
		// A zero value is shown as a dash placeholder rather than "0".
		if(value == 0) return "--------";
		
		return string.Empty + value;
	}
	
	public static string InformationTimerToString(int value) {
		if(value == 0) return "--------";
		
		// A value is split into hours, minutes and seconds, and zero parts are omitted. For
		// example, 3725 gives "01H02M05S" and 3600 gives "01H".
		int H = value/60/60;
		int M = (value/60)%60;
		int S = value%60;
		string text = string.Empty;
		if(H != 0) text = text + H.ToString("D2") + "H";
		if(M != 0) text = text + M.ToString("D2") + "M";
		if(S != 0) text = text + S.ToString("D2") + "S";
		
		return text;
	}
	
	public static string InformationLimitNumber(MapObjectInfo.Item info) {
		// A set_max of 999 means no limit is shown. Otherwise the build count is clamped to the
		// maximum, so 7 built with a maximum of 5 shows "5/5".
		if(info.set_max == 999) return string.Empty;
		int num = Math.Min(MapObjectPutList.GetItemBuildCount(info.ID) , info.set_max);
		return "" + num + "/" + info.set_max;
	}

	/// <summary>
	/// This returns the tile whose world x is closest to 0, the screen centre. On a tie, the later
	/// tile in the array wins, and an empty array returns null.
	/// </summary>
	GameObject GetCenterObject() {
		if(itemObject == null) return null;
		
		GameObject ret = null;
		for(int i = 0 ; i < itemObject.Length ; ++i) {
			if((ret != null) && Mathf.Abs(itemObject[i].transform.position.x) > Mathf.Abs(ret.transform.position.x)) continue;
			ret = itemObject[i];
		}

		return ret;
	}

	public static GameObject GetItemObjectFromID(int itemID) {
		if(itemObject == null) return null;

		for(int i = 0 ; i < itemObject.Length ; ++i) {
			if(itemObject[i].GetComponent<MarketItem>().itemID != itemID) continue;
			return itemObject[i];
		}
		
		return null;
	}

	void RemoveItemList() {	//全削除
		if(itemObject == null) return;
		
		for(int i = 0 ; i < itemObject.Length ; ++i) {
			Destroy(itemObject[i]);
		}
	}

	void CreateItemList(Tab tab) {
		localTab = tab;
		tm_npc_shop_list itemList = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_npc_shop_list>();
		List<tm_npc_shop_list_list> itemShopList = new List<tm_npc_shop_list_list>();
		for(int i = 0 ; i < itemList.items.Length ; ++i) {
			tm_npc_shop_list_list data = itemList.items[i];
			if(data.draw_flag == 0) continue;
			if(data.IsOpen() == false) continue;
			if(GameDataManager.TownInfo.level >= BEGINNER_OPEN_TOWN_LEVEL){
				// shop_tag digit 9 in the ones place marks beginner items, which are hidden once
				// the town reaches level 15.
				if(data.shop_tag % 10 == 9) continue;
			}

			if(tab == Tab.House) {
				if((data.item_template_id & TEMPLATE_ID_FLAGS_MASK) != TEMPLATE_ID_FLAGS_BUILDING_PRE) continue;
			}
			else if(tab == Tab.Decoration) {
				if((data.item_template_id & TEMPLATE_ID_FLAGS_MASK) != TEMPLATE_ID_FLAGS_EXPENDABLES_PRE) continue;
				// Expendables flagged as special belong to the Special tab and are kept out of
				// Decoration.
				if((data.item_template_id & TEMPLATE_ID_FLAGS_MASK) == TEMPLATE_ID_FLAGS_EXPENDABLES_PRE && data.IsSpecial()) continue;
			}
			else if(tab == Tab.Special) {
				if(data.IsSpecial() == false) continue;
			}
			else if(tab == Tab.Carpet) {
				if((data.item_template_id & TEMPLATE_ID_FLAGS_MASK) != TEMPLATE_ID_FLAGS_FLOOR_CLOTHS_PRE) continue;
			}
			else if(tab == Tab.Planter) {
				if((data.item_template_id & TEMPLATE_ID_FLAGS_MASK) != TEMPLATE_ID_FLAGS_PLANTER_PRE) continue;
			}
			else if(tab == Tab.Beginner) {
				if(data.shop_tag % 10 != 9) continue;
			}
			else {
				continue;
			}

			itemShopList.Add(data);
		}
		// Lower view_priority values come first. The comparator subtracts the two priorities, so
		// those values must stay small enough not to overflow.
		itemShopList.Sort( (a,b) => a.view_priority - b.view_priority );

		RemoveItemList();
		itemObject = new GameObject[itemShopList.Count];
		GameObject grid = transform.Find("MoveList/Panel/Grid").gameObject;
		for(int i = 0 ; i < itemShopList.Count ; ++i) {
			tm_npc_shop_list_list shopInfo = itemShopList[i];

			GameObject obj = Instantiate(itemPrefab) as GameObject;
			obj.transform.parent = grid.transform;
			// Tiles are spaced 240 units apart. Centring a tile means moving the panel by the
			// negative of its local x.
			obj.transform.localPosition = new Vector3(i * 240 , 0, 0);
			MarketItem marketItem = obj.GetComponent<MarketItem>();
			marketItem.Init(shopInfo);

			itemObject[i] = obj;

			// The banner's item is matched by its template id in 8-digit hex. Its position becomes
			// the saved offset for this tab, and the flag is cleared so it is applied only once.
			if(MainMenuController.instance.bMarketFlg && itemShopList[i].item_template_id.ToString("X8") == MainMenuController.instance.bannerItemID){
				listOffset[(int)localTab] = -obj.transform.localPosition.x;
				MainMenuController.instance.bMarketFlg = false;
			}
		}
		ResetScroll();
		
		// An empty beginner tab shows a notice and then switches back to Special.
		if(itemShopList.Count <= 0 && tab == Tab.Beginner){
			PopUpWindowFactory.CreateOkLocalize("MARKET_011" , ()=>{
				SelectTabSpecial();
			},
			false);
		}

		//infomation
		SetSuitableInfoObj(tab);
		ResetInformationID();

		GameObject list = transform.Find("MoveList/Panel").gameObject;
		listUIPanel = list.GetComponent<UIPanel>();
		UIDraggablePanel draggablePanel = list.GetComponent<UIDraggablePanel>();
		// The saved offset is applied relative to the position that ResetScroll has just zeroed.
		draggablePanel.MoveRelative(new Vector3(listOffset[(int)tab], 0, 0));
		draggablePanel.onDragFinished();
	}

	void CreateCoinList(Tab tab) {
		localTab = tab;
		tm_change_money_list itemList = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_change_money_list>();
		List<tm_change_money_list_list> itemShopList = new List<tm_change_money_list_list>();
		for(int i = 0 ; i < itemList.items.Length ; ++i) {
			tm_change_money_list_list data = itemList.items[i];
			if(data.draw_flag == 0) continue;

			itemShopList.Add(data);
		}
		itemShopList.Sort( (a,b) => a.view_priority - b.view_priority );

		RemoveItemList();
		itemObject = new GameObject[itemShopList.Count];
		GameObject grid = transform.Find("MoveList/Panel/Grid").gameObject;
		for(int i = 0 ; i < itemShopList.Count ; ++i) {
			tm_change_money_list_list shopInfo = itemShopList[i];
			
			GameObject obj = Instantiate(coinPrefab) as GameObject;
			obj.transform.parent = grid.transform;
			obj.transform.localPosition = new Vector3(i * 240 , 0, 0);
			MarketItemCoin marketItem = obj.GetComponent<MarketItemCoin>();
			marketItem.Init(shopInfo);
			
			itemObject[i] = obj;
		}
		ResetScroll();

		//infomation
		SetSuitableInfoObj(tab);
		ResetInformationID();

		GameObject list = transform.Find("MoveList/Panel").gameObject;
		listUIPanel = list.GetComponent<UIPanel>();
		UIDraggablePanel draggablePanel = list.GetComponent<UIDraggablePanel>();
		draggablePanel.MoveRelative(new Vector3(listOffset[(int)tab], 0, 0));
		draggablePanel.onDragFinished();
	}

	void RequestProductIDList(Tab tab) {
		localTab = tab;

		DestroyInformationObject();
		RemoveItemList();

		// The old list and info panel are already gone at this point, so when payment is
		// unavailable the ticket tab stays empty apart from the popup.
		if(!StoreKitEventListener.IsCanPayment) {
			PopUpWindowFactory.CreateOkLocalize("MARKET_007", null, false);
			return;
		}

		StartCoroutine(RequestPurchaseItemInfo());
	}

	IEnumerator RequestPurchaseItemInfo() {
		UICamera.allowInput = false;
		SystematicLoading.Create();

		// Asset caches are cleared and a collection is forced before the store query. The loading
		// overlay and the input lock stay on until DidRequestPurchase runs.
		yield return StartCoroutine(ReleaseResources());

		ReqGetAndroidShopList req = TalroraNetCommand.GetAndroidShopList.ToRequest() as ReqGetAndroidShopList;
		req.Connect(null);

		while(req.IsConnecting) yield return null;
		if(req.IsError) {
			// Every exit path of the purchase request ends in DidRequestPurchase, which removes
			// the overlay and unlocks input.
			DidRequestPurchase();
			yield break;
		}

		androidShopInfos = new List<android_shop_info>();
		android_shop_info[] res = (req.Response.Result[ServerClassCode.roc_android_shop_list] as roc_android_shop_list).roc_android_shop_info;

		//ロックDLCお知らせ機能
		foreach(android_shop_info adinfo in res){
			if(adinfo.end_time == 6L && !PlayerPrefs.HasKey( adinfo.product_id )){
				// Each product with end_time 6 is flagged with 1 the first time it is seen. A
				// stored 0 for a product id hides it in the loop below, and this step never
				// overwrites an existing key.
				PlayerPrefs.SetInt( adinfo.product_id, 1 );
				PlayerPrefs.Save();
			}
		}

		foreach(var i in res) {

			if( i.product_id.Contains( "android.test" ) ) continue;

			// Once the beginner tab is closed (town level 15 or more), products whose end_time
			// equals BEGINNER_PRODUCT_END_TIME are left out of the ticket list.
			if(!Beginner_flg && i.end_time == BEGINNER_PRODUCT_END_TIME) continue;

			//ロックDLCお知らせ機能
			if(PlayerPrefs.HasKey( i.product_id ) && PlayerPrefs.GetInt( i.product_id ) == 0 ){
				continue;
			}
			androidShopInfos.Add(i);
		}
		
		RequestSkuDetails( androidShopInfos );
	}

	void RequestSkuDetails( List<android_shop_info> list ) {
		RegistQueryDetailsEvents();

		List<string> array = new List<string>();
		foreach(var info in list) {
			array.Add( info.product_id );
		}

		IABPlugin.queryDetails( array.ToArray() );
	}

	void RegistQueryDetailsEvents() {
		IABReceiver.queryDetailsSucceededEvent += queryDetailsSucceededEvent;
		IABReceiver.queryDetailsFailedEvent += queryDetailsFailedEvent;
    }

	void UnregistQueryDetailsEvents() {
		IABReceiver.queryDetailsSucceededEvent -= queryDetailsSucceededEvent;
		IABReceiver.queryDetailsFailedEvent -= queryDetailsFailedEvent;
    }
	void queryDetailsSucceededEvent( IabSkuDetails[] details ) {
		// The handlers are removed before any work is done, so each queryDetails call is answered
		// once. A second query registers them again.
		UnregistQueryDetailsEvents();

		CreatePurchaseItemList( details );
	}

	void queryDetailsFailedEvent( IabResult result ) {
		// Loading and input must be restored here as well, or the screen stays blocked after a
		// failed query.
		UnregistQueryDetailsEvents();
		
		DidRequestPurchase();
		PopUpWindowFactory.CreateOkLocalize("MARKET_011", null, false);
	}

	void CreatePurchaseItemList( IabSkuDetails[] details ) {
		if(androidShopInfos == null || androidShopInfos.Count <= 0) {
			DidRequestPurchase();
			PopUpWindowFactory.CreateOkLocalize("MARKET_011", null, false);
			return;
		}

		GameObject grid = transform.Find("MoveList/Panel/Grid").gameObject;
		int i = 0;


		if(GameDataManager.PlayerInfo.reward_flag != 0) {
			if(TapjoyPlugin.IsEnable && ClientDefine.IsUseTapjoy ||  NCLanguageHelper.GetCurrentLanguage() == NCLanguage.Japanese) {

				// The reward entry takes slot 0, so the array needs one extra element and store
				// products start at index 1. For example, 3 products give 4 objects at x = 0, 240,
				// 480 and 720.
				itemObject = new GameObject[ androidShopInfos.Count+1 ];
				GameObject obj = Instantiate( purchaseItemPrefab ) as GameObject;
				obj.transform.parent = grid.transform;
				obj.transform.localPosition = new Vector3(i * 240, 0, 0);
				MarketItemPurchase item = obj.GetComponent<MarketItemPurchase>();
				item.InitRewardItem();
				// i is advanced here so that the store items placed below follow the reward entry
				// without overlapping it.
				itemObject[ i++ ] = obj;
				
			} else {
				itemObject = new GameObject[ androidShopInfos.Count ];
			}
		} else {
			itemObject = new GameObject[ androidShopInfos.Count ];
		}

		foreach(var info in androidShopInfos) {
			GameObject obj = Instantiate( purchaseItemPrefab ) as GameObject;
			obj.transform.parent = grid.transform;
			obj.transform.localPosition = new Vector3(i * 240, 0, 0);
			MarketItemPurchase item = obj.GetComponent<MarketItemPurchase>();
			IabSkuDetails detail = null;
			// Details are matched to products by SKU. A product with no matching detail still gets
			// a tile, and Init receives a null detail for it.
			foreach(var det in details) {


				if(info.product_id == det.Sku){
					detail = det; break;
				}
			}
			
			if(item != null) {
				item.Init( info , detail );
			}
			
			itemObject[ i++ ] = obj;
		}
		ResetScroll();
		ResetInformationID();
		SetSuitableInfoObj( localTab );

		DidRequestPurchase();
	}

	IEnumerator ReleaseResources() {
		yield return StartCoroutine( TalroraApp.SharedInstance.CharaAssetManager.ClearCacheAll( null ) );
		yield return StartCoroutine( TalroraApp.SharedInstance.MapAssetManager.ClearCacheAll( null ) );
		yield return StartCoroutine( TalroraApp.SharedInstance.GachaAssetManager.ClearCacheAll( null ) );
		System.GC.Collect();
	}

	void DidRequestPurchase() {
		SystematicLoading.Destroy();
		UICamera.allowInput = true; 
	}
	
	public void UpdatePurchaseState() {
		// Only the ticket tab holds purchase items. Any other tab's objects lack the
		// MarketItemPurchase component.
		if(selectTab != Tab.Ticket) return;
		foreach(var obj in itemObject) {
			MarketItemPurchase item = obj.GetComponent<MarketItemPurchase>();
			if(item != null) {
				item.UpdatePurchaseState();
			}
		}
	}

	void ResetInformationID() {
		informationID = 0;
	}

	void ResetScroll() {
		GameObject list = transform.Find("MoveList/Panel").gameObject;
		// The panel position and clip range are reset together so the list starts at the first
		// tile. Any saved offset is applied after this.
		list.transform.localPosition = new Vector3(0, 0, -2);
		list.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, MCCameraResizer2D.ScreenSize.x, 0);
	}

	void DestroyInformationObject() {
		if(informationObject != null) {
			Destroy(informationObject);
		}
	}

	void SetSuitableInfoObj(Tab tab) {
		DestroyInformationObject();

		if(tab == Tab.House || tab == Tab.Special) {
			informationObject = Instantiate(information00Prefab) as GameObject;
			informationObject.transform.parent = transform.Find("Information");
			informationObject.transform.localPosition = Vector3.zero;
		}
		else if(tab == Tab.Decoration) {
			informationObject = Instantiate(information01Prefab) as GameObject;
			informationObject.transform.parent = transform.Find("Information");
			informationObject.transform.localPosition = Vector3.zero;
		}
		else if(tab == Tab.Ticket) {
			informationObject = Instantiate(information02Prefab) as GameObject;
			informationObject.transform.parent = transform.Find("Information");
			informationObject.transform.localPosition = Vector3.zero;
		}
		else if(tab == Tab.Coin) {
			informationObject = Instantiate(information03Prefab) as GameObject;
			informationObject.transform.parent = transform.Find("Information");
			informationObject.transform.localPosition = Vector3.zero;
		}
		else if(tab == Tab.Carpet) {
			informationObject = Instantiate(information05Prefab) as GameObject;
			informationObject.transform.parent = transform.Find("Information");
			informationObject.transform.localPosition = Vector3.zero;
		}
		else if(tab == Tab.Planter) {
			informationObject = Instantiate(information06Prefab) as GameObject;
			informationObject.transform.parent = transform.Find("Information");
			informationObject.transform.localPosition = Vector3.zero;
		}
		else if(tab == Tab.Beginner) {
			informationObject = Instantiate(information06Prefab) as GameObject;
			informationObject.transform.parent = transform.Find("Information");
			informationObject.transform.localPosition = Vector3.zero;
		}
	}

	void ButtonReturn() {
		if(!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock)) return;
		if(Application.loadedLevelName == "Scene_GameMain") {
			SoundPlayer.PlaySE(SoundPlayer.SE.Return1);
			MainMenuController.ReturnMainMenu();
			Destroy();
		}
		else {
			UICamera.allowInput = false;
			Fade.SharedInstance.Out( 0.5f , ()=>{
				bEnableUpdate = false;
				
				ResetTab();
				
				TalroraApp.SharedInstance.SceneManager.PopScene();
			} );
		}
	}

	void ButtonGoToTitle() {
		if(!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock)) return;
		SoundPlayer.PlaySE(SoundPlayer.SE.Decide);
		UICamera.allowInput = false;
		
		SaveDataManager.Save();
		TalroraRequestManager.SharedInstance.StopRequest();
		// The async queue is saved before it is cleared, and saving is then disabled so the title
		// scene starts without pending requests.
		TalroraRequestManager.SharedInstance.SaveAsyncQueue();
		TalroraRequestManager.SharedInstance.ClearAsyncQueue();
		TalroraRequestManager.SharedInstance.IsAsyncQueueSavable = false;
		Fade.SharedInstance.Out(0.5f, delegate() {
			bEnableUpdate = false;
			
			ResetTab();

			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Title");
		});
	}

	void ResetTab() {
		// Only the ticket tab is reset, to Special, so the next opening does not start a store
		// query. Any other tab is remembered.
		if(localTab == Market.Tab.Ticket){
			localTab = Tab.None;
			selectTab = Market.Tab.Special;
		}
	}

	public void UpdateTicketLabel() {
		labelMoney.Text = GameDataManager.PlayerInfo.money.ToString();
		labelTicket.Text = GameDataManager.PlayerInfo.total_ticket.ToString();
	}

	void OnClickCamera() {
		if(TutorialCompletion.PlayFlag()) {
			return;
		}

		if(MainMenuController.instance == null) {
			return;
		}

		SoundPlayer.PlaySE(SoundPlayer.SE.Decide);

		MainMenuController.instance.GoPhotoMode();

		Destroy();
	}

	void OnClickLoginStamp() {
		if(TutorialCompletion.PlayFlag()) {
			return;
		}

		SoundPlayer.PlaySE(SoundPlayer.SE.Decide);
		
		UICamera.allowInput = false;
		Fade.SharedInstance.Out(0.5f, delegate() {
			TalroraApp.SharedInstance.SceneManager.PushScene("Scene_LoginStamp" , null);
		});
	}

	public void SetCenterObjectId( int item_id ) {
		centeredObjectId = item_id;
	}

	void SetCenter(int item_id) {

	if(itemObject == null) return;
		
		foreach(var obj in itemObject){
			MarketItem item = obj.GetComponent<MarketItem>();
			if(item == null) continue;
			// Items are matched by template id. The list moves so that tile lands at the centre.
			if(item.shopInfo.item_template_id != item_id) continue;
			
			GameObject list = transform.Find("MoveList/Panel").gameObject;
			listUIPanel = list.GetComponent<UIPanel>();
			UIDraggablePanel draggablePanel = list.GetComponent<UIDraggablePanel>();
			draggablePanel.MoveRelative(new Vector3(-obj.transform.localPosition.x, 0, 0));
			draggablePanel.onDragFinished();
			
			return;
		}
		return;
	}

	public void ReceiveTicketID(int ID) {
		ticket_ID = ID;
	}
	
	/// <summary>
	/// The ticket id is static, so it survives scene changes between market instances.
	/// </summary>
	public int SendTicketID() {
		return ticket_ID;
	}

	public void BannerMarket()
    {
		tm_npc_shop_list itemList = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_npc_shop_list>();
		for(int i = 0 ; i < itemList.items.Length ; ++i) {
			tm_npc_shop_list_list data = itemList.items[i];
			if(data.item_template_id.ToString("X8") == MainMenuController.instance.bannerItemID){
				// The tens digit of shop_tag must match RESTRICTION_TIME_DLC, or the banner simply
				// opens Special. The ones digit picks the page, and 9 means beginner.
				if(data.shop_tag/10 != RESTRICTION_TIME_DLC){
					selectTab = Market.Tab.Special;
					return;
				}
				int pageNum = data.shop_tag%10;
				if(pageNum == 9){
					// A beginner banner falls back to Special when the beginner tab is hidden.
					if(GameDataManager.TownInfo.level >= BEGINNER_OPEN_TOWN_LEVEL){
						selectTab = Market.Tab.Special;
						break;
					}
					selectTab = Market.Tab.Beginner;
					break;
				}
				if((data.item_template_id & TEMPLATE_ID_FLAGS_MASK) == TEMPLATE_ID_FLAGS_BUILDING_PRE){
					selectTab = Market.Tab.House;
					break;
				}else 
				if((data.item_template_id & TEMPLATE_ID_FLAGS_MASK) == TEMPLATE_ID_FLAGS_EXPENDABLES_PRE){
					selectTab = Market.Tab.Decoration;
					break;
				}else 
				if((data.item_template_id & TEMPLATE_ID_FLAGS_MASK) == TEMPLATE_ID_FLAGS_FLOOR_CLOTHS_PRE){
					selectTab = Market.Tab.Carpet;
					break;
				}else 
				if((data.item_template_id & TEMPLATE_ID_FLAGS_MASK) == TEMPLATE_ID_FLAGS_PLANTER_PRE){
					selectTab = Market.Tab.Planter;
					break;
				}else{
					selectTab = Market.Tab.Special;
					break;
				}
			}
		}
    }
}
