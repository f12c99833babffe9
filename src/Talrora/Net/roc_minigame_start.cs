/*
 * Minigame start reply decoded from a four-element MessagePack array: class_code, minigame id and
 * first_flag, then a nested array parsed into minigame_item_info records.
 */
using System;


namespace Talrora.Net
{
	public class roc_minigame_start : IMsgPack
	{
		public uint class_code;
		public uint minigame_id;
		/// <summary>
		/// 前回遊んでから24時間以上たってたらtrue
		/// </summary>
		public uint first_flag;
		public minigame_item_info[] roc_minigame_item_info;
		public roc_minigame_start()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToUInt32(obj[0]);
			minigame_id = Convert.ToUInt32(obj[1]);
			first_flag = Convert.ToUInt32(obj[2]);
			roc_minigame_item_info = MsgPackHelper.ParseArrayList<minigame_item_info>(obj[3] as object[]);
		}
	}
}
