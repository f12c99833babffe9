/*
 * Wraps a server list of friend actions and derives display data from it. GetDisplays keeps only
 * footprint actions and collapses them to one entry per player, keeping the latest.
 * GetLastActionTime finds the newest footprint time.
 */
using System;
using System.Collections.Generic;


namespace Talrora.Net
{
	public class roc_friend_action_list : IMsgPack
	{
		public int class_code;
		public friend_action_info[] roc_friend_action_info;
		public roc_friend_action_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_friend_action_info = MsgPackHelper.ParseArrayList<friend_action_info>(obj[1] as object[]);
		}

		/// <summary>
		/// 表示する友達アクションを取得
		/// </summary>
		public friend_action_info[] GetDisplays()
		{
			// Output keeps first-seen player order; for example, footprints A@10, A@30, B@20
			// become A@30 then B@20.
			List<friend_action_info> items = new List<friend_action_info>();
			//足あと以外は除外し、同じプレイヤーは最終のものだけ残す
			foreach(var p in roc_friend_action_info){
				if (p.type != friend_action_info.TYPE_FOOTPRINT) {
					continue;
				}
				int i=0;
				for (; i<items.Count; i++){
					if (items[i].type != p.type){
						continue;
					}
					if (items[i].target_player_id != p.target_player_id){
						continue;
					}
					if (items[i].action_time < p.action_time){
						items[i] = p;
					}
					break;
				}
				// Reaching the end of the scan means this player has no entry yet, so the action
				// is appended.
				if(i == items.Count){
					items.Add(p);
				}
			}
			return items.ToArray();
		}

		/// <summary>
		/// 一番最後の足あとの時間を取得する
		/// </summary>
		public int GetLastActionTime(){
			// Starts at 0, so a list with no footprints returns 0; for example, footprint times 5,
			// 40, 12 return 40.
			int time=0;
			foreach(var p in roc_friend_action_info){
				if (p.type != friend_action_info.TYPE_FOOTPRINT) {
					continue;
				}
				if (time < p.action_time){
					time = p.action_time;
				}
			}
			return time;
		}
	}
}
