/*
 * Holds one friend-tap entry decoded from a four-element MessagePack array: target id, UTF-8 name,
 * ticket-piece count and send time, read by index in that order.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class friend_tap_player_info : IMsgPack
	{
		public uint target_player_id;
		public string target_name;
		public uint get_ticket_piece;
		public int send_time;
		public friend_tap_player_info()
		{
		}

		public void Parse(object[] obj)
		{
			target_player_id = Convert.ToUInt32(obj[0]);
			target_name = Encoding.UTF8.GetString(obj[1] as byte[]);
			get_ticket_piece = Convert.ToUInt32(obj[2]);
			send_time = Convert.ToInt32(obj[3]);
		}

		/// <summary>
		/// 今タップ可能かどうか
		/// </summary>
		public bool IsCanTapNow(){
			return false;
		}
	}
}
