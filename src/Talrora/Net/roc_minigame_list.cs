/*
 * Wraps the server's minigame list; class_code is read as uint, then each element becomes a
 * minigame_info.
 */
using System;


namespace Talrora.Net
{
	public class roc_minigame_list : IMsgPack
	{
		public uint class_code;
		public minigame_info[] roc_minigame_info;
		public roc_minigame_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToUInt32(obj[0]);
			roc_minigame_info = MsgPackHelper.ParseArrayList<minigame_info>(obj[1] as object[]);
		}
	}
}
