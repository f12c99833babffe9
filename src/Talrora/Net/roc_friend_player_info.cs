/*
 * One friend player's profile decoded from an eight-element MessagePack array with class_code
 * first; is_tap, is_send_present and friend_status are stored as raw bytes, and no constants are
 * defined for them here.
 */
using System;
using System.Text;


namespace Talrora.Net
{
	public class roc_friend_player_info : IMsgPack
	{
		public int class_code;
		public uint player_id;
		public string player_name;
		public short town_level;
		public uint icon_id;
		public byte is_tap;
		public byte is_send_present;
		public byte friend_status;
		public roc_friend_player_info()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			player_id = Convert.ToUInt32(obj[1]);
			player_name = Encoding.UTF8.GetString(obj[2] as byte[]);
			town_level = Convert.ToInt16(obj[3]);
			icon_id = Convert.ToUInt32(obj[4]);
			is_tap = Convert.ToByte(obj[5]);
			is_send_present = Convert.ToByte(obj[6]);
			friend_status = Convert.ToByte(obj[7]);
		}
	}
}
