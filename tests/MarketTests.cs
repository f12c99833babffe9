using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using MeldavelMC.Unity;
using ServerStandIn;
using Talrora;
using Talrora.Net.App;
using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>
/// The market over Scene_GameMain as the example builds it, on the server stand-in's data: item
/// tabs, ticket-to-coin exchange, leaving the shop, the player header; then the rules they rest on.
/// </summary>
public class MarketTests
{
	/// <summary>
	/// Indexes into Tabs and Listed, so the three must stay in the same order.
	/// </summary>
	const int Special = 0, House = 1, Decoration = 2, Carpet = 3, Planter = 4, Beginner = 5;
	static readonly string[] Tabs = { "ButtonTab10", "ButtonTab00", "ButtonTab02", "ButtonTab04", "ButtonTab08", "ButtonTab18" };
	/// <summary>Each tab's items at town level 3, in view_priority order.</summary>
	static readonly int[][] Listed = {
		new[] { 0x00100003, 0x00100005, 0x00120021 },
		new[] { 0x00120021, 0x00120001, 0x00120061, 0x00120041, 0x00120003, 0x00120071, 0x00120011, 0x00120031 },
		new[] { 0x00100001, 0x00100002 },
		new[] { 0x00130001, 0x00130002 },
		new[] { 0x00110002, 0x00110001 },
		new[] { 0x00110002 },
	};

	/// <summary>Booted on the data (changed first by setUp), with a fresh session's tab and scroll offsets.</summary>
	static ExampleHost Start(Action<ServerState> setUp = null)
	{
		// Each test boots its own host, since the tests change scenes and the server data.
		var host = new ExampleHost();
		// setUp runs before Boot so the login reply already carries the changed data.
		setUp?.Invoke(host.Server.State);
		Assert.True(host.Boot());
		// The selected tab and the scroll offsets are static and outlive a host. Resetting them
		// keeps one test's tab or scroll from leaking into the next.
		Market.SetTab(Market.Tab.Special);
		typeof(Market).GetField("listOffset", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new float[(int)Market.Tab.Max]);
		// Cleared so Played.Last() only sees this test's sounds.
		SoundPlayer.Played.Clear();
		return host;
	}

	static void Tap(ExampleHost host, string path, int frames = 20)
	{
		// The path is the failure message, so a missing object is named.
		Assert.True(host.Tap(path), path);
		host.Frames(frames);
	}

	static ExampleHost Open(int tab = Special, Action<ServerState> setUp = null)
	{
		var host = Start(setUp);
		Tap(host, "ButtonMarket");
		// Opening starts on Special, because Start selected it.
		if (tab != Special) Tap(host, Tabs[tab], 2);
		return host;
	}

	static int[] Tiles()
	{
		// Coin-tab tiles carry MarketItemCoin instead of MarketItem.
		return Market.itemObject.Select(o => o.GetComponent<MarketItem>()?.itemID ?? o.GetComponent<MarketItemCoin>().itemID).ToArray();
	}

	static UISysFontLabel Label(string path)
	{
		return ExampleHost.Find(path).GetComponent<UISysFontLabel>();
	}

	static string Info(string label, string board = "Information00")
	{
		// Special and House describe items on Information00; the other tabs use Information01.
		return Label(board + "(Clone)/Label/" + label).Text;
	}

	static string Popup()
	{
		// Single also checks that exactly one popup is open.
		return PopUpWindow.Opened.Single().Text;
	}

	static string Loc(string key) { return Localization.instance.Get(key); }

	[Fact]
	public void TabsListTheirItemsAndTheCentredTileIsDescribedWithItsScrollKept()
	{
		using var host = Open();
		Assert.Equal(Listed[Special], Tiles());
		Assert.Equal(Loc("ITEM_NAME_00100003"), Info("Label_itemname"));

		Tap(host, Tabs[House], 2);
		// Tiles are 240 apart, so −480 centres index 2, 0x00120061.
		Assert.True(host.Drag("MoveList/Panel", -480));
		host.Frames(2);
		Assert.Equal(Listed[House], Tiles());
		Assert.Equal((Loc("ITEM_NAME_00120061"), Loc("ITEM_TEXT_00120061")), (Info("Label_itemname"), Info("LabelInfo")));
		Assert.Equal(("01H02M05S", "120", "0/2"), (Info("LabelTime"), Info("LabelXP"), Info("Label_number")));
		Assert.Equal(("150", "01H", "6"), (Info("LabelBonusMoney"), Info("LabelBonusTime"), Info("LabelBonusXP")));

		Tap(host, Tabs[Decoration], 2);
		Assert.Equal(Loc("ITEM_NAME_00100001"), Info("Label_itemname", "Information01"));
		Tap(host, Tabs[House], 2);
		Assert.Equal(Loc("ITEM_NAME_00120061"), Info("Label_itemname"));
		// The windmill stands once of its one: its count shows red, the tile its limit mark.
		Assert.True(host.Drag("MoveList/Panel", -720));
		host.Frames(2);
		Assert.Equal("1/1", Info("Label_number"));
		Assert.True(ExampleHost.IsRed(Label("Information00(Clone)/Label/Label_number")));
		Assert.Equal(Loc("MARKET_009"), Label("Grid/Item(Clone)#5/Root/Unlock2/Level").Text);
		Assert.Equal("Lv.5", Label("Grid/Item(Clone)#7/Root/Unlock/Level").Text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ShortPricesAreRedAndOfferTheCoinOrTicketTab()
	{
		using var host = Open(House);
		Assert.True(ExampleHost.IsRed(Label("Grid/Item(Clone)#2/Root/money")));
		Assert.False(ExampleHost.IsRed(Label("Grid/Item(Clone)#1/Root/money")));
		Tap(host, "Grid/Item(Clone)#2/Root");
		Assert.Equal(Loc("MARKET_004"), Popup());
		Tap(host, "PopUpWindow/ButtonYes", 2);
		Assert.Equal(new[] { 0x00170001, 0x00170002, 0x00170003 }, Tiles());

		Tap(host, Tabs[Special], 2);
		// Tile #1 on Special costs 50 tickets against the 30 held.
		Assert.Equal("50", Label("Grid/Item(Clone)#1/Root/money").Text);
		Assert.True(ExampleHost.IsRed(Label("Grid/Item(Clone)#1/Root/money")));
		Tap(host, "Grid/Item(Clone)#1/Root");
		Assert.Equal(Loc("MARKET_005"), Popup());
		Tap(host, "PopUpWindow/ButtonYes", 30);
		Assert.Equal("Scene_MarketTicket", Application.loadedLevelName);
	}

	[Fact]
	public void AnAffordableTileGoesToPlacementAndClosesTheMarket()
	{
		using var host = Open(House);
		Tap(host, "Grid/Item(Clone)#1/Root");

		Assert.Equal((0x00120001, MainMenuController.Mode.Put), (PutMenuController.PutItemID, MainMenuController.instance.mode));
		Assert.Null(Market.instance);
		Assert.True(GameObject.Find("Camera (Game)").camera.enabled);
		Assert.Equal(SoundPlayer.SE.COMMON_OK, SoundPlayer.Played.Last());
		// Nothing is charged at the shop.
		Assert.Equal(12000u, GameDataManager.PlayerInfo.money);
	}

	[Theory]
	[InlineData("00120041", House, 3)]
	[InlineData("00130002", Carpet, 1)]
	[InlineData("00110002", Beginner, 0)]
	[InlineData("00120021", Special, 2)] // shop_tag 10: not a DLC page, so Special
	public void ABannerOpensTheTabOfItsItemCentredOnIt(string banner, int tab, int index)
	{
		using var host = Start();
		ExampleHost.Find("ButtonBanner").GetComponent<MarketBanner>().itemID = banner;
		Tap(host, "ButtonBanner");

		Assert.Equal(Listed[tab], Tiles());
		Assert.Equal(banner, Listed[tab][index].ToString("X8"));
		string board = tab == Special || tab == House ? "Information00" : "Information01";
		Assert.Equal(Loc("ITEM_NAME_" + banner), Info("Label_itemname", board));
		Assert.False(MainMenuController.instance.bMarketFlg);
	}

	[Fact]
	public void TicketsBuyCoinsAndTheServerRecordsTheExchange()
	{
		using var host = Open();
		Tap(host, "ButtonTabCoin", 2);
		Assert.Equal(Loc("ITEM_NAME_00170001"), Label("Information03(Clone)/Label_itemname").Text);
		Tap(host, "Grid/Coin(Clone)#1/Root");
		Assert.Equal(Loc("GARDENING_003"), Popup());
		Tap(host, "PopUpWindow/ButtonYes", 2);

		// 12000 + 11000 coins = 23000, and 30 − 10 tickets = 20.
		Assert.Equal((20u, 23000u), (GameDataManager.PlayerInfo.total_ticket, GameDataManager.PlayerInfo.money));
		foreach (string label in new[] { "PlayerInfo/Ticket", "LabelTicket" }) Assert.Equal("20", Label(label).Text);
		foreach (string label in new[] { "PlayerInfo/Money", "LabelMoney" }) Assert.Equal("23000", Label(label).Text);
		// The server is updated asynchronously, so the test waits for it.
		Assert.True(Engine.RunUntil(() => host.Server.State.Money == 23000));
		Assert.Equal(20, host.Server.State.Tickets);
		Assert.Equal("RequestPaymentChange", host.Server.State.Commands.Last());

		// 50 tickets are more than the 20 left: the ticket tab is offered instead.
		Assert.True(ExampleHost.IsRed(Label("Grid/Coin(Clone)#2/Root/money")));
		Tap(host, "Grid/Coin(Clone)#2/Root");
		Assert.Equal(Loc("MARKET_005"), Popup());
		Tap(host, "PopUpWindow/ButtonYes", 30);
		Assert.Equal("Scene_MarketTicket", Application.loadedLevelName);
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData("ButtonReturn", MainMenuController.Mode.Menu)]
	[InlineData("ButtonCamera", MainMenuController.Mode.Photo)]
	public void BackAndPhotoModeCloseTheMarketOverTheTown(string button, MainMenuController.Mode mode)
	{
		using var host = Open();
		Assert.False(TouchWorld.SharedInstance.IsTouchEnabled);
		Tap(host, button);
		Assert.Equal(mode, MainMenuController.instance.mode);
		Assert.Null(Market.instance);
		Assert.True(TouchWorld.SharedInstance.IsTouchEnabled);
		Assert.True(GameObject.Find("Camera (Game)").GetComponent<UICamera>().enabled);
		Assert.Equal("Scene_GameMain", Application.loadedLevelName);
	}

	[Fact]
	public void AMissingBuildingAtlasClosesTheMarketBehindANotice()
	{
		using var host = Start();
		// Local assets are stored under the MD5 of their name.
		File.Delete(Path.Combine(TalroraApp.SharedInstance.MapAssetManager.LocalDataDirectory, MD5Hash.ComputeHash("Thm_Building_Atlas.dat")));
		Tap(host, "ButtonMarket");
		// Input stays allowed so the notice can be tapped.
		Assert.Equal((Loc("MARKET_011"), true), (Popup(), UICamera.allowInput));
		Tap(host, "PopUpWindow/ButtonOk");
		Assert.Null(Market.instance);
		Assert.Equal(MainMenuController.Mode.Menu, MainMenuController.instance.mode);
		Assert.True(TouchWorld.SharedInstance.IsTouchEnabled);
	}

	[Theory]
	[InlineData("ButtonTab00", true)] // the market reopens over the town on the tab tapped
	[InlineData("ButtonReturn", false)]
	public void LeavingTheTicketSceneReturnsToTheTown(string button, bool market)
	{
		using var host = Open();
		// The test takes no frames here and instead waits until the ticket scene is up and
		// accepting input.
		Tap(host, "ButtonTabTicket", 0);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Scene_MarketTicket" && UICamera.allowInput));
		Tap(host, button, 60);

		Assert.Equal("Scene_GameMain", Application.loadedLevelName);
		Assert.Equal(market, Market.instance != null);
		if (market) Assert.Equal(Listed[House], Tiles());
	}

	[Fact]
	public void TitleSavesAndStopsTheQueueAndLoginStampIsPushed()
	{
		// A fresh cache directory per run, so the second host reads only what the first one saved.
		string caches = Path.Combine(Path.GetTempPath(), "talrora-title-" + Guid.NewGuid().ToString("N"));
		try {
			using (var host = new ExampleHost(caches)) {
				Assert.True(host.Boot());
				Tap(host, "ButtonMarket");
				Tap(host, "ButtonTabCoin", 2);
				// The exchange can't reach the server, so it stays in the queue.
				host.Server.Dispose();
				Tap(host, "Grid/Coin(Clone)#1/Root");
				Tap(host, "PopUpWindow/ButtonYes", 30);
				string save = caches + "/" + MD5Hash.ComputeHash("savedata");
				// Deleted so the file found afterwards can only come from ButtonTitle.
				File.Delete(save);
				Tap(host, "ButtonTitle", 30);
				Assert.Equal("Scene_Title", Application.loadedLevelName);
				Assert.True(File.Exists(save));
				Assert.False(TalroraRequestManager.SharedInstance.IsAsyncQueueSavable);
			}
			// The next start sends the saved exchange once, after its login.
			using (var host = new ExampleHost(caches)) {
				Assert.True(host.Boot());
				Assert.True(Engine.RunUntil(() => host.Server.State.Money == 23000));
				host.Frames(30);
				// The exact list shows the exchange went out once, and only after the login.
				Assert.Equal(new[] { "Login", "RequestPaymentChange" }, host.Server.State.Commands);
				Assert.Equal(20, host.Server.State.Tickets);
			}
		} finally {
			Directory.Delete(caches, true);
		}
		// The caches are gone by now, so this host boots on default data.
		using (var host = Open()) {
			Tap(host, "ButtonLoginStamp", 30);
			Assert.Equal("Scene_LoginStamp", Application.loadedLevelName);
		}
	}

	[Theory]
	[InlineData(300, "3", "25%", 0.25f)]
	[InlineData(12000, "16", "Max", 0f)] // top level: no span left
	public void HeaderShowsLevelExperienceMoneyAndTicketsAndFollowsChanges(int exp, string level, string percent, float bar)
	{
		// With level 3 starting at 250, 300 at 25% puts level 4 at 450: (300 − 250) / (450 − 250)
		// = 0.25.
		using var host = Start(s => s.Experience = exp);
		Assert.Equal((level, percent), (Label("PlayerInfo/Level").Text, Label("PlayerInfo/ExpPercent").Text));
		Assert.Equal(bar, ExampleHost.Find("PlayerInfo/ExpBar").GetComponent<UISlider>().sliderValue, 3);
		GameDataManager.AddMoney(-2000);
		GameDataManager.AddTicket(5);
		// 12000 − 2000 = 10000 and 30 + 5 = 35.
		Assert.Equal(("10000", "35"), (Label("PlayerInfo/Money").Text, Label("PlayerInfo/Ticket").Text));
	}

	[Fact]
	public void EachTabTakesItsCategoryBitsOrFlagsSortedByViewPriority()
	{
		// Decorations (bits 16-23 0x10), less the special ones (Special only) and the undrawn 0x00100004.
		using var host = Open(Decoration);
		Assert.Equal(Listed[Decoration], Tiles());
	}

	[Fact]
	public void FromTownLevel15TheBeginnerTabAndItsItemsAreGone()
	{
		// 9200 experience is town level 15.
		using var host = Start(s => s.Experience = 9200);
		// The Beginner tab is selected beforehand to show the market falls back to Special once
		// that tab is gone.
		Market.SetTab(Market.Tab.Beginner);
		Tap(host, "ButtonMarket");

		Assert.Null(GameObject.Find("ButtonTab18"));
		Assert.Equal(Listed[Special], Tiles());
		Tap(host, Tabs[Planter], 2);
		// 0x00110002 was a beginner item, so Planter drops it too.
		Assert.Equal(new[] { 0x00110001 }, Tiles());
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(0, "--------")]
	[InlineData(65, "01M05S")]
	public void TimesShowHoursMinutesSecondsLeavingOutZeros(int seconds, string text)
	{
		// 65 s is 1 minute 5 seconds, and the zero hours are left out.
		Assert.Equal(text, Market.InformationTimerToString(seconds));
	}

	[Fact]
	public void LimitNumberIsPlacedOverMaxClampedAndBlankWithoutALimit()
	{
		using var host = Start();
		Assert.Equal("1/1", Market.InformationLimitNumber(MapObjectInfo.GetItemFromID(0x00120071)));
		Assert.Equal("0/2", Market.InformationLimitNumber(MapObjectInfo.GetItemFromID(0x00120061)));
		Assert.Equal("", Market.InformationLimitNumber(MapObjectInfo.GetItemFromID(0x00130001)));
		// Two brick roads placed: a limit of one shows 1/1.
		Assert.Equal("1/1", Market.InformationLimitNumber(new MapObjectInfo.Item { ID = 0x00130001, set_max = 1 }));
	}

	[Theory]
	[InlineData(1 | 2 | 4 | 8)] // level lock first: no offer
	[InlineData(8)] // the limit alone
	public void ABlockedTileRefusesInFlagOrder(int flag)
	{
		using var host = Open(House);
		// The flag is set on the tile itself, bypassing the data.
		ExampleHost.Find("Grid/Item(Clone)#1").GetComponent<MarketItem>().unlockFlag = flag;
		Tap(host, "Grid/Item(Clone)#1/Root");

		Assert.Equal(SoundPlayer.SE.COMMON_DISABLE, SoundPlayer.Played.Last());
		Assert.Empty(PopUpWindow.Opened);
		Assert.NotNull(Market.instance);
	}

	[Fact]
	public void CoinsAreCappedAt99999999()
	{
		// 99,998,999 + 11,000 passes the cap.
		using var host = Open(Special, s => s.Money = 99998999);
		Tap(host, "ButtonTabCoin", 2);
		Tap(host, "Grid/Coin(Clone)#1/Root");
		Assert.Equal(Loc("MARKET_014"), Popup());
		// A refused exchange takes no tickets; they stay at 30.
		Assert.Equal(30u, GameDataManager.PlayerInfo.total_ticket);
	}
}
