using System;
using System.IO;
using System.Linq;
using Example;
using Talrora;
using Talrora.Net;
using Talrora.Net.Cache;
using Talrora.Net.Command.Status;
using UnityEngine;
using UnityHost;
using Xunit;
using Result = AbstractDownloader.ResultCode;

/// <summary>
/// TalroraApp's start on the server stand-in through the example host: version file, master
/// tables and item catalogue, asset bundles, login and requests.
/// </summary>
public class BootTests
{
	static TalroraApp App { get { return TalroraApp.SharedInstance; } }

	/// <summary>GETs of the CDN under /data/file/{kind}/.</summary>
	static int Downloads(ExampleHost host, string kind)
	{
		// The path segment after the kind is its version, so "item/3/" counts the item files of
		// version 3, and an empty kind counts every file download.
		return host.Server.RequestLog.Count(l => l.StartsWith("GET http://cdn.game-host.example/data/file/" + kind));
	}

	static T Send<T>(T req) where T : TalroraNetRequest
	{
		req.Connect();
		Engine.RunUntil(() => !req.IsConnecting);
		return req;
	}

	static UnityEngine.Object Load(AssetBundleManager manager, string file)
	{
		UnityEngine.Object asset = null;
		bool done = false;
		// The callback may fire on a later frame, so frames run until it has; a callback with no
		// object gives null.
		manager.Load(file, (o, error) => { asset = o; done = true; });
		Engine.RunUntil(() => done);
		return asset;
	}

	[Fact]
	public void FirstStartDownloadsTablesFillsCatalogueAndOpensTheMainQuestOnTheWay()
	{
		using var host = new ExampleHost();
		Assert.True(host.Boot());

		Assert.Equal("Scene_GameMain", Application.loadedLevelName);
		// Each kind is fetched under its current server version: item 3, map 2, gacha 1.
		Assert.Equal((31, 3, 2), (Downloads(host, "item/3/"), Downloads(host, "map/2/"), Downloads(host, "gacha/1/")));
		Assert.True(File.Exists(App.VersionManager.VersionPath));
		foreach (int id in new[] { 0x00120001, 0x00120011, 0x00100001, 0x00130001, 0x00110001, 0x00150001 })
			Assert.NotNull(MapObjectInfo.GetItemFromID(id));
		Assert.NotNull(App.ItemTemplateManager.Get<tm_quest_list>());
		// Login is the only command sent to the server during the start.
		Assert.Equal(new[] { "Login" }, host.Server.State.Commands);
		// The running main quest's story was played and recorded.
		int mainQuest = GameDataManager.QuestList.GetMainQuestId();
		Assert.True(mainQuest > 0 && SaveDataManager.SaveData.questList.IsShowProduction(mainQuest));
		// Billing answered supported, so the store was asked for purchases not yet credited.
		Assert.Contains("queryInventorySucceededEvent", Engine.Log);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LaterStartsLoadTablesFromTheCacheUntilTheirVersionChanges()
	{
		// A unique folder keeps cached tables from leaking between runs; finally deletes it even
		// when an assertion fails.
		string caches = Path.Combine(Path.GetTempPath(), "talrora-boot-" + Guid.NewGuid().ToString("N"));
		try {
			using (var first = new ExampleHost(caches)) Assert.True(first.Boot());
			using (var second = new ExampleHost(caches)) {
				Assert.True(second.Boot());
				// An empty kind matches every file download, so zero means everything came from
				// the cache.
				Assert.Equal(0, Downloads(second, ""));
				Assert.NotNull(App.ItemTemplateManager.Get<tm_shop_info>());
				Assert.NotNull(MapObjectInfo.GetItemFromID(0x00120011));
			}
			using (var third = new ExampleHost(caches)) {
				third.Server.State.BumpVersion("item");
				Assert.True(third.Boot());
				// Only the bumped kind is fetched again, under its new version; the map files stay
				// cached.
				Assert.Equal((31, 0), (Downloads(third, "item/4/"), Downloads(third, "map")));
			}
		} finally {
			Directory.Delete(caches, true);
		}
	}

	[Fact]
	public void UnreachableServerGivesTheVersionError()
	{
		using var host = new ExampleHost();
		// With the server gone before the start, the version request cannot be answered.
		host.Server.Dispose();
		Assert.False(host.Boot());

		Assert.True(App.VersionManager.IsConnectionError);
		Assert.Equal(Localization.instance.Get("TITLE_001"), Assert.Single(PopUpWindow.Opened).Text);
		// A failed start leaves no version file behind.
		Assert.False(File.Exists(App.VersionManager.VersionPath));
	}

	[Fact]
	public void NewerAppOnTheServerOpensTheStoreInstead()
	{
		using var host = new ExampleHost();
		host.Server.State.SetVersion("android", 11);
		Assert.False(host.Boot());

		Assert.Equal(new[] { "http://store.game-host.example/android" }, Engine.OpenedUrls);
		// The start stops before any table or bundle is requested.
		Assert.Equal(0, Downloads(host, ""));
	}

	[Fact]
	public void BundleWithAWrongHashIsNotWrittenAnUnreadableTableFailsAndOkRetriesTheStart()
	{
		using var host = new ExampleHost();
		host.Server.State.CorruptBundles.Add("Thm_Building_Atlas.dat");
		host.Server.State.CorruptBundles.Add("tm_quest_list");
		Assert.False(host.Boot());

		AssetBundleManager map = App.MapAssetManager;
		// Bundles are stored locally under the MD5 hash of their file name.
		string atlas = Path.Combine(map.LocalDataDirectory, MD5Hash.ComputeHash("Thm_Building_Atlas.dat"));
		// The bundle with the wrong hash gives ErrorFileHash, the unreadable table ErrorUnknown.
		Assert.Equal((Result.ErrorFileHash, Result.ErrorUnknown), (map.Result, App.ItemTemplateManager.Result));
		Assert.False(App.ItemTemplateManager.IsConnecting);
		Assert.False(File.Exists(atlas));
		Assert.False(File.Exists(App.VersionManager.VersionPath));

		host.Server.State.CorruptBundles.Clear();
		// OK on the error popup retries the start.
		Assert.True(host.Tap("PopUpWindow/ButtonOk"));
		Assert.True(host.RunToMainMenu());
		Assert.True(File.Exists(atlas));
		Assert.True(File.Exists(App.VersionManager.VersionPath));
	}

	[Fact]
	public void RefusedLoginRetriesTheStartWithoutDownloadingTheTablesAgain()
	{
		using var host = new ExampleHost();
		TalroraNetRequest.PlayerID = 1; // not the server's player
		Assert.False(host.Boot());
		Assert.Equal(Localization.instance.Get("TITLE_001"), Assert.Single(PopUpWindow.Opened).Text);

		TalroraNetRequest.PlayerID = 0;
		Assert.True(host.Tap("PopUpWindow/ButtonOk"));
		Assert.True(host.RunToMainMenu());
		// Still 31 in all: the tables fetched by the refused attempt are reused on the retry.
		Assert.Equal(31, Downloads(host, "item/"));
	}

	[Fact]
	public void FullDiskStopsBundleDownloads()
	{
		using var host = new ExampleHost();
		AndroidStandIn.SysDevice.FreeSize = 0;
		Assert.False(host.Boot());

		Assert.Equal(Result.ErrorFreeSize, App.MapAssetManager.Result);
		Assert.Empty(Directory.GetFiles(App.MapAssetManager.LocalDataDirectory));
		Assert.Equal(1, Downloads(host, "map"));
	}

	[Fact]
	public void BundlesLoadThroughTheCacheUntilClearCacheAll()
	{
		using var host = new ExampleHost();
		Assert.True(host.Boot());
		AssetBundleManager map = App.MapAssetManager;

		var house = (GameObject)Load(map, "00120011.dat");
		Assert.NotNull(house.transform.Find("Shadow"));
		// A second load of the same name returns the cached object.
		Assert.Same(house, Load(map, "00120011.dat"));
		MCCoroutineObject.ExecCoroutine(map.ClearCacheAll());
		// ClearCacheAll is a coroutine; two frames let it run.
		host.Frames(2);
		Assert.NotSame(house, Load(map, "00120011.dat"));
		Assert.NotNull(((GameObject)Load(map, "Thm_Building_Atlas.dat")).GetComponent<UIAtlas>());
		Assert.Null(Load(map, "Missing.dat"));
		// Character bundles come from the streaming assets, never downloaded.
		AssetBundleManager chara = App.CharaAssetManager;
		Assert.NotNull(((GameObject)Load(chara, "Chara_Cat.dat")).transform.Find("Talk"));

		// A character still loading keeps ClearCacheAll waiting, though a gacha bundle loaded meanwhile.
		UnityEngine.Object dog = null;
		// The dog load is started inside the lock and only awaited after it, so it is still
		// pending while ClearCacheAll runs.
		lock (host.Server.State) {
			chara.Load("Chara_Dog.dat", (o, error) => dog = o);
			Assert.NotNull(Load(App.GachaAssetManager, "Gacha_00000001.dat"));
			MCCoroutineObject.ExecCoroutine(chara.ClearCacheAll());
			host.Frames(2);
		}
		// RunUntil reports whether the condition was met.
		Assert.True(Engine.RunUntil(() => dog != null));
		// An unreadable bundle calls back with nothing, and the next load reads it again.
		host.Server.State.CorruptBundles.Add("Chara_Cat.dat");
		Assert.Null(Load(chara, "Chara_Cat.dat"));
		host.Server.State.CorruptBundles.Clear();
		Assert.NotNull(Load(chara, "Chara_Cat.dat"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LoginReplyFillsGameDataAndTheHeaderShowsIt()
	{
		using var host = new ExampleHost();
		var state = host.Server.State;
		(state.Money, state.Tickets) = (4321, 77);
		Assert.True(host.Boot());

		roc_player_info player = GameDataManager.PlayerInfo;
		roc_town_info town = GameDataManager.TownInfo;
		Assert.Equal((10001u, "Hana", 4321u, 77u), (player.player_id, player.player_name, player.money, player.total_ticket));
		Assert.Equal((state.Level, state.Level, (uint)state.Experience), (town.level, player.town_level, town.experience));
		Assert.Equal(5u, GameDataManager.TotalInfo.login_count);
		Assert.Equal(2, MapObjectPutList.GetItemBuildCount(0x00130001));
		// The login reply's player object is the very instance held in the net cache.
		Assert.Same(player, TalroraNetCache.SharedInstance.Get(TalroraNetCommand.Login)[ServerClassCode.roc_player_info]);
		Assert.Equal((state.PlayerId, state.SessionId), (TalroraNetRequest.PlayerID, TalroraNetRequest.SessionID));
		// Shown texts come back as paths under their menu, such as "Menus/PlayerInfo/Money: 4321".
		var shown = host.Show();
		foreach (string line in new[] { "Level: " + state.Level, "Money: 4321", "Ticket: 77" })
			Assert.Contains("Menus/PlayerInfo/" + line, shown);
	}

	[Fact]
	public void RefusedRequestKeepsItsResponseAndALostOneHasNone()
	{
		using var host = new ExampleHost();
		Assert.True(host.Boot());

		// The server refuses this purchase start; the response is still kept, with an empty
		// Result.
		var refused = Send(new ReqAndroidPaymentStart { item_template_id = 1 });
		Assert.True(refused.IsError);
		Assert.Equal(ResultCode.Error, refused.Response.ResultCode);
		Assert.Empty(refused.Response.Result);
		// A session ID the server did not issue makes the next request fail with InvalidSession.
		TalroraNetRequest.SessionID++;
		var stale = Send(new ReqGetAndroidShopList());
		Assert.True(stale.IsError);
		Assert.Equal(ResultCode.InvalidSession, stale.Response.ResultCode);
		// With the server gone no reply arrives, so the request has no response at all.
		host.Server.Dispose();
		var lost = Send(new ReqGetAndroidShopList());
		Assert.True(lost.IsError);
		Assert.Null(lost.Response);
	}
}
