/*
 * Login reply decoded from a five-element MessagePack array: class_code, the player-created flag,
 * tutorial count, server time and invite flag, all as 32-bit integers.
 */
using System;


namespace Talrora.Net
{
	public class roc_login_player : IMsgPack
	{
		public int class_code;
		public int is_create_player;
		public int tutorial_count;
		public int server_time;
		public int invite_flag;
		public roc_login_player()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			is_create_player = Convert.ToInt32(obj[1]);
			tutorial_count = Convert.ToInt32(obj[2]);
			server_time = Convert.ToInt32(obj[3]);
			invite_flag = Convert.ToInt32(obj[4]);
		}
	}
}
