using System;
using System.Linq;
using Example;
using Talrora;
using Talrora.Net;
using UnityHost;
using Xunit;
using State = Talrora.Net.roc_quest_list.QuestUpdateState;

/// <summary>
/// Quest tracking (roc_quest_list, quest_info) on the quest list, master tm_quest_list, totals and
/// save data as TalroraApp's start loaded them from the server stand-in (quests 0x003000nn).
/// </summary>
public class QuestTrackingTests : IDisposable
{
	readonly ExampleHost host = new ExampleHost();

	public QuestTrackingTests() { Assert.True(host.Boot()); }
	public void Dispose() { host.Dispose(); }

	static roc_quest_list Quests { get { return GameDataManager.QuestList; } }
	static int Id(int n) { return 0x00300000 + n; }
	static int[] Running() { return Quests.ExecuteQuests.Select(q => (int)q.quest_id - 0x00300000).ToArray(); }

	[Fact]
	public void ServerQuestListIsTrackedFiredAndDone()
	{
		int[] loaded = { 1, 2, 3, 4, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23 };
		Assert.Equal(loaded, Running());
		Quests.Init();
		Assert.Equal(loaded, Running());
		Assert.Equal(Id(1), Quests.GetMainQuestId());
		// The start showed the main quest's story, so the first cleared quest is reported.
		Assert.Equal(State.ExistsClearQuest, Quests.Update());
		Assert.Contains("Cleared Quest id=300004", Engine.Log);
		// Cleared main, main, cleared others (list order), then others by level and progress.
		int[] shown = Quests.Displays().Select(q => (int)q.quest_id - 0x00300000).ToArray();
		Assert.Equal(new[] { 1, 4, 7, 9, 12, 3 }, shown.Take(6));
		// Not shown: a quest with draw_flag 0 (22) and one whose open_time is still ahead (23).
		Assert.Equal(loaded.Except(new[] { 22, 23 }).OrderBy(n => n), shown.OrderBy(n => n));

		// Done closes and drops a quest and fires those its clearing unlocks (tm_unlock_trigger_info).
		quest_info done = Quests.Get(Id(4));
		Quests.Done(Id(4));
		Assert.Equal(2, done.status);
		Assert.Null(Quests.Get(Id(4)));
		Assert.Equal(1, Quests.Get(Id(5)).status);
		// Fire appends a new quest, or restarts a running one in place.
		Quests.Fire(Id(6));
		Quests.Fire(Id(2));
		Assert.Equal(new[] { 5, 6 }, Running().Skip(20));
		Assert.Equal(22, Running().Length);
	}

	[Fact]
	public void ProgressAndLeftFollowEachClearType()
	{
		Quests.Fire(Id(5));
		Quests.Fire(Id(6));
		SaveData save = SaveDataManager.SaveData;
		save.charaList.tapCount[0x00600002] = 2;
		save.charaList.tapCount[0x00600001] = 4;
		save.pictureUploadCount = 2;
		// id: clear type, source (server data unless save data) -> progress %, left
		var expected = new (int id, int progress, int left)[] {
			(1, 0, 1),      // 0 placed 0x00120003: none of 1
			(6, 50, 1),     // 0 placed 0x00120011: 1 of 2
			(2, 50, 2),     // 1 building level: 0x00120011 built = level 2 of 4
			(7, 100, 0),    // 2 decoration 0x00150001 on 0x00120011: set
			(8, 25, 3),     // 3 presents in total: 1 of 4
			(9, 100, 0),    // 4 town size bit 1: sizeup_flag 1
			(10, 40, 3),    // 5 taps on chara 0x00600002 (save data): 2 of 5
			(4, 100, 0),    // 6 logins: 5 of 5 (this login counted)
			(3, 40, 6),     // 7 harvests in total: 4 of 10
			(5, 33, 2),     // 8 friends: 1 of 3
			(11, 50, 1),    // 9 presents: 1 of 2
			(12, 100, 0),   // 10 proceeds: 600 of 500, capped
			(13, 40, 180),  // 11 harvest money: 120 of 300
			(14, 40, 60),   // 12 chara tap money: 40 of 100
			(15, 60, 4),    // 13 all chara taps (save data): 6 of 10
			(16, 66, 1),    // 14 picture uploads (save data): 2 of 3
			(17, 33, 4),    // 15 picture book 0x00160001: 4 on the way from 2 to 8
			(18, 40, 3),    // 16 friend taps in total: 2 of 5
			(19, 80, 10),   // 17 friend tap money in total: 40 of 50
			(20, 50, 2),    // 18 friend taps: 2 of 4
			(21, 50, 40),   // 19 friend tap money: 40 of 80
		};
		foreach (var e in expected) {
			quest_info q = Quests.Get(Id(e.id));
			Assert.Equal((e.id, e.progress, e.left, e.progress == 100), (e.id, q.GetProgress(), q.Left(), q.IsClear()));
		}
	}

	[Fact]
	public void ProgressStaysWithin0To100AndCountsOnlyRunningShownQuests()
	{
		GameDataManager.TotalInfo.receive_proceeds_money = 5000;
		Assert.Equal((100, 0), (Quests.Get(Id(12)).GetProgress(), Quests.Get(Id(12)).Left()));
		// Fewer picture-book items than the quest's starting count.
		GameDataManager.PictureBookList.Get(0x00160001).get_item_count = 1;
		Assert.Equal((0, 7), (Quests.Get(Id(17)).GetProgress(), Quests.Get(Id(17)).Left()));
		// A target equal to the starting count, not yet reached.
		Quests.Get(Id(17)).TemplateData.value_2 = 8;
		GameDataManager.PictureBookList.Get(0x00160001).get_item_count = 7;
		Assert.Equal((0, 1), (Quests.Get(Id(17)).GetProgress(), Quests.Get(Id(17)).Left()));
		// Town size bit 1 not yet set, decoration not yet placed: one left each.
		GameDataManager.TownInfo.sizeup_flag = 0;
		foreach (var item in MapObjectPutList.GetItemsWithIdIncludeLvup(0x00120011)) item.decorationId = 0;
		Assert.Equal((0, 1, 0, 1), (Quests.Get(Id(9)).GetProgress(), Quests.Get(Id(9)).Left(), Quests.Get(Id(7)).GetProgress(), Quests.Get(Id(7)).Left()));
		// A building not yet built: its whole target level is left.
		Quests.Get(Id(2)).TemplateData.value_0 = 0x00120003;
		Assert.Equal((0, 4), (Quests.Get(Id(2)).GetProgress(), Quests.Get(Id(2)).Left()));
		// A running quest with no template entry counts nothing and is never shown.
		Quests.Fire(Id(99));

		// A closed quest counts nothing.
		quest_info cleared = Quests.Get(Id(7));
		cleared.Close();
		Assert.Equal((0, 0, false), (cleared.GetProgress(), cleared.Left(), cleared.IsClear()));
		foreach (int n in new[] { 4, 9, 12 }) Quests.Done(Id(n));
		Assert.Equal(State.NonExistsClearQuest, Quests.Update());

		// A main quest whose story is not shown yet comes first in Update and stays out of Displays.
		Quests.Done(Id(1));
		Assert.Equal((0, false), (Quests.GetMainQuestId(), MainQuest.IsShow()));
		Quests.Fire(Id(6));
		Assert.Equal(Id(6), Quests.GetMainQuestId());
		Assert.True(MainQuest.IsShow());
		Assert.Equal(State.ExistsMainQuest, Quests.Update());
		Assert.DoesNotContain(Quests.Displays(), q => q.quest_id == Id(6));
	}

	[Fact]
	public void FireAndDoneResetOnlyThePerQuestCounters()
	{
		roc_total_info total = GameDataManager.TotalInfo;
		SaveData save = SaveDataManager.SaveData;
		save.charaList.tapCount[0x00600002] = 2;
		save.charaList.tapCount[0x00600001] = 4;
		save.pictureUploadCount = 2;

		// Done of the chara-tap quest resets that chara's taps only.
		Quests.Done(Id(10));
		Assert.Equal((0, 4), (save.charaList.GetTapCount(0x00600002), save.charaList.GetTapCount(0x00600001)));

		// Restarting every running quest resets the counters of quests 9-12, 13, 14, 18 and 19.
		foreach (int id in Quests.ExecuteQuests.Select(q => (int)q.quest_id).ToArray()) Quests.Fire(id);
		Assert.Equal((0u, 0u, 0u, 0u, 0u, 0u), (total.send_present_count, total.receive_proceeds_money, total.harvest_money,
			total.character_tap_money, total.friend_tap_count, total.friend_tap_money));
		Assert.Equal((0, 0), (save.charaList.GetTapCountAll(), save.pictureUploadCount));
		// Running totals stay.
		Assert.Equal((1u, 5u, 4u, 2u, 40u), (total.send_present_total_count, total.login_count, total.harvest_total_count,
			total.friend_tap_total_count, total.friend_tap_total_money));
		Assert.Equal((100, 40), (Quests.Get(Id(4)).GetProgress(), Quests.Get(Id(3)).GetProgress()));
	}
}
