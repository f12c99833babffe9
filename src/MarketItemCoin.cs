/*
 * Drives one entry that exchanges tickets for coins. Init fills the thumbnail, new badge and
 * ticket cost from a shop row and routes taps to SelectItem. Update recolors the cost every frame
 * as the ticket total changes. SelectItem checks the coin cap and the ticket balance before asking
 * for confirmation and sending the exchange request. LateUpdate shrinks the entry away from x = 0.
 */
using UnityEngine;

public class MarketItemCoin : MonoBehaviour
{
	/// <summary>
	/// アイテムマスター情報
	/// </summary>
	public MapObjectInfo.Item itemInfo;

	/// <summary>
	/// 販売されている商品情報
	/// </summary>
	public Talrora.Net.tm_change_money_list_list shopInfo;

	/// <summary>
	/// アイテムID
	/// </summary>
	public int itemID;

	public int unlockFlag;

	private UISysFontLabel moneyLabel;

	/// <summary>
	/// ミニ情報ボードを表示するメニューコントローラー
	/// </summary>
	public static MainMenuController menu;

	void Awake() {
		menu = GameObject.Find ("Menus").GetComponent<MainMenuController>();
	}

	public void Init(Talrora.Net.tm_change_money_list_list _shopInfo)
	{
		shopInfo = _shopInfo;
		itemID = shopInfo.item_template_id;

		// アイテムアイコンのセット
		UISprite thInfo = transform.Find( "Root/thumbnail" ).GetComponent<UISprite>();
		// The thumbnail name is coin_ plus the ID in eight hex digits, e.g. ID 16 gives
		// coin_00000010.
		thInfo.spriteName = "coin_" + itemID.ToString("X8");

		// NEWアイコンの表示
		if( shopInfo.new_arrived==0 ){
			transform.Find ("Root/New").gameObject.SetActive (false);
		}else{
			transform.Find ("Root/New").gameObject.SetActive (true);
		}

		transform.Find ("Root/NoPurchase").gameObject.SetActive (false);
		// Bit 4 records a ticket shortage at init time; SelectItem does not read unlockFlag and
		// rechecks the live total instead.
		if( Talrora.GameDataManager.PlayerInfo.total_ticket < shopInfo.payment )
		{
			unlockFlag |= 0x4;
		}

		// タッチイベントの追加
		UIButtonMessage uiTouchEvent = transform.Find ("Root").GetComponent< UIButtonMessage >();
		uiTouchEvent.target = gameObject;
		uiTouchEvent.functionName = "SelectItem";		
		moneyLabel = transform.Find( "Root/money" ).GetComponent<UISysFontLabel>();
		moneyLabel.Text = "" + shopInfo.payment;
	}

	void Update()
	{
		// Rechecked every frame, so the label turns red or back to its normal brown as soon as the
		// ticket total changes.
		if( Talrora.GameDataManager.PlayerInfo.total_ticket < shopInfo.payment )
		{
			moneyLabel.color = new Color( 1 , 0 , 0 , 1 );
		}else{
			moneyLabel.color = new Color( 0.3529412f , 0.2156863f , 0.1176471f , 1 );
		}
	}

	/// <summary>
	/// アイテムボタン選択時
	/// </summary>
	void SelectItem()
	{
		if( TutorialCompletion.PlayFlag() ){
			return;
		}
		// Refuses when coins would pass 99999999, e.g. 99999000 held plus 1000 gives 100000000.
		// This check runs before the ticket check.
		if( Talrora.GameDataManager.PlayerInfo.money + shopInfo.money > 99999999L ){
			SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_DISABLE);
			Talrora.PopUpWindowFactory.CreateOkLocalize( "MARKET_014" , null );
		} else if( Talrora.GameDataManager.PlayerInfo.total_ticket < shopInfo.payment ){
			SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_DISABLE);
			Talrora.PopUpWindowFactory.CreateYesNoLocalize("MARKET_005", delegate() {
				Market.SelectTabTicket();
			},delegate {} );
		} else {
			SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_OK);
			Talrora.PopUpWindowFactory.CreateYesNo(string.Format(Localization.instance.Get("GARDENING_003")), delegate() {
				// コイン販売
				Talrora.Net.ReqPaymentChange req = Talrora.Net.TalroraNetCommandExtension.ToRequest( Talrora.Net.TalroraNetCommand.RequestPaymentChange ) as Talrora.Net.ReqPaymentChange;
				req.item_template_id = (uint)itemID;
				req.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
				req.Connect();

				Talrora.GameDataManager.AddTicket( -shopInfo.payment );
				Talrora.GameDataManager.AddMoney( shopInfo.money );
				Market.instance.UpdateTicketLabel();
			},delegate {} );
		}
	}
	void LateUpdate()
	{
		const float zoom = 1280;
		float scale = (zoom-Mathf.Abs(transform.position.x))/zoom;
		scale = Mathf.Clamp( scale , 0 , 1 );
		transform.Find ("Root").localScale = new Vector3( scale , scale , 1 );
	}
}
