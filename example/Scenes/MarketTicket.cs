// Scene builders for Scene_MarketTicket (the market on its ticket tab, with the store's pack tiles) and Scene_RewardAds (the free-ticket ads the reward tile opens).
using UnityEngine;
using UnityHost;

namespace Example
{
	static class MarketTicketScene
	{
		/// <summary>
		/// The market prefab's copy, given the pack tile prefab. The store listener it needs is the
		/// host's, kept through scene loads.
		/// </summary>
		public static void Build()
		{
			GameObject prefab = MarketScene.BuildPrefab();
			prefab.GetComponent<Market>().purchaseItemPrefab = Engine.BuildPrefab("Purchase", tile => {
				MarketItemPurchase item = tile.AddComponent<MarketItemPurchase>();
				GameObject root = ExampleHost.Child(tile, "Root");
				root.AddComponent<UIButtonMessage>();
				item.goThumbnail = ExampleHost.Child(root, "thumbnail");
				item.goThumbnail.AddComponent<UISprite>();
				item.goMoney = GameMainScene.Label(root, "money").gameObject;
				item.goNew = ExampleHost.Child(root, "New");
				item.goNew2 = ExampleHost.Child(root, "New2");
				item.goNoPurchase = ExampleHost.Child(root, "NoPurchase");
				GameMainScene.Label(item.goNoPurchase, "Label");
			});
			GameObject market = Object.Instantiate(prefab) as GameObject;
			market.transform.parent = ExampleHost.Root("MarketTicket").transform;
		}

		/// <summary>Scene_RewardAds: the reward ads page; nothing on it is looked up.</summary>
		public static void BuildRewardAds()
		{
			ExampleHost.Root("RewardAds");
		}
	}
}
