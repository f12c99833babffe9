/*
 * Defines the value objects that the receiver hands to subscribers, each built from strings the
 * plugin sends. IabResult pairs a numeric response with a message and counts only 0 as success.
 * IabSkuDetails and IabPurchase keep the raw JSON and decode it once in their constructors. A key
 * that is absent leaves its property at null or zero.
 */
using System.Collections;

public class IabResult
{
	/// <summary>
	/// Codes from 0 up are billing-service responses, and codes from -1000 down are helper-side
	/// errors. IabResult stores the plain int, so codes outside this list still survive.
	/// </summary>
	public enum ResultCode{
		BILLING_RESPONSE_RESULT_OK 						= 0,
		BILLING_RESPONSE_RESULT_USER_CANCELED			= 1,
		BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE 	= 3,
		BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE 		= 4,
		BILLING_RESPONSE_RESULT_DEVELOPER_ERROR 		= 5,
		BILLING_RESPONSE_RESULT_ERROR 					= 6,
		BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED 		= 7,
		BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED 			= 8,
		
		IABHELPER_ERROR_BASE 							= -1000,
		IABHELPER_REMOTE_EXCEPTION 						= -1001,
		IABHELPER_BAD_RESPONSE 							= -1002,
		IABHELPER_VERIFICATION_FAILED 					= -1003,
		IABHELPER_SEND_INTENT_FAILED 					= -1004,
		IABHELPER_USER_CANCELLED 						= -1005,
		IABHELPER_UNKNOWN_PURCHASE_RESPONSE 			= -1006,
		IABHELPER_MISSING_TOKEN 						= -1007,
		IABHELPER_UNKNOWN_ERROR 						= -1008,
		IABHELPER_SUBSCRIPTIONS_NOT_AVAILABLE 			= -1009,
		IABHELPER_INVALID_CONSUMPTION 					= -1010,
	}	

	public IabResult(int response, string message)
	{
		this.Response = response;
		this.Message = message;
	}

	public int Response { get; private set; }
	public string Message { get; private set; }
	public bool IsSuccess 
	{
		// Only BILLING_RESPONSE_RESULT_OK counts as success, so the default -1000 from a payload
		// without a response field is a failure.
		get { return Response == 0; }
	}

	public override string ToString()
	{
		return "response=" + Response + " message=" + Message;
	}
}

public class IabSkuDetails
{
	public string OriginalJson { get; private set; }
	public string Sku { get; private set; }
	public string Type { get; private set; }
	public string Price { get; private set; }
	public string Title { get; private set; }
	public string Description { get; private set; }
	
	/// <summary>
	/// OriginalJson is stored before parsing, so the raw text is kept even when decoding yields
	/// nothing.
	/// </summary>
	public IabSkuDetails(string json) {
		this.OriginalJson = json;

		var opts = (Hashtable)MiniJSON.JsonDecode(json);
		if( opts != null ){
			// The product identifier arrives under the key productId but is exposed as Sku.
			if( opts["productId"] != null ){ Sku = opts["productId"].ToString(); }
			if( opts["type"] != null ){ Type = opts["type"].ToString(); }
			if( opts["price"] != null ){ Price = opts["price"].ToString(); }
			if( opts["title"] != null ){ Title = opts["title"].ToString(); }
			if( opts["description"] != null ){ Description = opts["description"].ToString(); }
		}
	}
}

public class IabPurchase
{
	public enum PurchaseStateKind {
		Purchased = 0,
		Canceled = 1,
		Refunded = 2,
	}

	public string OriginalJson { get; private set; }
	public string Signature { get; private set; }
	public string PackageName { get; private set; }
	public string OrderId { get; private set; }
	public string ProductId { get; private set; }
	public string DeveloperPayload { get; private set; }
	public string PurchaseToken { get; private set; }
	public long PurchaseTime { get; private set; }
	public PurchaseStateKind PurchaseState { get; private set; }

	public IabPurchase(string json, string signature) {

		this.OriginalJson = json;
		this.Signature = signature;
		
		var opts = (Hashtable)MiniJSON.JsonDecode(json);
		if( opts != null ){
			if( opts["packageName"] != null ){ PackageName = opts["packageName"].ToString(); }
			if( opts["orderId"] != null ){ OrderId = opts["orderId"].ToString(); }
			if( opts["productId"] != null ){ ProductId = opts["productId"].ToString(); }
			// The value is converted through its text form into a long and kept in whatever unit
			// the payload uses.
			if( opts["purchaseTime"] != null ){ PurchaseTime = long.Parse(opts["purchaseTime"].ToString()); }
			// An absent purchaseState leaves the enum at 0, which is Purchased. Any other integer
			// is cast even when it has no named member.
			if( opts["purchaseState"] != null ){ PurchaseState = (PurchaseStateKind)(int.Parse(opts["purchaseState"].ToString())); }
			if( opts["developerPayload"] != null ){ DeveloperPayload = opts["developerPayload"].ToString(); }
			if( opts["purchaseToken"] != null ){ PurchaseToken = opts["purchaseToken"].ToString(); }
			// This is read after purchaseToken, so when both keys are present the value under
			// token wins.
			if( opts["token"] != null ){ PurchaseToken = opts["token"].ToString(); }
		}
	}
	
	public override string ToString()
	{
		// Only the raw JSON and signature are printed, not the parsed fields.
		return "json=" + OriginalJson + " signature=" + Signature;
	}
}
