/*
 * One play-log entry decoded from a four-element MessagePack array: player id, name from UTF-8
 * bytes, type and action time, read by index.
 */
using System;
using System.Text;


namespace Talrora.Net
{
	public class play_log_info : IMsgPack
	{
		public uint player_id;
		public string player_name;
		public int type;
		public int action_time;
		public play_log_info()
		{
		}

		public void Parse(object[] obj)
		{
			player_id = Convert.ToUInt32(obj[0]);
			player_name = Encoding.UTF8.GetString(obj[1] as byte[]);
			type = Convert.ToInt32(obj[2]);
			action_time = Convert.ToInt32(obj[3]);
		}
	}
}
