/*
 * Drives one shop entry in the market list. Init takes a shop row and looks up the item master
 * data. It fills in the thumbnail, new badge, lock overlays and price. It also builds unlockFlag
 * from the unlock trigger, the player's coins and tickets, and the count already placed.
 * SelectItem reads those bits to choose a refusal, a prompt to buy more currency, or a hand-off to
 * the placement menu. LateUpdate shrinks the entry as it moves away from x = 0.
 */
using UnityEngine;

public class MarketItem : MonoBehaviour
{
	/// <summary>
	/// アイテムマスター情報
	/// </summary>
	public MapObjectInfo.Item itemInfo;

	/// <summary>
	/// 販売されている商品情報
	/// </summary>
	public Talrora.Net.tm_npc_shop_list_list shopInfo;

	/// <summary>
	/// アイテムID
	/// </summary>
	public int itemID;

	/// <summary>
	/// Bits read by SelectItem: 1 means locked by an unlock trigger, 2 too few coins, 4 too few
	/// tickets, 8 placement limit reached; bit 1 is assigned, the rest are OR-ed in.
	/// </summary>
	public int unlockFlag;

	/// <summary>
	/// ミニ情報ボードを表示するメニューコントローラー
	/// </summary>
	public static MainMenuController menu;

	void Awake() {
		// Static, so every entry shares one reference, re-found by each instance's Awake.
		menu = GameObject.Find ("Menus").GetComponent<MainMenuController>();
	}

	public void Init(Talrora.Net.tm_npc_shop_list_list _shopInfo)
	{
		shopInfo = _shopInfo;
		itemID = shopInfo.item_template_id;
		itemInfo = MapObjectInfo.GetItemFromID (itemID);

		// アイテムアイコンのセット
		UISprite thInfo = transform.Find( "Root/thumbnail" ).GetComponent<UISprite>();
		thInfo.atlas = Market.thmAtlas.GetComponent<UIAtlas>();
		// The sprite name is the ID as eight upper-case hex digits plus _th, e.g. ID 255 gives
		// 000000FF_th.
		thInfo.spriteName = itemID.ToString("X8")+"_th";
		thInfo.MakePixelPerfect ();
		GameObjectUtil.FixThumbnailAtlasScale( thInfo.transform );

		// NEWアイコンの表示
		if( shopInfo.new_arrived==0 ){
			transform.Find ("Root/New").gameObject.SetActive (false);
			transform.Find ("Root/New2").gameObject.SetActive (false);
		}else if( shopInfo.new_arrived==1 ){
			transform.Find ("Root/New").gameObject.SetActive (true);
			transform.Find ("Root/New2").gameObject.SetActive (false);
		}else{
			transform.Find ("Root/New").gameObject.SetActive (false);
			transform.Find ("Root/New2").gameObject.SetActive (true);
		}

		// 解放
		UISysFontLabel itemNum;
		Talrora.Net.tm_unlock_trigger_info template = TalroraApp.SharedInstance.ItemTemplateManager.Get<Talrora.Net.tm_unlock_trigger_info>();
		Talrora.Net.tm_unlock_trigger_info_list unlockInfo = template.GetFromID( itemID );
		// No trigger entry, or a trigger already met, hides the lock overlay. Otherwise the
		// overlay stays visible and bit 1 is set. Only for unlock_type 0 does the label show
		// unlock_value through the MARKET_006 format.
		if( unlockInfo==null ){
			transform.Find ("Root/Unlock").gameObject.SetActive (false);
		}else{
			if (unlockInfo.Unlock ()) {
				transform.Find ("Root/Unlock").gameObject.SetActive (false);
			} else {
				itemNum = transform.Find ("Root/Unlock/Level").GetComponent<UISysFontLabel> ();

				if (unlockInfo.unlock_type == 0) {
					itemNum.Text = string.Format (Localization.instance.Get ("MARKET_006"), unlockInfo.unlock_value);
				}
				unlockFlag = 1;
			}
		}

		Debug.Log (itemInfo.ID+"!?!?!?!?!?!?!?!?!?!?!?!?!?!?!?!");
		if( Talrora.GameDataManager.PlayerInfo.money < itemInfo.CoinPrice )
		{
			unlockFlag |= 0x2;
		}
		if( Talrora.GameDataManager.PlayerInfo.total_ticket < itemInfo.PayPrice )
		{
			unlockFlag |= 0x4;
		}
		// 1種類のみの為に使用しておく
		if( itemInfo.set_max==999 ) {
		}else if( MapObjectPutList.GetItemBuildCount(itemID) >= itemInfo.set_max ){
			unlockFlag |= 0x8;
		}
		// Mask 9 tests bits 1 and 8 together, so the limit overlay shows only when the item is at
		// its limit and not also trigger-locked.
		if ((unlockFlag & 9) == 8) {
			itemNum = transform.Find ("Root/Unlock2/Level").GetComponent<UISysFontLabel> ();
			itemNum.Text = string.Format (Localization.instance.Get ("MARKET_009"));
		} else {
			transform.Find ("Root/Unlock2").gameObject.SetActive (false);
		}

		// タッチイベントの追加
		UIButtonMessage uiTouchEvent = transform.Find ("Root").GetComponent< UIButtonMessage >();
		uiTouchEvent.target = gameObject;
		uiTouchEvent.functionName = "SelectItem";
		
		itemNum = transform.Find( "Root/money" ).GetComponent<UISysFontLabel>();
		// A nonzero payment means a ticket price, so that amount is shown and the currency icon
		// swapped; otherwise the coin price is shown. Mask 6 turns the label red when either
		// currency is short.
		if (shopInfo.payment != 0) {
			itemNum.Text = "" + shopInfo.payment;
			thInfo = transform.Find ("Root/coin").GetComponent<UISprite> ();
			thInfo.spriteName = "icon001";
		} else {
			itemNum.Text = "" + shopInfo.price;
		}
		if ((unlockFlag & 6) != 0) {
			itemNum.color = new Color (1, 0, 0, 1);
		}
	}

	/// <summary>
	/// アイテムボタン選択時
	/// </summary>
	void SelectItem()
	{
		if( !TutorialCompletion.UnlockItem(itemID) ){
			return;
		}
		// Checks run in priority order: trigger lock, ticket shortage, coin shortage, then any
		// remaining bit (only 8 is left). Only a zero flag proceeds to placement.
		if ( 0!=(unlockFlag & 1) ) {
			SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_DISABLE);
		} else if( 0!=(unlockFlag & 4) ) {
			SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_DISABLE);
			Talrora.PopUpWindowFactory.CreateYesNoLocalize("MARKET_005", delegate() {
				Market.SelectTabTicket();
			},delegate {} );
		} else if( 0!=(unlockFlag & 2) ) {
			SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_DISABLE);
			Talrora.PopUpWindowFactory.CreateYesNoLocalize("MARKET_004", delegate() {
				Market.SelectTabCoin();
			},delegate {} );
		} else if( 0!=unlockFlag ){
			SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_DISABLE);
		} else {
			SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_OK);
			PutMenuController.SetPutItemID(itemID);
			menu.GoPutMenu( null );
			Market.instance.Destroy();
		}
	}

	/// <summary>
	/// アイテムボタン選択時
	/// </summary>
	void SelectItemUnlock()
	{
	}

	void LateUpdate()
	{
		const float zoom = 1280;
		// Scale falls linearly with distance from x = 0. For example, x = 640 gives (1280 - 640) /
		// 1280 = 0.5, and past 1280 the result turns negative and is clamped to 0.
		float scale = (zoom-Mathf.Abs(transform.position.x))/zoom;
		scale = Mathf.Clamp( scale , 0 , 1 );
		transform.Find ("Root").localScale = new Vector3( scale , scale , 1 );
	}
}
