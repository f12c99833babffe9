/*
 * Wraps a minigame item list: class_code at index 0, then minigame_item_info records parsed from
 * the array at index 1.
 */
using System;


namespace Talrora.Net
{
	public class roc_minigame_item_list : IMsgPack
	{
		public int class_code;
		public minigame_item_info[] roc_minigame_item_info;
		public roc_minigame_item_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_minigame_item_info = MsgPackHelper.ParseArrayList<minigame_item_info>(obj[1] as object[]);
		}
	}
}
