/*
 * Holds the player's quest list from the server and drives quest state on the client. Parse fills
 * roc_quest_info, then Init moves it into the ExecuteQuests list. Update, Fire, Displays and
 * GetMainQuestId iterate that list without checking for null, so Init has to run before them. Each
 * quest_info looks up its template lazily and uses it to decide whether it is executing and how
 * far it has progressed; on Init or Close it resets the shared counters in
 * GameDataManager.TotalInfo or SaveDataManager.SaveData that feed its progress. Done closes a
 * quest and fires any quests unlocked by clearing it.
 */
using System.Collections.Generic;
using System;

namespace Talrora.Net
{
	/// <summary>
	/// クエストリスト
	/// </summary>
	public class roc_quest_list : IMsgPack
	{
		/// <summary>
		/// Result of Update; as written, Update returns only the last three values and never None.
		/// </summary>
		public enum QuestUpdateState
		{
			None                 = 0,	//	何もしていない

			ExistsMainQuest      = 1,	//	メインクエストがある状態
			ExistsClearQuest     = 2,	//	クリアクエストがある状態
			NonExistsClearQuest  = 3,	//	クリアクエストはない状態
		}
		public int class_code;
		/// <summary>
		/// Parsed array only; Init moves its entries into ExecuteQuests and sets it to null.
		/// </summary>
		public quest_info[] roc_quest_info;

		public roc_quest_list()
		{

		}
		public void Parse(object[] obj)
		{
			// obj[0] is the class code; obj[1] is the nested array that
			// MsgPackHelper.ParseArrayList turns into quest_info entries.
			class_code = Convert.ToInt32(obj[0]);
			roc_quest_info = MsgPackHelper.ParseArrayList<quest_info>(obj[1] as object[]);
		}

		/// <summary>
		/// クエスト情報初期化
		/// </summary>
		public void Init()
		{
            // Only the first call after Parse copies anything, because roc_quest_info is cleared
            // afterwards. If Parse yielded null, ExecuteQuests is left as it was, which is null on
            // a fresh object.
            if (roc_quest_info != null)
            {
                ExecuteQuests = new List<quest_info>();
                ExecuteQuests.AddRange(roc_quest_info);
                roc_quest_info = null; //　再断絶
            }
		}
        /// <summary>
        /// 現在実行中のクエスト
        /// </summary>
        public List<quest_info> ExecuteQuests { private set; get; }

        /// <summary>
        /// 指定クエストデータ取得
        /// </summary>
        /// <param name="quest_id"></param>
        /// <returns></returns>
        public quest_info Get(int quest_id)
        {
            // Linear search that returns the first entry whose id, cast to int, matches. Returns
            // null when the list is missing or has no match.
            if (ExecuteQuests == null) return null;

            foreach (quest_info qinfo in ExecuteQuests)
            {
                if ((int)qinfo.quest_id == quest_id)
                {
                    return qinfo;
                }
            }
            return null;
        }
		/// <summary>
		/// クエスト情報更新
		/// </summary>
		/// <returns></returns>
		public QuestUpdateState Update()
		{
			//メインクエストがあるかチェック
			int main_quest_id = GetMainQuestId();
			// A main quest whose production has not been shown yet takes priority; once it has
			// been shown, the check falls through to the clear scan. GetMainQuestId returns 0 when
			// there is none, which this test also skips.
			if(main_quest_id > 0)
			{
				//showProductionMainがfalseならば
				if (!SaveDataManager.SaveData.questList.IsShowProduction(main_quest_id))
				{
					return QuestUpdateState.ExistsMainQuest;
				}
			}


			// GetProgress returns 0 for any quest that is not executing, so only executing quests
			// at 100 percent count as cleared here. The first such quest ends the scan.
			foreach (quest_info qinfo in ExecuteQuests)
			{
				if (qinfo.IsClear())
				{
					MeldavelMC.Unity.MCDebug.Log( "Cleared Quest id=" + qinfo.quest_id.ToString("X") );
					return QuestUpdateState.ExistsClearQuest;
				}
			}

			return QuestUpdateState.NonExistsClearQuest;
		}
        /// <summary>
        /// クエスト起動
        /// </summary>
        /// <param name="quest_id"></param>
        public void Fire(int quest_id)
        {
            // When the quest template list is not loaded, nothing happens, not even the list
            // update.
            tm_quest_list list = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_quest_list>();
            if (list == null) return;

			MeldavelMC.Unity.MCDebug.Log("Quest Fire = " + quest_id.ToString("x"));
			// An existing entry with the same id is restarted in place rather than duplicated:
			// Init sets its status back to 1 and resets its counters.
			foreach ( quest_info qinfo in ExecuteQuests )
			{
				if (qinfo.quest_id == quest_id)
				{
					qinfo.Init(quest_id);
					return;
				}
			}

			// Otherwise a new entry is created and appended, so a quest absent from the server
			// list can also start here.
			quest_info new_quest = new quest_info();
			new_quest.Init(quest_id);
			ExecuteQuests.Add(new_quest);
		}

        /// <summary>
        /// クエスト終了
        /// </summary>
        /// <param name="quest_id"></param>
        public void Done(int quest_id)
        {
            quest_info qinfo = Get(quest_id);
            // Done does nothing for a quest that is not in ExecuteQuests.
            if (qinfo == null) return;
            qinfo.Close();
            // Removal happens before the trigger loop, so a trigger that fires this same id adds a
            // fresh running entry instead of having it removed.
            RemoveExecute(quest_id);

            //他のクエストのトリガーが重なった場合の起動
            tm_unlock_trigger_info utrigger = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_unlock_trigger_info>();
            if (utrigger != null)
            {
                // Every quest-clear trigger whose unlock_value equals this quest fires its
                // item_template_id, so clearing one quest can start several.
                foreach (tm_unlock_trigger_info_list t in utrigger.items)
                {
                    if (!t.IsType(ServerDefine.UNLOCK_TYPE_QUEST_CLEAR)) continue;
                    if (t.unlock_value != quest_id) continue;
                    Fire(t.item_template_id);
                }
            }
        }

        /// <summary>
        /// Remove quest
        /// </summary>
        /// <param name="quest_id"></param>
        void RemoveExecute(int quest_id)
        {
            // Walks backwards so that a removal does not shift entries still to be checked. Every
            // entry with the id is removed, not just the first.
            for (int i = ExecuteQuests.Count - 1; i >= 0; i--)
            {
                if (ExecuteQuests[i].quest_id == quest_id)
                {
                    ExecuteQuests.Remove(ExecuteQuests[i]);
                }
            }
        }

        /// <summary>
        /// 表示するクエストのデータ全て
        /// </summary>
        public quest_info[] Displays()
        {
            // Four buckets: cleared and uncleared main quests, and cleared and uncleared other
            // quests.
            List<quest_info> main = new List<quest_info>();
            List<quest_info> exist_clear_main = new List<quest_info>();

            List<quest_info> other = new List<quest_info>();
            List<quest_info> exist_clear_other = new List<quest_info>();

            //
            // 実行中のみのリストを生成する
            //
            foreach (quest_info qinfo in ExecuteQuests)
            {
                // Quests that are not executing (closed, unopened, or with draw_flag 0) never
                // appear in the result.
                if (!qinfo.IsExecute()) continue;
                
                //Main
                if (qinfo.TemplateData.IsType(ServerDefine.PLAYER_INVALID_ID))
                {
                    // A main quest is listed only after its production has been shown; until then
                    // Update reports it as ExistsMainQuest.
                    if (!SaveDataManager.SaveData.questList.IsShowProduction((int)qinfo.quest_id)) continue;

                    if (qinfo.IsClear())
                    {
                        exist_clear_main.Add(qinfo);
                    }
                    else
                    {
                        main.Add(qinfo);
                    }
                }
                //Other
                else
                {
                    if (qinfo.IsClear())
                    {
                        exist_clear_other.Add(qinfo);
                    }
                    else
                    {
                        other.Add(qinfo);
                    }
                }
            }
			// Both uncleared lists sort by quest_level descending, then by progress descending,
			// because b minus a puts larger values first. Levels 5 and 3 put 5 first; two level-3
			// quests at 80 and 20 percent put 80 first. The cleared lists keep ExecuteQuests
			// order.
			main.Sort(delegate(quest_info a, quest_info b)
			{
				if (a.TemplateData.quest_level == b.TemplateData.quest_level)
				{
					return b.GetProgress() - a.GetProgress();
				}
				return b.TemplateData.quest_level - a.TemplateData.quest_level;
			});
            other.Sort(delegate(quest_info a, quest_info b)
            {
				if (a.TemplateData.quest_level == b.TemplateData.quest_level)
				{
					return b.GetProgress() - a.GetProgress();
				}
				return b.TemplateData.quest_level - a.TemplateData.quest_level;
            });

            // Final order is cleared main, uncleared main, cleared other, then uncleared other;
            // exist_clear_main is reused as the result list.
            exist_clear_main.AddRange(main);
            exist_clear_main.AddRange(exist_clear_other);
            exist_clear_main.AddRange(other);
			main = null;
			exist_clear_other = null;
			other = null;

            return exist_clear_main.ToArray();
        }
        /// <summary>
        /// MainクエストのQuest_idを取得
        /// 無い場合は0を返す
        /// </summary>
        /// <returns></returns>
        public int GetMainQuestId()
        {
            // Returns the first executing quest whose template has the main type; if several
            // qualify, ExecuteQuests order decides which one.
            foreach (quest_info qinfo in ExecuteQuests)
            {
                if (qinfo.IsExecute() && qinfo.TemplateData.IsType(ServerDefine.PLAYER_INVALID_ID))
                {
                    return (int)qinfo.quest_id;
                }
            }
            return 0;
        }
    }
    /// <summary>
    /// Quest info.
    /// </summary>
    public class quest_info : IMsgPack
    {
        /// <summary>
        /// status is 1 while running (set by Init) and 2 after Close; IsExecute accepts only 1.
        /// </summary>
        public uint quest_id;
        public byte status;
        public int clear_count;
        public int first_clear_time;
        public int new_clear_time;//いつクリアしたか(シーズンクエスト等で同じクエストを複数回ｸﾘｧの場合、リセット日時を記録)

        public void Parse(object[] obj)
        {
           // Five positional fields in this order. Convert throws when a value does not fit its
           // target type, for example a status above 255.
           quest_id = Convert.ToUInt32(obj[0]);
           status = Convert.ToByte(obj[1]);
           clear_count = Convert.ToInt32(obj[2]);
           first_clear_time = Convert.ToInt32(obj[3]);
           new_clear_time = Convert.ToInt32(obj[4]);
        }

        /// <summary>
        /// Template cache filled by TemplateData.
        /// </summary>
        tm_quest_list_list _template;

        public tm_quest_list_list TemplateData
        {
            get
            {
                // The lookup repeats on each access until it finds a template. Once found, the
                // template is kept, even if Init later assigns a different quest_id.
                if (_template == null)
                {
                    tm_quest_list tm = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_quest_list>();
                    if (tm != null)
                    {
                        _template = tm.Get((int)this.quest_id);
                    }
                }
                return _template;
            }
        }
        /// <summary>
        /// クリアするとtrue
        /// </summary>
        /// <returns></returns>
        public bool IsClear()
        {
			// Progress is clamped to 100, so any overshoot still counts as cleared.
			if(TemplateData == null) return false;
            return GetProgress() == 100;
        }
        /// <summary>
        /// オープン済みで実行中かつ描画対象の場合はtrue
        /// </summary>
        /// <returns></returns>
        public bool IsExecute()
        {
			// A quest without a template is never executing, so GetProgress and Left return 0 for
			// it.
			if (TemplateData == null) return false;
			//クエストがオープンしていない場合はスルー
			if(!TemplateData.IsOpen())return false;
			//Statusがクローズか描画フラグがfalseは表示しない
			if((status == 1) && (TemplateData.draw_flag != 0))
			{
				return true;
			}
			return false;
        }
        /// <summary>
        /// クリアの進捗状況を返す
        /// 0 ~ 100(％)が返される
        /// </summary>
        /// <returns></returns>
        public int GetProgress()
        {
			if(TemplateData == null) return 0;
            if (!IsExecute()) return 0;

            int progress = 0;
            // Each case turns a counter and the template's value_0 or value_1 target into a
            // percentage using integer division; the result is clamped to 0..100 below. Unknown
            // clear types stay at 0.
            switch ((ServerDefine)TemplateData.clear_type)
            {
                //配置した装飾品
                case ServerDefine.PLAYER_INVALID_ID:
                    // Counts items with value_0's id, level-ups included, whose state is not 1,
                    // and compares them with the target value_1: 3 of 4 gives 75.
                    if (TemplateData.value_1 > 0)
                    {
                        MapObjectPutList.Item[] ids = MapObjectPutList.GetItemsWithIdIncludeLvup(TemplateData.value_0);
                        int current = 0;
						foreach (MapObjectPutList.Item item in ids)
						{
							if (item.state != 1)
							{
								current++;
							}
						}
                        progress = (current * 100) / TemplateData.value_1;
                    }

                    break;
                //建物の進捗
                case ServerDefine.OBJECT_STATUS_BUILDING:
                    {
                        // Takes the highest value among matching items, where each value is the
                        // low four bits of templateId plus one when state is not 1. A templateId
                        // ending in 2 with state 0 gives 3, and with value_1 of 6 that is 50. With
                        // no items, current stays at -1 and progress at 0.
                        MapObjectPutList.Item[] ids = MapObjectPutList.GetItemsWithIdIncludeLvup(TemplateData.value_0);
                        int current = -1;
                        foreach (MapObjectPutList.Item item in ids)
                        {
                            int lv = item.templateId & 0xf;
                            if (item.state != 1)
                            {
                                lv++;
                            }
                            if (current < lv)
                            {
                                current = lv;
                            }
                        }
                        if (current > 0 && TemplateData.value_1 > 0)
                        {
                            progress = (current * 100) / TemplateData.value_1;
                        }
                    }
                    break;
                //装飾品の進捗
                case ServerDefine.OBJECT_STATUS_SET:
                    {
                        // All or nothing: progress is 100 once any item whose state is not 1
                        // carries decorationId value_1.
                        MapObjectPutList.Item[] ids = MapObjectPutList.GetItemsWithIdIncludeLvup(TemplateData.value_0);
                        int current = -1;
                        foreach (MapObjectPutList.Item item in ids)
                        {
                            if (item.state == 1) continue;

                            if (item.decorationId == TemplateData.value_1)
                            {
                                current = 100;
                            }
                        }
                        if (current > 0)
                        {
                            progress = current;
                        }
                    }
                    break;
                //お供え
                case ServerDefine.OBJECT_STATUS_GROW:
                    if (GameDataManager.TotalInfo != null && TemplateData.value_0 > 0)
                    {
                        // The cast applies after the multiply and divide, which run in the
                        // counter's own type.
                        progress = (int)((GameDataManager.TotalInfo.send_present_total_count * 100) / TemplateData.value_0);
                    }
                    break;
                //街を広げる
                //last_townsize_flagと街の拡張フラグを比較
                case ServerDefine.UNLOCK_TYPE_PRETTY_2:
                        if (GameDataManager.TownInfo != null)
                        {
                            // value_0 is a 1-based bit index into sizeup_flag: 3 tests mask 4,
                            // giving 100 when the bit is set and 0 otherwise.
                            progress = ((GameDataManager.TownInfo.sizeup_flag & (1 << (TemplateData.value_0 - 1))) != 0) ? 100 : 0;
                        }
                        break;
                //クエストの完了数
                case ServerDefine.UNLOCK_TYPE_QUEST_CLEAR:
                        // Tap count kept under value_0 against the target value_1: 6 of 10 gives
                        // 60.
                        if (TemplateData.value_1 > 0)
                        {
							//クエスト回数をキャラクターIDで取得(UNLOCK_TYPE_QUEST_CLEAR)
							progress = SaveDataManager.SaveData.charaList.GetTapCount(TemplateData.value_0) * 100 / TemplateData.value_1;
                        }

                        break;
                //一日に総計n回ゲームをする
                case ServerDefine.UNLOCK_TYPE_PRETTY_3:
                    if (GameDataManager.TotalInfo != null && 
                        TemplateData.value_0 > 0)
                    {
                        progress = (int)((GameDataManager.TotalInfo.login_count * 100) / TemplateData.value_0);
                    }
                    break;
                //収穫総合計n回する
                case ServerDefine.UNLOCK_TYPE_PRETTY_4:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        progress = (int)((GameDataManager.TotalInfo.harvest_total_count * 100) / TemplateData.value_0);
                    }
                    break;
                //フレンドがn人以上増える
                case ServerDefine.UNLOCK_TYPE_PRETTY_5:
                    //チュートリアルフレンドとフレンド一覧の合計
                    if (SaveDataManager.SaveData.friendList != null &&
                        TemplateData.value_0 > 0)
                    {
                        // Adds save-data friends to the server friend list count when that list is
                        // loaded. With 2 and 3 friends against a value_0 of 10, progress is 50.
                        int friend_count = SaveDataManager.SaveData.friendList.getFriendCount();
                        if (GameDataManager.FriendList != null)
                        {
                            friend_count += GameDataManager.FriendList.GetFriendCount();
                        }
                        progress = friend_count * 100 / TemplateData.value_0;
                    }
                    break;
                //フレンドにp円以上のお供えをする
                case ServerDefine.UNLOCK_TYPE_PRETTY_6:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        progress = (int)((GameDataManager.TotalInfo.send_present_count * 100) / TemplateData.value_0);
                    }
                    break;
                //商品が納品される
                case ServerDefine.UNLOCK_TYPE_PRETTY_7:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        progress = (int)((GameDataManager.TotalInfo.receive_proceeds_money * 100) / TemplateData.value_0);
                    }
                    break;
                //作業をする
                case ServerDefine.UNLOCK_TYPE_PRETTY_8:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        progress = (int)((GameDataManager.TotalInfo.harvest_money * 100) / TemplateData.value_0); //Totalが使われている
                    }
                    break;
                //CTをp円以上稼ぐ
                case ServerDefine.UNLOCK_TYPE_PRETTY_9:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        progress = (int)((GameDataManager.TotalInfo.character_tap_money * 100) / TemplateData.value_0);
                    }
                    break;
                //フレンドつぶやきLvがn以上になる
                case ServerDefine.PRESENT_TWEET_LV:
                    // Tap count summed over all of charaList, against value_0.
                    if (TemplateData.value_0 > 0)
                    {
                        progress = SaveDataManager.SaveData.charaList.GetTapCountAll() * 100 / TemplateData.value_0;
                    }
                    break;
                case ServerDefine.PRESENT_FEED_TIME:
                    // Picture upload count from save data, against value_0.
                    if (TemplateData.value_0 > 0)
                    {
                        progress = SaveDataManager.SaveData.pictureUploadCount * 100 / TemplateData.value_0;
                    }
                    break;
                case ServerDefine.PRESENT_FEED_LV:
                    // Looks up the picture book entry for value_0; a missing entry leaves progress
                    // at 0.
                    picture_book_info info = GameDataManager.PictureBookList.Get(TemplateData.value_0);
                    if (info != null && TemplateData.value_1 > 0)
                    {
                        // Progress runs from the starting count value_2 up to the target value_1;
                        // with a start of 10, a target of 20 and 15 owned, it is 50. When value_1
                        // is not above value_2, it is 100 once value_1 is owned.
                        progress = (TemplateData.value_1 > TemplateData.value_2)
                            ? (info.get_item_count - TemplateData.value_2)*100/(TemplateData.value_1- TemplateData.value_2)
                            : (info.get_item_count >= TemplateData.value_1 ? 100 : 0);
                    }
                    break;
                case ServerDefine.PRESENT_LINE_TIME:
                    if (GameDataManager.TotalInfo != null&&
                        TemplateData.value_0 > 0)
                    {
                        progress = (int)((GameDataManager.TotalInfo.friend_tap_total_count * 100) / TemplateData.value_0);
                    }
                    break;
                case ServerDefine.PRESENT_LINE_LV:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        progress = (int)((GameDataManager.TotalInfo.friend_tap_total_money * 100) / TemplateData.value_0);
                    }
                    break;
                case ServerDefine.PRESENT_REWARD:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        progress = (int)((GameDataManager.TotalInfo.friend_tap_count * 100) / TemplateData.value_0);
                    }
                    break;
                case ServerDefine.PRESENT_TWEET_LOGIN_BONUS:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        progress = (int)((GameDataManager.TotalInfo.friend_tap_money * 100) / TemplateData.value_0);
                    }
                    break;
                default:break;
            }

            //表示は100を超えない
            if (progress < 0) progress = 0;
            // Negative results, such as owning fewer than value_2 in the picture book case, fall
            // to 0, and anything above 100 is capped.
            if (progress > 100) progress = 100;
            
            return progress;
        }
        /// <summary>
        /// クエストの残数を返す
        /// </summary>
        /// <returns></returns>
        public int Left()
        {
            if (TemplateData == null) return 0;
            if (!IsExecute()) return 0;

            int left = 0;
            // Mirrors GetProgress but returns the target minus the current value in raw units,
            // floored at 0 at the end. Cases that compute nothing return 0.
            switch ((ServerDefine)TemplateData.clear_type)
            {
                //配置した装飾品
                case ServerDefine.PLAYER_INVALID_ID:
                    // value_1 minus the number of placed items: 3 placed against a target of 4
                    // leaves 1.
                    if (TemplateData.value_1 > 0)
                    {
                        MapObjectPutList.Item[] ids = MapObjectPutList.GetItemsWithIdIncludeLvup(TemplateData.value_0);
                        int current = 0;
						foreach (MapObjectPutList.Item item in ids)
						{
							if (item.state != 1)
							{
								current++;
							}
						}
                        left = TemplateData.value_1 - current;
                    }

                    break;
                //建物の進捗
                case ServerDefine.OBJECT_STATUS_BUILDING:
                    {
                        MapObjectPutList.Item[] ids = MapObjectPutList.GetItemsWithIdIncludeLvup(TemplateData.value_0);
                        int current = -1;
                        foreach (MapObjectPutList.Item item in ids)
                        {
                            int lv = item.templateId & 0xf;
                            if (item.state != 1)
                            {
                                lv++;
                            }
                            if (current < lv)
                            {
                                current = lv;
                            }
                        }
                        if (TemplateData.value_1 > 0)
                        {
                            // Nothing built yet leaves the whole target level.
                            left = TemplateData.value_1 - Math.Max(current, 0);
                        }
                    }
                    break;
                //装飾品の進捗
                case ServerDefine.OBJECT_STATUS_SET:
                    {
                        MapObjectPutList.Item[] ids = MapObjectPutList.GetItemsWithIdIncludeLvup(TemplateData.value_0);
                        int current = -1;
                        foreach (MapObjectPutList.Item item in ids)
                        {
                            if (item.state == 1) continue;

                            if (item.decorationId == TemplateData.value_1)
                            {
                                current = 100;
                            }
                        }
                        if (current < 0)
                        {
                            // One left until the decoration is placed.
                            left = 1;
                        }
                    }
                    break;
                //お供え
                case ServerDefine.OBJECT_STATUS_GROW:
                    if (GameDataManager.TotalInfo != null && TemplateData.value_0 > 0)
                    {
                        left = (int)((TemplateData.value_0 - GameDataManager.TotalInfo.send_present_total_count));
                    }
                    break;
                //街を広げる
                //last_townsize_flagと街の拡張フラグを比較
                case ServerDefine.UNLOCK_TYPE_PRETTY_2:
                        if (GameDataManager.TownInfo != null)
                        {
                        // The same 1-based bit as GetProgress; one left until it is set.
                        left = ((GameDataManager.TownInfo.sizeup_flag & (1 << (TemplateData.value_0 - 1))) != 0) ? 0 : 1;
                        }
                        break;
                //クエストの完了数
                case ServerDefine.UNLOCK_TYPE_QUEST_CLEAR:
                        if (TemplateData.value_1 > 0)
                        {
							//クエスト回数をキャラクターIDで取得(UNLOCK_TYPE_QUEST_CLEAR)
							left = TemplateData.value_1 - SaveDataManager.SaveData.charaList.GetTapCount(TemplateData.value_0);
                        }
                        break;
                //一日に総計n回ゲームをする
                case ServerDefine.UNLOCK_TYPE_PRETTY_3:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        left = (int)(TemplateData.value_0 - GameDataManager.TotalInfo.login_count);
                    }
                    break;
                //収穫総合計n回する
                case ServerDefine.UNLOCK_TYPE_PRETTY_4:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        left = (int)(TemplateData.value_0 - GameDataManager.TotalInfo.harvest_total_count);
                    }
                    break;
                //フレンドがn人以上増える
                case ServerDefine.UNLOCK_TYPE_PRETTY_5:
                    //チュートリアルフレンドとフレンド一覧の合計
                    if (SaveDataManager.SaveData.friendList != null &&
                        TemplateData.value_0 > 0)
                    {
                        int friend_count = SaveDataManager.SaveData.friendList.getFriendCount();
                        if (GameDataManager.FriendList != null)
                        {
                            friend_count += GameDataManager.FriendList.GetFriendCount();
                        }
                        left = TemplateData.value_0 - friend_count;
                    }
                    break;
                //フレンドにp円以上のお供えをする
                case ServerDefine.UNLOCK_TYPE_PRETTY_6:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        left = (int)(TemplateData.value_0 - GameDataManager.TotalInfo.send_present_count);
                    }
                    break;
                //商品が納品される
                case ServerDefine.UNLOCK_TYPE_PRETTY_7:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        left = (int)(TemplateData.value_0 - GameDataManager.TotalInfo.receive_proceeds_money);
                    }
                    break;
                //作業をする
                case ServerDefine.UNLOCK_TYPE_PRETTY_8:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        left = (int)(TemplateData.value_0 - GameDataManager.TotalInfo.harvest_money); //Totalが使われている
                    }
                    break;
                //CTをp円以上稼ぐ
                case ServerDefine.UNLOCK_TYPE_PRETTY_9:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        left = (int)(TemplateData.value_0 - GameDataManager.TotalInfo.character_tap_money);
                    }
                    break;
                //フレンドつぶやきLvがn以上になる
                case ServerDefine.PRESENT_TWEET_LV:
                    if (TemplateData.value_0 > 0)
                    {
                        left = TemplateData.value_0 - SaveDataManager.SaveData.charaList.GetTapCountAll();
                    }
                    break;
                case ServerDefine.PRESENT_FEED_TIME:
                    if (TemplateData.value_0 > 0)
                    {
                        left = TemplateData.value_0 - SaveDataManager.SaveData.pictureUploadCount;
                    }
                    break;
                case ServerDefine.PRESENT_FEED_LV:
                    picture_book_info info = GameDataManager.PictureBookList.Get(TemplateData.value_0);
                    // Unlike GetProgress, the starting count value_2 is ignored here and a missing
                    // entry counts as none owned. A target of 20 with 15 owned leaves 5; with no
                    // entry it leaves 20.
                    if (TemplateData.value_1 > 0)
                    {
                        left = TemplateData.value_1;
                        if (info != null)
                        {
                            left -= info.get_item_count;
                        }
                    }
                    break;
                case ServerDefine.PRESENT_LINE_TIME:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        left = (int)(TemplateData.value_0 - GameDataManager.TotalInfo.friend_tap_total_count);
                    }
                    break;
                case ServerDefine.PRESENT_LINE_LV:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        left = (int)(TemplateData.value_0 - GameDataManager.TotalInfo.friend_tap_total_money);
                    }
                    break;
                case ServerDefine.PRESENT_REWARD:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        left = (int)(TemplateData.value_0 - GameDataManager.TotalInfo.friend_tap_count);
                    }
                    break;
                case ServerDefine.PRESENT_TWEET_LOGIN_BONUS:
                    if (GameDataManager.TotalInfo != null &&
                        TemplateData.value_0 > 0)
                    {
                        left = (int)(TemplateData.value_0 - GameDataManager.TotalInfo.friend_tap_money);
                    }
                    break;
                default:break;
            }
            
            //表示は0を残数は下回らない
            if (left < 0) left = 0;
            return left;
        }

        /// <summary>
        /// クエストのリセットカウント初期化
        /// クエスト実行
        /// </summary>
        /// <param name="_quest_id"></param>
        public void Init(int _quest_id)
        {
            // quest_id is set before ResetTotalInfo, so the template lookup there uses the new id
            // if nothing is cached yet.
            quest_id = (uint)_quest_id;
            status = 1;
            ResetTotalInfo();
        }
        /// <summary>
        /// クエストのリセットカウント初期化
        /// クエスト終了
        /// </summary>
        public void Close()
        {
            // Status 2 makes IsExecute false, so the quest drops out of Displays, Update and
            // GetMainQuestId.
            status = 2;
            ResetTotalInfo();
        }
        //クリアしたあとにTotalInfoのカウントをリセットする
        public void ResetTotalInfo()
        {
            if (TemplateData == null) return;
            // Returns early when TotalInfo is missing, so the save-data counters below (tap
            // counts, upload count) are also left as they are in that case.
            if (GameDataManager.TotalInfo == null) return;

            // Only these clear types reset a counter. The others, such as harvest totals, login
            // counts or friend counts, keep accumulating across quests.
            switch ((ServerDefine)TemplateData.clear_type)
            {
                case ServerDefine.UNLOCK_TYPE_PRETTY_6:
                    GameDataManager.TotalInfo.ResetSendPresentCount();
                    break;
                case ServerDefine.UNLOCK_TYPE_PRETTY_7:
                    GameDataManager.TotalInfo.ResetReceiveProceedsMoney();
                    break;
                case ServerDefine.UNLOCK_TYPE_PRETTY_8:
                    GameDataManager.TotalInfo.ResetHarvestMoney();
                    break;
                case ServerDefine.UNLOCK_TYPE_PRETTY_9:
                    GameDataManager.TotalInfo.ResetCharacterTapMoney();
                    break;
                //タップしたキャラのカウントを初期化
                case ServerDefine.UNLOCK_TYPE_QUEST_CLEAR:
                    SaveDataManager.SaveData.charaList.ResetTapCount(TemplateData.value_0);
                    break;
                case ServerDefine.PRESENT_TWEET_LV:
                    SaveDataManager.SaveData.charaList.ResetTapCountAll();
                    break;
                case ServerDefine.PRESENT_FEED_TIME:
                    SaveDataManager.SaveData.pictureUploadCount = 0;
                    break;
                case ServerDefine.PRESENT_REWARD:
                    GameDataManager.TotalInfo.ResetFriendTapCount();
                    break;
                case ServerDefine.PRESENT_TWEET_LOGIN_BONUS:
                    GameDataManager.TotalInfo.ResetFriendTapMoney();
                    break;
                default: break;
            }

        }

    }
}
