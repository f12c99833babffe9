/*
 * Holds one friend action record, decoded by position from a MessagePack array: player id, name as
 * UTF-8 bytes, action type and action time, in that fixed index order.
 */
using System;
using System.Text;


namespace Talrora.Net
{
	public class friend_action_info : IMsgPack
	{
		public const int TYPE_GREET = 0;
		public const int TYPE_FOOTPRINT = 1;	//足あと

		public uint target_player_id;
		public string target_name;
		public int type;
		public int action_time;
		public friend_action_info()
		{
		}

		public void Parse(object[] obj)
		{
			target_player_id = Convert.ToUInt32(obj[0]);
			target_name = Encoding.UTF8.GetString(obj[1] as byte[]);
			type = Convert.ToInt32(obj[2]);
			action_time = Convert.ToInt32(obj[3]);
		}
	}
}
