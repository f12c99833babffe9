// Stand-in for the in-app billing Java plugin (jp.co.meldavel.inappbillingplugin): unpaid unless a test approves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.inappbillingplugin.InAppBillingPlugin")]
	public class InAppBillingPlugin
	{
		static InAppBillingPlugin instance;
		static string receiver;
		static int orders;
		static readonly Dictionary<string, string[]> products = new Dictionary<string, string[]>();
		static readonly List<string> approvals = new List<string>();

		/// <summary>Owned, unconsumed purchases: sku -> the purchase reply JSON.</summary>
		public static readonly Dictionary<string, string> Owned = new Dictionary<string, string>();

		public static void HostReset() {
			instance = null;
			receiver = null;
			orders = 0;
			products.Clear();
			// The store's price and title per sku (Android/data/products.json); tests may change them with SetProduct.
			foreach (var p in JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Android", "data", "products.json"))).Properties())
				products[p.Name] = new[] { (string)p.Value["price"], (string)p.Value["title"] };
			approvals.Clear();
			Owned.Clear();
		}

		/// <summary>Test hook: the user pays for the next purchase of this sku.</summary>
		public static void Approve(string sku) {
			approvals.Add(sku);
		}

		/// <summary>Test hook: the store's price label and title of a sku.</summary>
		public static void SetProduct(string sku, string price, string title) {
			products[sku] = new[] { price, title };
		}

		/// <summary>Test hook: an owned purchase (not consumed yet; state 0 paid, 1 cancelled, 2 refunded); returns its reply JSON.</summary>
		public static string Own(string sku, string payload, int state = 0) {
			orders++;
			var data = new JObject {
				["packageName"] = "example.talrora", ["orderId"] = "GPA.0000-" + orders.ToString("D4"),
				["productId"] = sku, ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				["purchaseState"] = state, ["developerPayload"] = payload, ["purchaseToken"] = Guid.NewGuid().ToString("N")
			}.ToString(Formatting.None);
			var signature = Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(data)));
			return Owned[sku] = new JObject { ["purchaseData"] = data, ["signature"] = signature }.ToString(Formatting.None);
		}

		public static InAppBillingPlugin getInstance() {
			return instance ?? (instance = new InAppBillingPlugin());
		}

		public static void setReceiver(string name) {
			receiver = name;
		}

		public void init() {
			Send("billingSupported", "true");
		}

		public void unbindService() {
		}

		public void enableLogging(bool flag) {
		}

		/// <summary>Lists every owned purchase.</summary>
		public void queryInventory(string[] skus) {
			Send("queryInventorySucceeded", "[" + string.Join(",", Owned.Values) + "]");
		}

		public void queryDetails(string[] skus) {
			var list = new JArray();
			foreach (var sku in skus) {
				var details = new JObject { ["productId"] = sku, ["type"] = "inapp" };
				string[] product;
				if (products.TryGetValue(sku, out product)) {
					details["price"] = product[0];
					details["title"] = product[1];
				}
				list.Add(new JObject { ["details"] = details.ToString(Formatting.None) });
			}
			Send("queryDetailsSucceeded", list.ToString(Formatting.None));
		}

		public void purchaseProduct(string sku, string payload) {
			if (Owned.ContainsKey(sku))
				Fail("purchaseFailed", 7, "Item Already Owned");
			else if (!approvals.Remove(sku))
				Fail("purchaseFailed", -1005, "User canceled.");
			else
				Send("purchaseSucceeded", Own(sku, payload));
		}

		public void consumeProduct(string sku) {
			string purchase;
			if (Owned.Remove(sku, out purchase))
				Send("consumePurchaseSucceeded", purchase);
			else
				Fail("consumePurchaseFailed", 8, "Item not owned");
		}

		static void Fail(string method, int response, string message) {
			Send(method, new JObject { ["response"] = response, ["message"] = message }.ToString(Formatting.None));
		}

		static void Send(string method, string text) {
			Engine.UnitySendMessage(receiver ?? "", method, text);
		}
	}
}
