using System;
using System.Linq;
using AndroidStandIn;
using Example;
using ServerStandIn;
using Talrora;
using Talrora.Net;
using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>
/// Ticket packs in Scene_MarketTicket as the example builds it, on the server and billing
/// stand-ins: buying a pack, purchases left unfinished at start, the free-ticket offer; then the
/// rules and failures they rest on.
/// </summary>
public class TicketTests
{
	/// <summary>A pack's store product id is this and the last digit of its template id (0x0021000N).</summary>
	const string Sku = "talrora.tickets.0024000";
	/// <summary>The tiles at town level 3 with the reward flag: the free tile, then the packs with the store's prices.</summary>
	static readonly string[] Listed = { "free ", "00210000 ¥99", "00210001 ¥250", "00210002 ¥450", "00210003 ¥850", "00210007 ¥100" };

	static ExampleHost Start(Action<ServerState> setUp = null)
	{
		var host = new ExampleHost();
		setUp?.Invoke(host.Server.State);
		Assert.True(host.Boot());
		Market.SetTab(Market.Tab.Special);
		TapjoyPlugin.IsEnable = false;
		TapjoyPlugin.Calls.Clear();
		SoundPlayer.Played.Clear();
		return host;
	}

	/// <summary>Booted (then prepared), the market opened and its ticket tab tapped, run until the ticket scene is ready.</summary>
	static ExampleHost Open(Action<ServerState> setUp = null, Action prepare = null)
	{
		var host = Start(setUp);
		prepare?.Invoke();
		Tap(host, "ButtonMarket");
		Tap(host, "ButtonTabTicket", 0);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Scene_MarketTicket" && UICamera.allowInput
			&& (ExampleHost.Find("Grid/Purchase(Clone)") != null || PopUpWindow.Opened.Count > 0)));
		host.Frames(2);
		return host;
	}

	static void Tap(ExampleHost host, string path, int frames = 20)
	{
		Assert.True(host.Tap(path), path);
		host.Frames(frames);
	}

	/// <summary>Taps the pack tile and runs until the store flow has ended (input back).</summary>
	static void Buy(ExampleHost host, int tile)
	{
		Tap(host, "Grid/Purchase(Clone)#" + tile + "/Root", 1);
		Assert.True(Engine.RunUntil(() => UICamera.allowInput && GameObject.Find("SystematicLoading") == null));
		host.Frames(5);
	}

	static MarketItemPurchase[] Items()
	{
		return Market.itemObject.Select(o => o.GetComponent<MarketItemPurchase>()).ToArray();
	}

	static string[] Tiles()
	{
		return Items().Select(i => (i.IsRewardItem ? "free" : i.ID.ToString("X8")) + " " + i.goMoney.GetComponent<UISysFontLabel>().Text).ToArray();
	}

	/// <summary>Per tile: its thumbnail dimmed and its (active) NoPurchase label telling the limit.</summary>
	static bool[] Greyed()
	{
		return Items().Select(i => i.goThumbnail.GetComponent<UISprite>().color.r == 0.5f
			&& i.goNoPurchase.GetComponentInChildren<UISysFontLabel>()?.Text == Loc("MARKET_009")).ToArray();
	}

	static string Popup() { return PopUpWindow.Opened.SingleOrDefault()?.Text; }

	static string Loc(string key) { return Localization.instance.Get(key); }

	static string Label(string path) { return ExampleHost.Find(path).GetComponent<UISysFontLabel>().Text; }

	[Fact]
	public void BuyingAPackCreditsTheServersTicketsOnceAndThanks()
	{
		using var host = Open();
		Assert.Equal(Listed, Tiles());
		InAppBillingPlugin.Approve(Sku + "1");
		Buy(host, 2);

		Assert.Equal(Loc("MARKET_010"), Popup());
		Assert.Equal((43L, 43u), (host.Server.State.Tickets, GameDataManager.PlayerInfo.total_ticket));
		Assert.Single(host.Server.State.CreditedReceipts);
		Assert.Empty(InAppBillingPlugin.Owned);
		Assert.Equal("43", Label("Market(Clone)/LabelTicket"));
		Assert.Equal(new[] { "Sale", Sku + "1" }, AdXTracking.Events.Last().Skip(1).Take(2));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APurchaseLeftUnfinishedIsCreditedOnceAtTheNextStart()
	{
		using var host = Start();
		string receipt = StartPayment(0x00210003);
		InAppBillingPlugin.Own(Sku + "3", receipt);
		Restart();

		Assert.Equal((80L, 80u), (host.Server.State.Tickets, GameDataManager.PlayerInfo.total_ticket));
		Assert.Equal(new[] { receipt }, host.Server.State.CreditedReceipts);
		Assert.Empty(PopUpWindow.Opened);
	}

	/// <summary>A receipt started on the server as the tile's purchase starts it.</summary>
	static string StartPayment(int pack)
	{
		var req = new ReqAndroidPaymentStart { item_template_id = pack };
		req.Connect();
		Assert.True(Engine.RunUntil(() => !req.IsConnecting));
		return ((roc_payment_android_start)req.Response.Result[ServerClassCode.roc_payment_android_start]).talrora_receipt_id;
	}

	/// <summary>The game starts again in the same process (the store keeps what it owns) until nothing is owned.</summary>
	static void Restart()
	{
		TalroraApp.Start();
		Assert.True(Engine.RunUntil(() => InAppBillingPlugin.Owned.Count == 0 && !StoreKitEventListener.IsInventoryProccessing));
		Engine.Step();
		Engine.Step();
	}

	[Fact]
	public void TheFreeTicketTileAsksTheServerThenOpensTheRewardAds()
	{
		using var host = Open();
		Assert.Equal(Loc("MARKET_017"), Label("Information02(Clone)/Label_itemname"));
		Tap(host, "Grid/Purchase(Clone)#0/Root", 40);

		Assert.Equal("RequestTapRewardQuaryInfo", host.Server.State.Commands.Last());
		Assert.Equal("Scene_RewardAds", Application.loadedLevelName);
		Assert.Empty(TapjoyPlugin.Calls);
	}

	[Fact]
	public void TheTestProductIsLeftOutAndBeginnerPacksOnlyBelowLevel15()
	{
		// Town level 15: no beginner pack.
		using var host = Open(s => s.Experience = 9200);
		Assert.Equal(Listed.Take(5), Tiles());
	}

	[Fact]
	public void PacksPassing9999TicketsAreGreyedRefusedAndRegreyedAfterAPurchase()
	{
		using var host = Open(s => s.Tickets = 9960);
		Assert.Equal(new[] { false, false, false, false, true, false }, Greyed());
		Tap(host, "Grid/Purchase(Clone)#4/Root");
		Assert.Equal(SoundPlayer.SE.COMMON_DISABLE, SoundPlayer.Played.Last());
		Assert.DoesNotContain("RequestAndroidPaymentStart", host.Server.State.Commands);

		InAppBillingPlugin.Approve(Sku + "2");
		Buy(host, 3);
		Assert.Equal(9985L, host.Server.State.Tickets);
		Assert.Equal("9985", Label("Market(Clone)/LabelTicket"));
		Assert.Equal(new[] { false, false, false, true, true, true }, Greyed());
	}

	[Theory]
	[InlineData(false, null)] // unpaid: the store answers a user cancel (-1005)
	[InlineData(true, "(7)")] // already owned
	public void AStoreFailureShowsItsCodeAndACancelNothingWithNoTickets(bool owned, string code)
	{
		using var host = Open();
		if (owned) InAppBillingPlugin.Own(Sku + "0", "elsewhere");
		Buy(host, 1);

		Assert.Equal(code == null ? null : Loc("MARKET_008") + code, Popup());
		Assert.Equal((30L, 30u), (host.Server.State.Tickets, GameDataManager.PlayerInfo.total_ticket));
		Assert.DoesNotContain("PAYMENT_END_ANDROID", host.Server.State.Commands);
		Assert.False(GameMainManager.bDisableFixTime);
	}

	[Fact]
	public void WithoutPaymentTheTicketTabShowsMarket007()
	{
		using var host = Start();
		Engine.UnitySendMessage("IABReceiver", "billingSupported", "false");
		host.Frames(1);
		Tap(host, "ButtonMarket");
		Tap(host, "ButtonTabTicket", 40);

		Assert.Equal(Loc("MARKET_007"), Popup());
		Assert.Null(ExampleHost.Find("Grid/Purchase(Clone)"));
		Assert.DoesNotContain("GetAndroidShopList", host.Server.State.Commands);
	}

	[Fact]
	public void AtStartAnAlreadyCreditedReceiptIsOnlyConsumedAndACancelledOneConsumedUncredited()
	{
		using var host = Start();
		string receipt = StartPayment(0x00210000);
		InAppBillingPlugin.Own(Sku + "0", receipt);
		Restart();
		InAppBillingPlugin.Own(Sku + "0", receipt);
		InAppBillingPlugin.Own(Sku + "1", StartPayment(0x00210001), 1);
		Restart();

		Assert.Equal((35L, 35u), (host.Server.State.Tickets, GameDataManager.PlayerInfo.total_ticket));
		Assert.Equal(2, host.Server.State.Commands.Count(c => c == "PAYMENT_END_ANDROID"));
		Assert.Single(host.Server.State.CreditedReceipts);
	}

	[Fact]
	public void PauseResumeAndReenablingKeepOneSetOfStoreHandlers()
	{
		using var host = Open();
		GameObject listener = GameObject.Find("StoreKitEventListener");
		Engine.Pause(true);
		Engine.Pause(false);
		Engine.Pause(false);
		listener.SetActive(false);
		listener.SetActive(true);
		Engine.Pause(false);
		InAppBillingPlugin.Approve(Sku + "0");
		Buy(host, 1);

		Assert.Equal(Loc("MARKET_010"), Popup());
		Assert.Equal((35L, 35u), (host.Server.State.Tickets, GameDataManager.PlayerInfo.total_ticket));
		Assert.Equal(1, host.Server.State.Commands.Count(c => c == "PAYMENT_END_ANDROID"));
	}

	[Theory]
	[InlineData(true, SystemLanguage.Japanese, 1)] // Tapjoy's offers come first
	[InlineData(false, SystemLanguage.English, 1)] // neither: no free tile
	[InlineData(true, SystemLanguage.Japanese, 0)] // no reward flag: no free tile
	public void TheFreeTileNeedsTheFlagAndTapjoyOrJapaneseAndTapjoysOffersComeFirst(bool tapjoy, SystemLanguage language, uint flag)
	{
		using var host = Open(prepare: () => {
			TapjoyPlugin.IsEnable = tapjoy;
			Engine.Settings.Language = language;
			GameDataManager.PlayerInfo.reward_flag = flag;
		});
		bool tile = flag == 1 && (tapjoy || language == SystemLanguage.Japanese);
		Assert.Equal(Listed.Skip(tile ? 0 : 1), Tiles());
		if (!tile) return;
		Tap(host, "Grid/Purchase(Clone)#0/Root", 40);

		Assert.Equal("RequestTapRewardQuaryInfo", host.Server.State.Commands.Last());
		Assert.Equal(new[] { "SetUserID " + GameDataManager.PlayerInfo.player_id, "ShowOffers" }, TapjoyPlugin.Calls);
		Assert.Equal("Scene_MarketTicket", Application.loadedLevelName);
		Assert.True(UICamera.allowInput);
	}
}
