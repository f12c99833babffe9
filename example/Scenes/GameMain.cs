// Scene builder for Scene_GameMain: the main menu (with its market button and prefab), the town's touch handler, the game camera and the player header.
using UnityEngine;
using UnityHost;

namespace Example
{
	static class GameMainScene
	{
		public static void Build()
		{
			GameObject menus = ExampleHost.Root("Menus");
			MainMenuController menu = menus.AddComponent<MainMenuController>();
			menu.marketPrefab = MarketScene.BuildPrefab();
			MarketScene.Button(menus, "ButtonMarket", menus, "OnClickMarket");
			// A banner (the menu's banner list is not in the first commit) opening the market on its item.
			MarketScene.Button(menus, "ButtonBanner", null, "Open").AddComponent<MarketBanner>();
			new GameObject("TouchWorld").AddComponent<TouchWorld>();

			GameObject camera = ExampleHost.Root("Camera (Game)");
			Engine.MarkMainCamera(camera.AddComponent<Camera>());
			camera.AddComponent<UICamera>();

			PlayerInfoController header = ExampleHost.Child(menus, "PlayerInfo").AddComponent<PlayerInfoController>();
			header.labelPlayerName = Label(header.gameObject, "Name");
			header.labelLevel = Label(header.gameObject, "Level");
			header.expBar = ExampleHost.Child(header.gameObject, "ExpBar").AddComponent<UISlider>();
			header.labelExpPercent = Label(header.gameObject, "ExpPercent");
			header.labelMoney = Label(header.gameObject, "Money");
			header.labelTicket = Label(header.gameObject, "Ticket");
		}

		public static UISysFontLabel Label(GameObject parent, string path)
		{
			return ExampleHost.Child(parent, path).AddComponent<UISysFontLabel>();
		}
	}

	/// <summary>A banner's item (template id, 8 hex digits), a scene value; a tap opens the market on it.</summary>
	public class MarketBanner : MonoBehaviour
	{
		public string itemID = "00120041";

		void Open()
		{
			MainMenuController.instance.OnClickBanner(itemID);
		}
	}
}
