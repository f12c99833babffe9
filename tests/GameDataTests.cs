using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using MeldavelMC.Unity;
using Talrora;
using Talrora.Net;
using Xunit;

/// <summary>One start for the whole class: the master tables and the login reply as TalroraApp loaded them.</summary>
public class GameDataHost : IDisposable
{
	/// <summary>
	/// One boot serves every test in the class, so any table or list a test changes stays changed
	/// for the tests after it unless the test puts it back.
	/// </summary>
	public readonly ExampleHost Host = new ExampleHost();

	public GameDataHost()
	{
		// Boot reports failure by returning false; throwing here fails the fixture instead of
		// running every test on tables that never loaded.
		if (!Host.Boot()) throw new InvalidOperationException("the start failed");
	}

	public void Dispose() { Host.Dispose(); }
}

/// <summary>
/// The queries beside the master tables' and the server lists' Parse, on the server stand-in's
/// data; lists no command sends are parsed from the entry bytes the stand-in packs.
/// </summary>
public class GameDataTests : IClassFixture<GameDataHost>
{
	readonly ExampleHost host;

	public GameDataTests(GameDataHost fixture) { host = fixture.Host; }

	/// <summary>
	/// Tables come from the shared ItemTemplateManager, as TalroraApp loaded them at boot.
	/// </summary>
	static T Table<T>() where T : IMsgPack { return TalroraApp.SharedInstance.ItemTemplateManager.Get<T>(); }

	T List<T>(ServerClassCode code, string list) where T : IMsgPack, new()
	{
		// Lists that no command sends are parsed from the bytes the server state packs for the
		// class code and list name.
		return MsgPackHelper.Parse<T>(host.Server.State.PackList((int)code, list));
	}

	/// <summary>The query's answer with the client's server clock at t (asked again if the second turned meanwhile).</summary>
	static T At<T>(long t, Func<T> query)
	{
		// The client's server clock keeps running after it is set. If the second turned while the
		// query ran, the query may have seen t + 1, so the loop sets t and asks again.
		while (true) {
			MCSystem.SetServerTime(t);
			T answer = query();
			// The cast drops the fraction, so any reading within the second t counts as t.
			if ((long)MCSystem.GetUnixTimeServerTime() == t) return answer;
		}
	}

	/// <summary>
	/// Answers come back in the order of the times given.
	/// </summary>
	static T[] At<T>(Func<T> query, params long[] times) { return times.Select(t => At(t, query)).ToArray(); }

	/// <summary>How often each id came up in n draws.</summary>
	static Dictionary<int, int> Draws(int n, Func<int> draw)
	{
		return Enumerable.Range(0, n).Select(_ => draw()).GroupBy(id => id).ToDictionary(g => g.Key, g => g.Count());
	}

	[Fact]
	public void NpcShopRowsOpenInTheirWindowAndTellTheirTags()
	{
		var shop = Table<tm_npc_shop_list>();
		var always = shop.Get(0x00120001);
		var running = shop.Get(0x00120041);
		var ended = shop.Get(0x00120051);
		// A tuple lets one clock setting answer all three rows at once.
		Func<(bool, bool, bool)> open = () => (always.IsOpen(), running.IsOpen(), ended.IsOpen());

		// An unknown id gives null, not an exception.
		Assert.Null(shop.Get(0x00129999));
		// Zero = no bound; both bounds count as open.
		Assert.Equal(new[] { (true, false, false), (true, true, true), (true, true, true), (true, true, false), (true, false, false) },
			At(open, 1399999999, 1400000000, 1500000000, 1500000001, 2000000001));
		// Tens digit: special; ones digit: the tag.
		Assert.Equal(new[] { (false, 0), (true, 0), (false, 9) },
			new[] { 0x00120001, 0x00120021, 0x00110002 }.Select(id => (shop.Get(id).IsSpecial(), shop.Get(id).ShopTag)));
	}

	[Fact]
	public void UnlockTriggersGateByTownLevelAndListEachLevelsItems()
	{
		var unlock = Table<tm_unlock_trigger_info>();
		roc_town_info town = GameDataManager.TownInfo;
		// The level is kept so it can be put back at the end; the town is shared with the other
		// tests of this class.
		short level = town.level;
		Assert.Equal(3, level);

		Assert.True(unlock.GetFromID(0x00120011).Unlock());
		var rules = unlock.GetsFromID(0x00120031);
		Assert.Equal(new[] { 0, 4 }, rules.Select(r => r.unlock_type));
		// GetFromID gives the first of GetsFromID's rules, the same instance.
		Assert.Same(rules[0], unlock.GetFromID(0x00120031));
		// Only the town-level type is gated here.
		Assert.Equal((false, true), (rules[0].Unlock(), rules[1].Unlock()));
		town.level = 5;
		Assert.True(rules[0].Unlock());
		town.level = level;
		Assert.True(unlock.GetFromID(0x00300005).IsType(ServerDefine.UNLOCK_TYPE_QUEST_CLEAR));
		// With no rule, the single lookup gives null and the list lookup gives an empty list.
		Assert.Null(unlock.GetFromID(0x00120001));
		Assert.Empty(unlock.GetsFromID(0x00120001));

		// Town-level rules of exactly that level.
		Assert.Equal(new[] { 0x00120011, 0x00150002 }, unlock.GetUnlockTownLevelItems(2).Select(r => r.item_template_id));
		Assert.Same(rules[0], Assert.Single(unlock.GetUnlockTownLevelItems(5)));
		// Level 3 matches nothing, so the level has to be equal, not reached.
		Assert.Empty(unlock.GetUnlockTownLevelItems(3));
	}

	[Fact]
	public void TownLevelAndExperienceFollowTheThresholds()
	{
		var levels = Table<tm_town_levelup_info>();

		// 99 is still level 1 and 100 reaches 2. Past the top, level 16 holds even at
		// uint.MaxValue.
		Assert.Equal(new short[] { 1, 1, 2, 3, 16, 16 }, new uint[] { 0, 99, 100, 300, 11000, uint.MaxValue }.Select(levels.GetLevel));
		// Levels 0 and 1 both start at 0, and anything from 16 up gives the top threshold, 11000.
		Assert.Equal(new uint[] { 0, 0, 250, 11000, 11000 }, new short[] { 0, 1, 3, 16, 20 }.Select(levels.GetExp));
		Assert.Equal(400, levels.GetFromLv(5).add_money);
		Assert.Same(levels.items[0], levels.GetFromLv(1));
		// Level 16 is the last row, so 17 has none.
		Assert.Null(levels.GetFromLv(17));
		// The login reply's town agrees with the table.
		roc_town_info town = GameDataManager.TownInfo;
		// The next threshold is read at level + 1. The cast is needed because short + int is int.
		Assert.Equal((levels.GetLevel(town.experience), levels.GetExp(town.level), levels.GetExp((short)(town.level + 1))),
			(town.level, town.base_exp, town.next_exp));
	}

	[Fact]
	public void GachaListsShowOpenCountDownAndRecordPlays()
	{
		var gachas = Table<tm_gacha_list>();
		var always = gachas.Get(1);
		var limited = gachas.Get(2);

		// Gacha 3 exists but is not displayed; its draw_flag is 0.
		Assert.Equal(new uint[] { 2, 1 }, gachas.GetDisplayItems().Select(g => g.Id));
		Assert.Equal(0, gachas.Get(3).draw_flag);
		Assert.Null(gachas.Get(9));
		// The limited gacha is open at both of its bounds, 1600000000 and 1800000000.
		Assert.Equal(new[] { (true, false), (true, true), (true, true), (true, false) },
			At(() => (always.IsOpen(), limited.IsOpen()), 1599999999, 1600000000, 1800000000, 1800000001));
		// Whole days left, at least 1.
		Assert.Equal(new[] { 2, 1, 1, 1 }, At(limited.LeftDay, 1800000000 - 200000, 1800000000 - 90000, 1800000000, 1800000001));

		var items = Table<tm_gacha_item_list>();
		Assert.Equal(new short[] { 0, 1, 2 }, items.Gets(1).Select(i => i.Index));
		Assert.Empty(items.Gets(3));
		Assert.Equal((3, 1), (items.Get(1, 2).rarity, items.Get(2, 0).get_ticket));
		// Gacha 2 has no item at index 1.
		Assert.Null(items.Get(2, 1));

		var plays = List<roc_gacha_list>(ServerClassCode.roc_gacha_list, "gacha_list");
		plays.Init();
		Assert.Equal((3u, (short)0), (plays.Get(1).play_count, plays.Get(1).first_payment_flag));
		// Each play adds one to play_count and sets first_payment_flag. Gacha 2 had no record, so
		// its first play starts one at 1; gacha 3 stays absent.
		plays.Play(1);
		plays.Play(2);
		Assert.Equal(new[] { (4u, (short)1), (1u, (short)1) }, new uint[] { 1, 2 }.Select(id => (plays.Get(id).play_count, plays.Get(id).first_payment_flag)));
		Assert.Null(plays.Get(3));

		var got = List<roc_gacha_play_list>(ServerClassCode.roc_gacha_play_list, "gacha_play_list");
		got.Init();
		// Entries keep their order and new indexes go last. Index 0 goes from 2 to 3. Index 2 is
		// already at short.MaxValue and stays there rather than wrapping.
		foreach (short index in new short[] { 0, 2, 1 }) got.AddItem(1, index);
		Assert.Equal(new[] { (0, 3), (2, short.MaxValue), (1, 1) }, got.GetItemsById(1).Select(p => ((int)p.get_index, (int)p.get_count)));
		// GetItem returns the entry itself, not a copy.
		Assert.Same(got.GetItemsById(1)[2], got.GetItem(1, 1));
		Assert.Empty(got.GetItemsById(2));
		Assert.Null(got.GetItem(2, 0));
	}

	[Fact]
	public void LoginBonusOpensInsideItsTimesAndListsItsDays()
	{
		var bonuses = Table<tm_login_bonus_info>();

		Assert.Null(bonuses.Get(3));
		// Both bounds count as closed.
		Assert.Equal(new[] { false, true, true, false }, At(bonuses.Get(2).IsOpen, 1600000000, 1600000001, 1799999999, 1800000000));
		var items = Table<tm_login_bonus_item_info>();
		// Items come in login_count order.
		Assert.Equal(new[] { 1, 2, 7 }, items.GetItems(1).Select(i => i.login_count));
		Assert.Equal(1, Assert.Single(items.GetItems(2)).get_ticket);
		Assert.Empty(items.GetItems(3));
	}

	[Fact]
	public void MinigameEventsTimedGamesAndFreePlayFollowTheServerClock()
	{
		var events = Table<tm_minigame_event_item>();
		// -1 stands for no current event.
		Func<uint, long, int> eventAt = (game, t) => At(t, () => events.GetCurrentEvent(game))?.event_id ?? -1;

		// A dated event while open (the first listed wins an overlap), else the undated one.
		Assert.Equal(new[] { 0, 1, 1, 2, 0 }, new long[] { 1599999999, 1600000000, 1680000000, 1700000001, 1800000001 }.Select(t => eventAt(1, t)));
		// Game 2's event lasts through 1600000100 inclusive. Game 9 has no events at all.
		Assert.Equal((3, -1, -1), (eventAt(2, 1600000100), eventAt(2, 1600000101), eventAt(9, 1600000050)));

		var infos = Table<tm_minigame_info>();
		// At t = 1 game 1 is still open, so it has no time window.
		Assert.True(At(1, infos.Get(1).IsTimeEventOpen));
		Assert.Equal(new[] { false, true, true, false }, At(infos.Get(2).IsTimeEventOpen, 1599999999, 1600000000, 1700000000, 1700000001));
		Assert.Null(infos.Get(9));

		// Last played 1700000000; the day (Japan time) turns at 1700060400.
		minigame_info played = List<roc_minigame_list>(ServerClassCode.roc_minigame_list, "minigame_list").roc_minigame_info[0];
		// One second before the turn of the day it is still the same day, so free play returns
		// only at 1700060400.
		Assert.Equal(new[] { false, false, true }, At(() => played.IsFreePlay, 1700000000, 1700060399, 1700060400));
	}

	[Fact]
	public void MinigameTablesAnswerPerGame()
	{
		Assert.Equal(300, Table<tm_minigame_info_0>().Get(1).recovery_time);
		Assert.Null(Table<tm_minigame_info_0>().Get(2));
		Assert.Equal(4, Table<tm_minigame_levelup_info_0>().Get(2).drop_kind_num);
		Assert.Null(Table<tm_minigame_levelup_info_0>().Get(3));

		var ranks = Table<tm_minigame_rank_info>();
		// Ranks come in rank order, and rank 1 needs no score.
		Assert.Equal(new[] { (1, 0), (2, 800) }, ranks.Get(2).Select(r => (r.rank, r.rank_score)));
		Assert.Equal(new[] { 1, 2 }, ranks.Get(1).Select(r => r.rank));
		Assert.Empty(ranks.Get(9));

		var shop = Table<tm_minigame_shop_list>();
		// The shop is keyed by game and item together, so the same item can carry a different
		// count per game.
		Assert.Equal((1, 2), (shop.Get(1, 0x00100001).count, shop.Get(2, 0x00100001).count));
		Assert.Null(shop.Get(1, 0x00100002));
	}

	[Fact]
	public void CharactersGroupByKind()
	{
		var charas = Table<tm_character_list>();

		Assert.Equal(new[] { CharacterKind.Kitty, CharacterKind.NaviCat, CharacterKind.Mory, CharacterKind.Guest },
			new uint[] { 0x600000, 0x600001, 0x60000F, 0x600002 }.Select(id => charas.GetFromID(id).Kind));
		Assert.Equal(new uint[] { 0x60000F }, charas.GetItems(CharacterKind.Mory).Select(c => c.Id));
		var guests = charas.GetItems(CharacterKind.Guest);
		Assert.Contains(guests, c => c.Id == 0x600002);
		// Every character that is not Kitty, NaviCat or Mory is a guest, and those three kinds
		// have one character each.
		Assert.Equal(charas.ItemCount - 3, guests.Count);
		Assert.Equal(10, charas.GetFromID(0x60000F).pretty_value);
		Assert.Null(charas.GetFromID(0x600009));
		Assert.Equal(0x600000u, charas.GetFromIndex(0).Id);
		// Indexes out of range, on either side, give null.
		Assert.Null(charas.GetFromIndex(-1));
		Assert.Null(charas.GetFromIndex(charas.ItemCount));
	}

	[Fact]
	public void TapBonusesDrawByWeight()
	{
		var chara = Table<tm_character_tap_bonus_info>();
		var friend = Table<tm_friend_tap_bonus_info>();

		// Normal: neither the ticket (3) nor the ticket-piece bonus (5) nor the switched-off one (4); 70 to 25 otherwise.
		var normal = Draws(4000, () => chara.GetBonusNormal().bonus_id);
		Assert.Equal(new[] { 1, 2 }, normal.Keys.OrderBy(k => k));
		// Over 4000 draws the expected share is 70/95 ≈ 0.737. One standard deviation is about
		// 0.007, so ±0.03 is over four of them.
		Assert.InRange(normal[1] / 4000.0, 70 / 95.0 - 0.03, 70 / 95.0 + 0.03);
		// Friends: rare (ticket piece) rows only when asked for; 80 to 20 then.
		Assert.Equal(new[] { 1 }, Draws(500, () => friend.GetRandom(false).bonus_id).Keys);
		var rare = Draws(4000, () => friend.GetRandom(true).bonus_id);
		Assert.Equal(new[] { 1, 2 }, rare.Keys.OrderBy(k => k));
		// The expected share is 20/100 = 0.2, with a standard deviation of about 0.006 over 4000
		// draws.
		Assert.InRange(rare[2] / 4000.0, 0.17, 0.23);
		Assert.Equal((50, 1), (chara.Get(2).get_money, friend.GetFromId(2).get_ticket_piece));
		Assert.Null(chara.Get(9));
		Assert.Null(friend.GetFromId(9));
	}

	[Fact]
	public void DecorationsSeedsAndShopItemsAreFoundById()
	{
		Assert.Equal(0x600002, Table<tm_decoration_info>().GetFromId(0x00150002).character_id);
		Assert.Null(Table<tm_decoration_info>().GetFromId(0x00150003));
		Assert.Equal(1800, Table<tm_seed_info>().GetFromID(0x00160002).grow_time);
		Assert.Null(Table<tm_seed_info>().GetFromID(0x00160009));
		Assert.Equal(0x00120002, Table<tm_shop_info>().Get(0x00120001).next_item_template_id);
		Assert.Null(Table<tm_shop_info>().Get(0x00120003));
	}

	[Fact]
	public void FriendSlotsShowCountClearAndGrow()
	{
		roc_friend_list friends = GameDataManager.FriendList;
		friend_info tobi = friends.Get(10002);
		int count = friends.GetFriendCount(), slots = friends.MaxCount;

		// Only the ids below 10005 are checked, in display order.
		Assert.Equal(new uint[] { 10002, 10003, 10004 }, friends.GetDisplays().Select(f => f.target_player_id).Where(id => id < 10005));
		Assert.DoesNotContain(friends.GetDisplays(), f => f.IsFree);
		Assert.Equal(count, friends.GetDisplays().Count(f => f.IsFriend));
		Assert.True(friends.IsExistFree());
		Assert.Equal((true, true, true), (friends.Get(10003).IsReqSend, friends.Get(10004).IsReqRecv, friends.Get(0).IsFree));
		Assert.Null(friends.Get(99));
		// New: a friend (not a request) for a week from the application, until visited.
		Assert.Equal(new[] { true, false }, At(() => tobi.IsNew, 1700604799, 1700604800));
		// 10003 is a sent request, so it is not new even inside the week.
		Assert.False(At(1700100001, () => friends.Get(10003).IsNew));
		SaveDataManager.SaveData.friendVisit.visited.Add(10002);
		Assert.False(At(1700000001, () => tobi.IsNew));
		// Taken out again so the visit list is as it was for later tests.
		SaveDataManager.SaveData.friendVisit.visited.Remove(10002);

		// Removing frees the slot; the slots stay.
		friends.Remove(10002);
		// Removing an id that is not listed changes nothing; the count drops by one only.
		friends.Remove(99);
		// The removed friend's entry stays in place as a free slot.
		Assert.True(tobi.IsFree);
		Assert.DoesNotContain(friends.GetDisplays(), f => f.target_player_id == 10002);
		Assert.Equal((count - 1, slots), (friends.GetFriendCount(), friends.MaxCount));
		friends.AddFreeSpace(2);
		Assert.Equal(slots + 2, friends.MaxCount);
	}

	[Fact]
	public void FriendFootprintsAndTapsGiveTheLatestPerFriend()
	{
		var actions = List<roc_friend_action_list>(ServerClassCode.roc_friend_action_list, "friend_action_list");
		// Footprints only (the greet is left out), the newest per friend.
		Assert.Equal(new[] { (10002u, 1700000300), (10004u, 1700000200) }, actions.GetDisplays().Select(a => (a.target_player_id, a.action_time)));
		Assert.Equal(1700000300, actions.GetLastActionTime());

		var taps = List<roc_friend_tap_player_list>(ServerClassCode.roc_friend_tap_player_list, "friend_tap_player_list");
		Assert.Equal(1u, taps.GetFromPlayerId(10002).get_ticket_piece);
		Assert.Null(taps.GetFromPlayerId(10003));
		Assert.Equal(1700000500, taps.GetLastSendTime());
		Assert.False(taps.GetFromPlayerId(10002).IsCanTapNow());
	}

	[Fact]
	public void PresentsCountAnItemOverTheBox()
	{
		var presents = List<roc_present_list>(ServerClassCode.roc_present_list, "present_list");

		// Counts are summed over every present holding the item. Items not in the box, and id 0,
		// give 0.
		Assert.Equal((5, 1, 0, 0), (presents.GetItemCount(0x00100002), presents.GetItemCount(0x00150002),
			presents.GetItemCount(0x00100001), presents.GetItemCount(0)));
	}

	[Fact]
	public void PictureBookCountsHarvestsPerSeed()
	{
		roc_picture_book_list book = GameDataManager.PictureBookList;
		picture_book_info known = book.Get(0x00160001);
		// The counts are read first because the picture book is shared with other tests and
		// already holds this seed.
		var (count, first) = (known.get_item_count, known.first_get_time);

		book.AddHarvestNum(0x00160001, 1700001000);
		book.AddHarvestNum(0x00160002, 1700002000);
		// A further harvest keeps the first time and moves only the latest one.
		Assert.Equal((count + 1, first, 1700001000), (known.get_item_count, known.first_get_time, known.new_get_time));
		picture_book_info added = book.Get(0x00160002);
		Assert.Equal((1, 1700002000, 1700002000), (added.get_item_count, added.first_get_time, added.new_get_time));
		Assert.Null(book.Get(0x00160003));
	}
}
