/*
 * Receives billing results from the native purchase plugin as string messages and republishes them
 * as typed static C# events. The static constructor makes sure one receiver object exists, and
 * Awake keeps only the first one alive across scene loads and gives the plugin its object name.
 * Each handler returns at once when nothing has subscribed. Otherwise it decodes the JSON payload
 * with MiniJSON and builds an IabPurchase, IabSkuDetails array or IabResult. Then it raises the
 * matching event. Every failure handler shares JsonToIabResult.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//アプリ内課金受け取りイベント
public class IABReceiver : MonoBehaviour {

	//Awake前アクセス用
	static IABReceiver() {
		// Runs once, before the type is first used. It creates a receiver only when none is
		// already in the scene, so the plugin has a target even before any scene object's Awake.
		IABReceiver prefab = FindObjectOfType(typeof(IABReceiver)) as IABReceiver;
		if(prefab == null) {
			GameObject go = new GameObject("IABReceiver");
			go.transform.parent = null;
			go.AddComponent<IABReceiver>();
		}
	}

	/// <summary>
	/// Static, so it holds the first GameObject to reach Awake for the whole app.
	/// </summary>
	private static GameObject instance;

	// callbacks for various results - you can register here to listen for certain events
	public static event Action<bool> billingSupportedEvent;
	public static event Action<IabPurchase> purchaseSucceededEvent;
	public static event Action<IabResult> purchaseFailedEvent;
	public static event Action<IabPurchase[]> queryInventorySucceededEvent;
	public static event Action<IabResult> queryInventoryFailedEvent; 
	public static event Action<IabSkuDetails[]> queryDetailsSucceededEvent;
	public static event Action<IabResult> queryDetailsFailedEvent;
	public static event Action<IabPurchase> consumePurchaseSucceededEvent;
	public static event Action<IabResult> consumePurchaseFailedEvent;
	
	
	void Awake()
	{
		// Any later copy, such as a second scene object or the one the static constructor made,
		// destroys itself here. Only one object then registers with the plugin.
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		
		instance = gameObject;
		// The plugin addresses its callbacks to this object by name, so the handler method names
		// below must match the message names it sends.
		IABPlugin.setReceiver(gameObject.name);
		DontDestroyOnLoad(gameObject);
	}

	public void billingSupported(string enabled)
	{
		// bool.Parse accepts only "true" or "false" in any letter case.
		if (billingSupportedEvent != null)
			billingSupportedEvent(bool.Parse(enabled));
	}
	
	public void purchaseSucceeded(string json)
	{
		// Decoding is skipped entirely when nothing has subscribed. A missing key or undecodable
		// payload still produces an IabPurchase, built from empty strings.
		if (purchaseSucceededEvent != null)
		{
			var opts = (Hashtable)MiniJSON.JsonDecode(json);

			string purchaseDataStr = string.Empty;
			string signatureStr = string.Empty;

			if( opts != null ){
				if( opts["purchaseData"] != null ){
					purchaseDataStr = opts["purchaseData"].ToString();
				}
				if( opts["signature"] != null ){
					signatureStr = opts["signature"].ToString();
				}
			}

			purchaseSucceededEvent(new IabPurchase( purchaseDataStr, signatureStr ));
		}
	}
	
	public void purchaseFailed(string json)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(JsonToIabResult(json));
	}
	
	public void queryInventorySucceeded(string json)
	{
		if (queryInventorySucceededEvent != null)
		{
			// The payload is a JSON array of objects with purchaseData and signature. A null
			// decode raises the event with an empty array, not null.
			var opts = (ArrayList)MiniJSON.JsonDecode(json);
			List<IabPurchase> list = new List<IabPurchase>();
			
			if( opts != null ){
				foreach (Hashtable info in opts) {
					
					string purchaseDataStr = string.Empty;
					string signatureStr = string.Empty;
					
					if( info != null ){
						if( info["purchaseData"] != null ){
							purchaseDataStr = info["purchaseData"].ToString();
						}
						if( info["signature"] != null ){
							signatureStr = info["signature"].ToString();
						}
					}
					
					list.Add( new IabPurchase( purchaseDataStr, signatureStr ));
				}
			}
			
			queryInventorySucceededEvent( list.ToArray() );
		}
	}
	
	public void queryInventoryFailed(string json)
	{
		if (queryInventoryFailedEvent != null)
			queryInventoryFailedEvent(JsonToIabResult(json));
	}

	public void queryDetailsSucceeded(string json)
	{
		if (queryDetailsSucceededEvent != null)
		{
			var opts = (ArrayList)MiniJSON.JsonDecode(json);
			List<IabSkuDetails> list = new List<IabSkuDetails>();
			
			if( opts != null ){
				foreach (Hashtable info in opts) {
					
					string detailStr = string.Empty;
					
					if( info != null ){
						if( info["details"] != null ){
							// Each entry's details string is itself JSON and is parsed again by
							// the IabSkuDetails constructor.
							detailStr = info["details"].ToString();
						}
					}
					
					list.Add( new IabSkuDetails( detailStr ));
				}
			}
			
			queryDetailsSucceededEvent( list.ToArray() );
		}
	}
	
	public void queryDetailsFailed(string json)
	{
		if (queryDetailsFailedEvent != null)
			queryDetailsFailedEvent(JsonToIabResult(json));
	}

	public void consumePurchaseSucceeded(string json)
	{
		if (consumePurchaseSucceededEvent != null) {
			// Same payload shape as purchaseSucceeded: one object with purchaseData and signature.
			var opts = (Hashtable)MiniJSON.JsonDecode(json);
			
			string purchaseDataStr = string.Empty;
			string signatureStr = string.Empty;
			
			if( opts != null ){
				if( opts["purchaseData"] != null ){
					purchaseDataStr = opts["purchaseData"].ToString();
				}
				if( opts["signature"] != null ){
					signatureStr = opts["signature"].ToString();
				}
			}
			
			consumePurchaseSucceededEvent(new IabPurchase( purchaseDataStr, signatureStr ));
		}
	}

	public void consumePurchaseFailed(string json)
	{
		if (consumePurchaseFailedEvent != null)
			consumePurchaseFailedEvent(JsonToIabResult(json));
	}

	/// <summary>
	/// Fills response and message from the payload. When response is absent it stays at
	/// IABHELPER_ERROR_BASE (-1000), so IsSuccess is false. For example
	/// {"response":7,"message":"owned"} gives Response 7, which matches
	/// BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED.
	/// </summary>
	IabResult JsonToIabResult(string json) {
		var opts = (Hashtable)MiniJSON.JsonDecode(json);
		
		int responseId = (int)IabResult.ResultCode.IABHELPER_ERROR_BASE;
		string messageStr = string.Empty;
		
		if( opts != null ){
			if( opts["response"] != null ){
				responseId = int.Parse(opts["response"].ToString());
			}
			if( opts["message"] != null ){
				messageStr = opts["message"].ToString();
			}
		}
		
		return new IabResult( responseId, messageStr );
	}
}
