/*
 * Drives one ticket pack in the market, either a store product set up by Init or a free reward
 * entry set up by InitRewardItem. Both share bPurchase, which dims the thumbnail and shows the
 * no-purchase overlay through DispNoPurchase. UpdatePurchaseState recomputes it when the ticket
 * total changes. A tap on a product runs RequestPaymentStart, which gets a receipt ID from the
 * server and then starts the store purchase. A tap on the reward entry queries reward settings and
 * opens Tapjoy offers or the reward-ads scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Talrora;
using Talrora.Net;
using MeldavelMC.Unity;

public class MarketItemPurchase : MonoBehaviour
{
	public GameObject goThumbnail;
	public GameObject goMoney;
	public GameObject goNew;
	public GameObject goNew2;
	public GameObject goNoPurchase;
	public int Ticket_ID;

	private IabSkuDetails details;
	private android_shop_info purchaseInfo;

	/// <summary>
	/// False once the pack would push tickets past 9999; the reward entry keeps it true.
	/// </summary>
	private bool bPurchase = true;
	private Color originColor;

	/// <summary>
	/// Set only by InitRewardItem; ID, Title and UpdatePurchaseState branch on it.
	/// </summary>
	public bool IsRewardItem{ get; private set; }
	public void InitRewardItem()
	{
		IsRewardItem = true;
		bPurchase = true;
		UISysFontLabel price = goMoney.GetComponent<UISysFontLabel>();
		price.Text = "";
		
		UISprite th = goThumbnail.GetComponent<UISprite>();
		th.spriteName = "ticket_Free";
		// Kept so UpdatePurchaseState can restore this color or halve it.
		originColor = th.color;

		goNew.SetActive (false);
		goNew2.SetActive (false);
		
		DispNoPurchase (bPurchase);

		// タッチイベントの追加
		UIButtonMessage uiTouchEvent = transform.Find ("Root").GetComponent< UIButtonMessage >();
		uiTouchEvent.target = gameObject;
		uiTouchEvent.functionName = "SelectItemReward";
	}
	private void SelectItemReward()
	{
		SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_OK);
		// TapRewardReturn turns input back on one second after the server callback, which starts
		// it on both success and error.
		UICamera.allowInput = false;

		// 報酬広告のパラメータを取得リクエストを送る
		ReqTapRewardQuaryInfo req = TalroraNetCommandExtension.ToRequest( TalroraNetCommand.RequestTapRewardQuaryInfo ) as ReqTapRewardQuaryInfo;
		req.Connect( delegate( bool IsError , TalroraNetResponse res) {
			StartCoroutine( TapRewardReturn() );
			if( IsError ){
				return;
			}
			// Tapjoy offers are shown when enabled. Otherwise only players whose current language
			// is Japanese get the reward-ads scene, pushed after a half-second fade.
			if( ClientDefine.IsUseTapjoy && TapjoyPlugin.IsEnable ){
				if (GoogleAnalytics.instance && !TutorialCompletion.PlayFlag ()) {
					GoogleAnalytics.instance.LogEvent ("Market", "tap_free_ticket");
				}
				TapjoyPlugin.SetUserID( GameDataManager.PlayerInfo.player_id.ToString() );
				TapjoyPlugin.ShowOffers();
			}else if( NCLanguageHelper.GetCurrentLanguage() == NCLanguage.Japanese ) {
				if (GoogleAnalytics.instance && !TutorialCompletion.PlayFlag ()) {
					GoogleAnalytics.instance.LogEvent ("Market", "tap_free_ticket");
				}
				UICamera.allowInput = false;
				Fade.SharedInstance.Out (0.5f, delegate {
					TalroraApp.SharedInstance.SceneManager.PushScene ("Scene_RewardAds", null);
				});
			}
		});

	}
	private IEnumerator TapRewardReturn()
	{
		yield return new WaitForSeconds(1.0f);
		UICamera.allowInput = true;
	}
	/// <summary>
	/// Returns int.MaxValue for the reward entry, 0 before Init, and otherwise the pack's template
	/// ID.
	/// </summary>
	public int ID{ get{
			if( IsRewardItem ){
				return int.MaxValue;
			}
			if( purchaseInfo==null ){ return 0; }
			return (int)purchaseInfo.item_template_id;
		}}
	public string Title{ get{
			if( IsRewardItem ){
				return Localization.instance.Get ("MARKET_017");
			}
			if( purchaseInfo==null ){ return string.Empty; }
			return string.Format (Localization.instance.Get ("MARKET_015"), purchaseInfo.ticket);
		}}
	public uint TicketNum{ get{
			if( purchaseInfo==null ){ return 0; }
			return purchaseInfo.ticket;
		}}
	public void Init(android_shop_info _purchaseInfo,IabSkuDetails _details)
	{
		purchaseInfo = _purchaseInfo;
		details = _details;
		// Example: 9990 tickets held plus a 10-ticket pack gives 10000, which is over 9999. The
		// pack is then dimmed to half RGB, with alpha kept, and marked unavailable.
		bPurchase = ( GameDataManager.PlayerInfo.total_ticket + TicketNum ) <= 9999;
		UISysFontLabel price = goMoney.GetComponent<UISysFontLabel>();
		price.Text = (details != null) ? details.Price : string.Empty;

		UISprite th = goThumbnail.GetComponent<UISprite>();
		// Takes the low 16 bits of the ID as four hex digits after a fixed prefix, e.g. ID 5 gives
		// ticket_00210005.
		th.spriteName = "ticket_0021" + (ID & 0xFFFF).ToString("X4");
		originColor = th.color;
		if( !bPurchase )
		{
			th.color = new Color( originColor.r / 2f	,
			                     originColor.g / 2f	,
			                     originColor.b / 2f	,
			                     originColor.a );
		}

		// new_arrived 1 shows New, 2 shows New2, and any other value shows neither.
		goNew.SetActive( purchaseInfo.new_arrived == 1);
		goNew2.SetActive( purchaseInfo.new_arrived == 2);

		DispNoPurchase (bPurchase);

		// タッチイベントの追加
		UIButtonMessage uiTouchEvent = transform.Find ("Root").GetComponent< UIButtonMessage >();
		uiTouchEvent.target = gameObject;
		uiTouchEvent.functionName = "SelectItem";
	}
	private void SelectItem()
	{
		if( !bPurchase )
		{
			SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_DISABLE);
			return;
		}
		
		SoundPlayer.PlaySE(SoundPlayer.SE.COMMON_OK);

		// Blocks input, pauses time fixing and shows loading while the coroutine runs; the error
		// branch of RequestPaymentStart undoes all three.
		GameMainManager.bDisableFixTime = true;
		UICamera.allowInput = false;
		SystematicLoading.Create ();
		StartCoroutine( RequestPaymentStart() );
	}
	private IEnumerator RequestPaymentStart()
	{

		// Unused assets are unloaded and memory collected before the purchase begins.
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
		MCDebug.Log("============================== PaymentStart ========================================");
		// 課金の開始
		ReqAndroidPaymentStart req = TalroraNetCommandExtension.ToRequest( TalroraNetCommand.RequestAndroidPaymentStart ) as ReqAndroidPaymentStart;
		req.item_template_id = (int)purchaseInfo.item_template_id;
		req.Connect();
		
		// Polls once per frame until the request finishes.
		while( req.IsConnecting ){
			yield return null;
		}
		
		if( req.IsError ){
			SystematicLoading.Destroy ();
			UICamera.allowInput = true;
			GameMainManager.bDisableFixTime = false;
			yield break;
		}
		
		// レスポンスの取得
		roc_payment_android_start ro = req.Response.Result[ServerClassCode.roc_payment_android_start] as roc_payment_android_start;

		
		// The server-issued receipt ID goes to the store call with the product ID. A PlayerPrefs
		// value of 1 under the product ID key is then reset to 0.
		IABPlugin.purchaseProduct( purchaseInfo.product_id , ro.talrora_receipt_id );
		if (PlayerPrefs.HasKey (purchaseInfo.product_id) && 
		    PlayerPrefs.GetInt (purchaseInfo.product_id) == 1) {
			PlayerPrefs.SetInt (purchaseInfo.product_id, 0);
			PlayerPrefs.Save ();
		}

		if (GoogleAnalytics.instance && !TutorialCompletion.PlayFlag ()) {
			GoogleAnalytics.instance.LogMarket ("Market", "purchase_ticket", purchaseInfo.item_template_id.ToString("X8"));
		}
	}

	/// <summary>
	/// 購入可能かどうかの判定を更新する
	/// </summary>
	public void UpdatePurchaseState()
	{
		// Reward entries keep the bPurchase value set by InitRewardItem.
		if( !IsRewardItem ){
			bPurchase = ( GameDataManager.PlayerInfo.total_ticket + TicketNum ) <= 9999;
		}
		UISprite th = goThumbnail.GetComponent<UISprite>();
		if( !bPurchase )
		{
			th.color = new Color( originColor.r / 2f	,
			                     originColor.g / 2f	,
			                     originColor.b / 2f	,
			                     originColor.a );
		}else{
			th.color = originColor;
		}
		DispNoPurchase (bPurchase);
	}
	private void DispNoPurchase( bool _bPurchase )
	{
		goNoPurchase.SetActive (!_bPurchase);
		if( !_bPurchase ){
			UISysFontLabel text = goNoPurchase.GetComponentInChildren<UISysFontLabel>();
			text.Text = Localization.instance.Get("MARKET_009");
		}
	}
	private void LateUpdate()
	{
		const float zoom = 1280;
		// Scale falls with distance from x = 0, e.g. x = 320 gives (1280 - 320) / 1280 = 0.75; it
		// is applied to this object rather than Root.
		float scale = (zoom-Mathf.Abs(transform.position.x))/zoom;
		transform.localScale = new Vector3( scale , scale , 1 );
	}
}
