using UnityEngine;

/// <summary>
/// AndroidのInAppBillingプラグインのC#ブリッジ
/// </summary>
public class IABPlugin {
	
	/// <summary>
	/// プラグインの実態
	/// </summary>
	private static AndroidJavaObject _plugin;

	/// <summary>
	/// Runs once, on first use of the class. Only the class handle is disposed; the instance is
	/// kept for the app's lifetime.
	/// </summary>
	static IABPlugin() {
		using (AndroidJavaClass cls = new AndroidJavaClass("jp.co.meldavel.inappbillingplugin.InAppBillingPlugin")) {
			_plugin = cls.CallStatic<AndroidJavaObject>("getInstance");
		}
	}
	
	
	/// <summary>
	/// Plugin初期化
	/// </summary>
	public static void init() {
		_plugin.Call("init");
	}
	
    
	/// <summary>
	/// デストラクタ
	/// </summary>
	public static void unbindService() {
		_plugin.Call("unbindService");
	}
    
	public static void enableLogging(bool flag) {
		_plugin.Call("enableLogging", flag);
	}
	
	
	/// <summary>
	/// 全商品取得
	/// </summary>
	/// <param name="skus">商品IDリスト</param>
	public static void queryInventory(string[] skus) {
		// The cast passes the array as one Java argument instead of spreading it over the params
		// list.
		_plugin.Call("queryInventory", (object)skus);
	}
	
	/// <summary>
	/// 指定商品詳細情報取得
	/// </summary>
	/// <param name="skus">商品IDリスト</param>
	public static void queryDetails(string[] skus) {
		_plugin.Call("queryDetails", (object)skus);
	}
	
	/// <summary>
	/// 商品購入
	/// </summary>
	/// <param name="sku">商品ID</param>
	public static void purchaseProduct(string sku) {
		// Sends an empty payload.
		purchaseProduct(sku, string.Empty);
	}
	
	/// <summary>
	/// 商品購入
	/// </summary>
	/// <param name="sku">商品ID</param>
	/// <param name="developerPayload">ペイロード</param>
	public static void purchaseProduct(string sku, string developerPayload) {
		_plugin.Call("purchaseProduct", sku, developerPayload);
	}

	/// <summary>
	/// 商品消費
	/// </summary>
	/// <param name="sku">商品ID</param>
	public static void consumeProduct(string sku) {
		_plugin.Call("consumeProduct", sku);
	}
	
  	public static void setReceiver(string receiver) {
		// Calls a static Java method through the instance.
		_plugin.CallStatic("setReceiver", receiver);
	}
}
