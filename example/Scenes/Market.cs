// Scene builders for the market (the prefab the main menu opens over Scene_GameMain) and the scenes it leaves for: Scene_Title, Scene_LoginStamp.
using UnityEngine;
using UnityHost;

namespace Example
{
	public static class MarketScene
	{
		/// <summary>
		/// The market prefab: Market with its labels, tab buttons, list panel, information holder,
		/// leave buttons, and the tile and information prefabs it instantiates (no ticket-pack tile).
		/// </summary>
		public static GameObject BuildPrefab()
		{
			return Engine.BuildPrefab("Market", root => {
				Market market = root.AddComponent<Market>();
				market.labelMoney = GameMainScene.Label(root, "LabelMoney");
				market.labelTicket = GameMainScene.Label(root, "LabelTicket");
				Tab(root, "ButtonTab10", "SelectTabSpecial");
				Tab(root, "ButtonTab00", "SelectTabHouse");
				Tab(root, "ButtonTab02", "SelectTabDecoration");
				Tab(root, "ButtonTab04", "SelectTabCarpet");
				Tab(root, "ButtonTab08", "SelectTabPlanter");
				Tab(root, "ButtonTab18", "SelectTabBeginner");
				Button(root, "ButtonTabCoin", root, "_SelectTabCoin");
				Button(root, "ButtonTabTicket", root, "_SelectTabTicket");
				Button(root, "ButtonReturn", root, "ButtonReturn");
				Button(root, "ButtonTitle", root, "ButtonGoToTitle");
				Button(root, "ButtonLoginStamp", root, "OnClickLoginStamp");
				market.goCameraButton = Button(root, "ButtonCamera", root, "OnClickCamera");

				GameObject panel = ExampleHost.Child(root, "MoveList/Panel");
				// The market calls onDragFinished after each list build (outside.md 4.1): here a drag's end does nothing more.
				panel.AddComponent<UIDraggablePanel>().onDragFinished = delegate { };
				ExampleHost.Child(panel, "Grid");
				ExampleHost.Child(root, "Information");

				market.itemPrefab = Tile<MarketItem>("Item", "New2", "Unlock/Level", "Unlock2/Level", "coin");
				market.coinPrefab = Tile<MarketItemCoin>("Coin", "NoPurchase");
				market.information00Prefab = Information("Information00", true);
				market.information01Prefab = market.information05Prefab = market.information06Prefab = Information("Information01", false);
				market.information02Prefab = Information("Information02", false, "Label_itemname", "LabelInfo", "LabelInfo2");
				market.information03Prefab = Information("Information03", false, "Label_itemname");
			});
		}

		/// <summary>A tab button: its image button and Background sprite, tapped to the handler.</summary>
		static void Tab(GameObject root, string name, string handler)
		{
			GameObject tab = Button(root, name, root, handler);
			tab.AddComponent<UIImageButton>();
			ExampleHost.Child(tab, "Background").AddComponent<UISprite>();
		}

		internal static GameObject Button(GameObject parent, string path, GameObject target, string handler)
		{
			GameObject go = ExampleHost.Child(parent, path);
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = handler;
			return go;
		}

		/// <summary>A list tile: Root (tapped), its thumbnail, New mark and price, and the extra children given (labels end in "Level").</summary>
		static GameObject Tile<T>(string name, params string[] extra) where T : Component
		{
			return Engine.BuildPrefab(name, tile => {
				tile.AddComponent<T>();
				GameObject root = ExampleHost.Child(tile, "Root");
				root.AddComponent<UIButtonMessage>();
				ExampleHost.Child(root, "thumbnail").AddComponent<UISprite>();
				ExampleHost.Child(root, "New");
				GameMainScene.Label(root, "money");
				foreach (string path in extra) {
					GameObject go = ExampleHost.Child(root, path);
					if (path.EndsWith("Level")) go.AddComponent<UISysFontLabel>();
					else if (path == "coin") go.AddComponent<UISprite>();
				}
			});
		}

		/// <summary>An information board: the labels Market writes for the centred tile (names given, or the item board's).</summary>
		static GameObject Information(string name, bool bonus, params string[] labels)
		{
			if (labels.Length == 0) labels = bonus
				? new[] { "Label/Label_itemname", "Label/LabelInfo", "Label/LabelTime", "Label/LabelXP", "Label/Label_number", "Label/LabelBonusMoney", "Label/LabelBonusTime", "Label/LabelBonusXP" }
				: new[] { "Label/Label_itemname", "Label/LabelInfo", "Label/LabelTime", "Label/LabelXP", "Label/Label_number" };
			return Engine.BuildPrefab(name, board => {
				foreach (string path in labels) GameMainScene.Label(board, path);
			});
		}

		/// <summary>Scene_Title: the title screen the market's title button goes to; nothing on it is looked up.</summary>
		public static void BuildTitle()
		{
			ExampleHost.Root("Title");
		}

		/// <summary>Scene_LoginStamp: the login stamp card the market's stamp button pushes; nothing on it is looked up.</summary>
		public static void BuildLoginStamp()
		{
			ExampleHost.Root("LoginStamp");
		}
	}
}
