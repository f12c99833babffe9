/*
 * Records how often one result index of one gacha was obtained, decoded from a three-element
 * MessagePack array.
 */
using System;

namespace Talrora.Net
{
	public class gacha_play_info : IMsgPack
	{
		public uint gacha_id;
		public short get_index;
		public short get_count;

		public gacha_play_info ()
		{
		}

		public void Parse (object[] obj)
		{
			gacha_id = Convert.ToUInt32 (obj [0]);
			get_index = Convert.ToInt16 (obj [1]);
			get_count = Convert.ToInt16 (obj [2]);
		}
	}
}
