/*
 * Wraps the server list of friends that can be tapped, with a lookup by player id and a query for
 * the newest send time.
 */
using System;

namespace Talrora.Net
{
	public class roc_friend_tap_player_list : IMsgPack
	{
		public int class_code;
		public friend_tap_player_info[] roc_friend_tap_player_info;	//タップ可能な友達のリスト
		public roc_friend_tap_player_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_friend_tap_player_info = MsgPackHelper.ParseArrayList<friend_tap_player_info>(obj[1] as object[]);
		}

		/// <summary>
		/// target_player_idに該当する friend_tap_player_info を返す
		/// </summary>
		public friend_tap_player_info GetFromPlayerId(uint player_id)
		{
			// Returns the first entry whose target_player_id matches, or null if none does.
			foreach(var p in roc_friend_tap_player_info){
				if (p.target_player_id == player_id){
					return p;
				}
			}
			return null;
		}
		/// <summary>
		///一番最後のGreetTapの時間を取得する
		/// </summary>
		public int GetLastSendTime(){
			// Starting at 0 means an empty list yields 0; for example, send times 5, 12, 7 yield
			// 12.
			int time=0;
			foreach(var p in roc_friend_tap_player_info){
				if (time < p.send_time){
					time = p.send_time;
				}
			}
			return time;
		}
	}
}
