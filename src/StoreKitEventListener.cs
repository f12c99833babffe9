/*
 * Connects the in-app billing plugin's events to the game server for ticket purchases. A new
 * purchase sends its signed receipt through ReqPaymentEnd and keeps the granted ticket count in
 * getTicketNum. It then consumes the product, and consumePurchaseSucceededEvent credits the
 * tickets. An inventory query instead replays owned purchases in StartInventoryToConsume,
 * crediting each from the server response while the consume handlers are detached. Handlers are
 * attached on enable or resume and detached on disable or pause, guarded by bRegistEvent, and
 * WillConnectCommonProc and DidConnectCommonProc block and restore input around the work.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using MeldavelMC.Unity;
using Talrora;
using Talrora.Net;

public class StoreKitEventListener : MonoBehaviour
{
	/// <summary>
	/// Set from the plugin's answer to the billing support check in Start.
	/// </summary>
	public static bool IsCanPayment { get; private set; }
	/// <summary>
	/// True while owned purchases from an inventory query are being replayed to the server; a
	/// failed query clears it as well.
	/// </summary>
	public static bool IsInventoryProccessing;

	/// <summary>
	/// Maps each product id to the price string reported as the sale value; ids not listed report
	/// the id itself. Add throws on a repeated key, so each id can appear once.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, string> adxAndroidPrices;

	/// <summary>
	/// The ticket count granted by the server in SendReceiptToServer; it is added to the game only
	/// when consumePurchaseSucceededEvent sees a Purchased state.
	/// </summary>
	private int getTicketNum;

	public StoreKitEventListener()
	{
		adxAndroidPrices = new System.Collections.Generic.Dictionary<string, string>();
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240000", "99");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240001", "250");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240002", "450");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240003", "850");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240004", "2200");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240005", "4300");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240006", "8500");

		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240007", "100");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240008", "300");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240009", "500");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240010", "1000");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240011", "2500");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240012", "5000");
		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240013", "9800");

		adxAndroidPrices.Add("hellokittykawaiitown.tickets.00240014", "100");
	}


	/// <summary>
	/// Makes RegistEvent and UnregistEvent idempotent, so handlers are never added twice or removed
	/// when absent.
	/// </summary>
	private bool bRegistEvent = false;

	// Use this for initialization
	void Start () {
		//-------------------------------------------------------------------------
		// 課金機能が使用可能かの問い合わせ時に呼ばれるコールバック
		IABReceiver.billingSupportedEvent += billingSupportedEvent;
		// The support callback is attached here and not in RegistEvent, so pausing does not detach
		// it.
		IABPlugin.init();
		//-------------------------------------------------------------------------
	}

	/// <summary>
	/// Purchase handlers are dropped while the app is paused and attached again on resume.
	/// </summary>
	void OnApplicationPause ( bool pause )
	{
		if ( pause )
		{
			UnregistEvent();
		}
		else
		{
			RegistEvent();
		}
	}
	
	void OnApplicationQuit ()
	{
		IABPlugin.unbindService();
	}

	void OnEnable ()
	{
		RegistEvent();
	}
	
	void OnDisable ()
	{
		UnregistEvent();
	}
	
	//============================================================================
	// 追加イベント
	//============================================================================
	private void RegistEvent ()
	{
		if ( bRegistEvent ) return;
		bRegistEvent = true;

		MCDebug.Log( "============================== PaymentEvent REGIST !!! ==============================" );

		IABReceiver.queryInventorySucceededEvent += queryInventorySucceededEvent;
		IABReceiver.queryInventoryFailedEvent += queryInventoryFailedEvent;

		IABReceiver.purchaseSucceededEvent += purchaseSucceededEvent;
        IABReceiver.purchaseFailedEvent += purchaseFailedEvent;

		IABReceiver.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		IABReceiver.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	private void UnregistEvent ()
	{
		if ( !bRegistEvent ) return;
		bRegistEvent = false;

		MCDebug.Log( "============================== PaymentEvent UNREGIST !!! ==============================" );

		IABReceiver.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		IABReceiver.queryInventoryFailedEvent -= queryInventoryFailedEvent;

		IABReceiver.purchaseSucceededEvent -= purchaseSucceededEvent;
        IABReceiver.purchaseFailedEvent -= purchaseFailedEvent;

		IABReceiver.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		IABReceiver.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	
	private void billingSupportedEvent( bool flag )
	{
		IsCanPayment = flag;
	}

	//============================================================================
	// アイテムの履歴取得成功
	//============================================================================

#pragma warning disable
	private void queryInventorySucceededEvent( IabPurchase[] purchases )
	{
		IsInventoryProccessing = true;
		MCDebug.Log("queryInventorySucceededEvent");
		StartCoroutine( StartInventoryToConsume( purchases ) );
	}
#pragma warning restore

	  
	private IEnumerator StartInventoryToConsume( IabPurchase[] purchases )
	{
		// With an empty list, the only effect is clearing IsInventoryProccessing.
		if( purchases.Length > 0 )
		{
			WillConnectCommonProc();
			// The consume handlers are detached while the loop runs, so consume results from this
			// replay skip consumePurchaseSucceededEvent and its getTicketNum credit and popups.
			// Tickets come straight from each response instead, and the handlers are attached
			// again after the loop.
			IABReceiver.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			IABReceiver.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;

			foreach( IabPurchase purchase in purchases )
			{
				MCDebug.Log( purchase.ToString() );
				
				if( purchase.PurchaseState == IabPurchase.PurchaseStateKind.Purchased )
				{
					ReqAndroidPaymentEnd req = ReqPaymentEnd(
						purchase.ProductId,
						purchase.OriginalJson,
						purchase.Signature,
						purchase.DeveloperPayload );

					// Requests go out one at a time, and each is polled until it finishes.
					while ( req.IsConnecting ) { yield return null; }
					// On an error with no response, the purchase is left unconsumed. A
					// BILLING_ESTABLISHED result means the server already recorded it, so the
					// product is consumed and reported without adding tickets.
					if ( !req.IsError )
					{
						roc_ticket_info info = req.Response.Result[ ServerClassCode.roc_ticket_info ] as roc_ticket_info;
						int add_ticket = info.add_ticket;
						GameDataManager.AddTicket( add_ticket );
						IABPlugin.consumeProduct( purchase.ProductId );
						if(adxAndroidPrices.ContainsKey(purchase.ProductId))
						{
							AdXTracking.SendAdXEvent( ClientDefine.AdxTracking_ClientID, "Sale", adxAndroidPrices[purchase.ProductId],  String.Empty );
						}
						else
						{
							AdXTracking.SendAdXEvent( ClientDefine.AdxTracking_ClientID, "Sale", purchase.ProductId,  String.Empty );
						}
					}
					else
					{
						// 例外処理
						if ( req.Response == null ) continue;

						// すでに処理済みのデータ
						if ( req.Response.ResultCode == ResultCode.BILLING_ESTABLISHED)
						{
							IABPlugin.consumeProduct( purchase.ProductId );
							if(adxAndroidPrices.ContainsKey(purchase.ProductId))
							{
								AdXTracking.SendAdXEvent( ClientDefine.AdxTracking_ClientID, "Sale", adxAndroidPrices[purchase.ProductId],  String.Empty );
							}
							else
							{
								AdXTracking.SendAdXEvent( ClientDefine.AdxTracking_ClientID, "Sale", purchase.ProductId,  String.Empty );
							}
						}
					}
				}

				// アセットがない　すでに処理済み 異常起こったら消費して処理できないアイテムは対応を検討する
				else
				{
					// Purchases in any other state are consumed without contacting the server.
					IABPlugin.consumeProduct( purchase.ProductId );
				}
			}

			IABReceiver.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			IABReceiver.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
			// Input and the loading overlay are restored only when there was something to replay.
			DidConnectCommonProc();
		}
		
		IsInventoryProccessing = false;
	}

	//============================================================================
	// アイテムの履歴取得失敗
	//============================================================================
	private void queryInventoryFailedEvent( IabResult result )
	{
		MCDebug.Log( "queryInventoryFailedEvent error=" + result.ToString() );
		IsInventoryProccessing = false;
	}
	
	
	//============================================================================
	// アイテムの購入成功
	//============================================================================

	private void purchaseSucceededEvent( IabPurchase purchase )
	{
		MCDebug.Log( "purchaseSucceededEvent: " + purchase.ToString() );
		StartCoroutine( SendReceiptToServer( purchase ) );
	}
	
	private IEnumerator SendReceiptToServer( IabPurchase purchase )
	{
		MCDebug.Log( "============================== Send Receipt GAME_SERVER !!! ==============================" );

		string signedData = purchase.OriginalJson;	    //	署名されたJSONレシートデータ
		string signature = purchase.Signature;				//	レシートのデータに添えられた署名
		
		// 文字化けトラブルを防ぐ
		if( string.IsNullOrEmpty( purchase.ProductId ) )
		{
			MCDebug.Log( "============================== Send Receipt PID_ERROR !!! ==============================" );
			// An empty product id ends here with input restored and nothing consumed.
			DidConnectCommonProc();
			yield break;
		}

		if ( purchase.PurchaseState == IabPurchase.PurchaseStateKind.Purchased )
		{
			ReqAndroidPaymentEnd req = ReqPaymentEnd(
				purchase.ProductId,
				signedData, 
				signature,
				purchase.DeveloperPayload );

			while ( req.IsConnecting ) { yield return null; }
			// On a request error, the purchase stays unconsumed and no ticket count is stored.
			if ( req.IsError ) {
				MCDebug.Log( "============================== Send Receipt REQUEST_ERROR !!! ==============================" );
				DidConnectCommonProc();
				yield break;
			} else {
				MCDebug.Log( "============================== Send Receipt REQUEST_SUCCESS !!! ==============================" );
				roc_ticket_info info = req.Response.Result[ ServerClassCode.roc_ticket_info ] as roc_ticket_info;
				// The count is stored instead of added; it is credited only when the consume
				// callback arrives.
				getTicketNum =  info.add_ticket;
				if(adxAndroidPrices.ContainsKey(purchase.ProductId))
				{
					AdXTracking.SendAdXEvent( ClientDefine.AdxTracking_ClientID, "Sale", adxAndroidPrices[purchase.ProductId],  String.Empty );
				}
				else
				{
					AdXTracking.SendAdXEvent( ClientDefine.AdxTracking_ClientID, "Sale", purchase.ProductId,  String.Empty );
				}
			}
		}
		
		// This also runs for non-Purchased states, which skip the server; the consume result then
		// drives the popup in consumePurchaseSucceededEvent.
		IABPlugin.consumeProduct( purchase.ProductId );
				
		yield return null;
		MCDebug.Log( "//----------------------------------------------------------------------------------------------------//\n" +
		            "StoreKitBinding.finishPendingTransaction();\n" +
		            "product_id: " + purchase.ProductId + "//----------------------------------------------------------------------------------------------------//\n" );
		
	}
	private ReqAndroidPaymentEnd ReqPaymentEnd( string productId, string signedData, string signature, string receiptId )
	{
		// The purchase's developer payload is sent as talrora_receipt_id. Callers poll
		// IsConnecting until the request finishes.
		ReqAndroidPaymentEnd req = TalroraNetCommand.PAYMENT_END_ANDROID.ToRequest() as ReqAndroidPaymentEnd;
		req.productId = productId;
		req.signed_data = signedData;
		req.signature = signature;
		req.talrora_receipt_id = receiptId;
		req.Connect( null, 1000 );
		return req;
	}

	//============================================================================
	// アイテムの購入失敗
	//============================================================================
	private void purchaseFailedEvent( IabResult result )
	{
		MCDebug.Log( "purchaseFailedEvent: " + result.ToString() );
		// Input is restored before the cancel check, so a silent cancel still unblocks the screen.
		DidConnectCommonProc();
		
		if ( result.Response == -1005 )
		{
			// ユーザーキャンセルの場合はポップアップ表示しない
			return;
		}

		PopUpWindowFactory.CreateOk( Localization.instance.Get( "MARKET_008" ) + "(" + result.Response + ")" );
		return;
	}

	//============================================================================
	// アイテムの消費成功
	//============================================================================
	private void consumePurchaseSucceededEvent( IabPurchase purchase )
	{
		// With no Market instance, the handler does nothing at all: input is not restored and
		// getTicketNum is not credited.
		if ( Market.instance == null ) return;

		MCDebug.Log( "consumePurchaseSucceededEvent: " + purchase.ToString() );
		DidConnectCommonProc();

		// 決済成功
		switch ( purchase.PurchaseState )
		{
		default:
			break;
		case IabPurchase.PurchaseStateKind.Purchased:
			// Adds the count stored by SendReceiptToServer, then refreshes the market's ticket
			// label and purchase state.
			GameDataManager.AddTicket( getTicketNum );
			Market.instance.UpdateTicketLabel();
			Market.instance.UpdatePurchaseState();
			PopUpWindowFactory.CreateOkLocalize( "MARKET_010" );
			break;
		case IabPurchase.PurchaseStateKind.Canceled:
			PopUpWindowFactory.CreateOk( Localization.instance.Get( "MARKET_020" ) );
			break;
		case IabPurchase.PurchaseStateKind.Refunded:
			PopUpWindowFactory.CreateOk( Localization.instance.Get( "MARKET_021" ) );
			break;
		}
	}
	
	//============================================================================
	// アイテムの消費失敗
	//============================================================================
	private void consumePurchaseFailedEvent( IabResult result )
	{
		// Like the success handler, this does nothing when no Market instance exists.
		if ( Market.instance == null ) return;

		MCDebug.Log( "consumePurchaseFailedEvent: " + result.ToString() );
		DidConnectCommonProc();

		PopUpWindowFactory.CreateOk( Localization.instance.Get( "MARKET_008" ) + "(" + result.Response + ")" );
		return;
	}
	
	//============================================================================
	// 共通処理
	//============================================================================
	private void WillConnectCommonProc ()
	{
		// Blocks input and shows the loading overlay; DidConnectCommonProc undoes both.
		UICamera.allowInput = false;
		SystematicLoading.Create();
	}
	private void DidConnectCommonProc ()
	{
		UICamera.allowInput = true;
		SystematicLoading.Destroy();
		GameMainManager.bDisableFixTime = false;
	}
	
}
