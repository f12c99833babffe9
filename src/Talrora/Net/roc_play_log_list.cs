/*
 * Wraps the server's play log: class_code first, then play_log_info records parsed from the array
 * at index 1.
 */
using System;


namespace Talrora.Net
{
	public class roc_play_log_list : IMsgPack
	{
		public int class_code;
		public play_log_info[] roc_play_log_info;
		public roc_play_log_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_play_log_info = MsgPackHelper.ParseArrayList<play_log_info>(obj[1] as object[]);
		}
	}
}
