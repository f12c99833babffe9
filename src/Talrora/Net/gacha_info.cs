/*
 * Per-gacha play state decoded from a three-element MessagePack array; roc_gacha_list stores these
 * and updates them locally when a play happens.
 */
using System;


namespace Talrora.Net
{
	public class gacha_info : IMsgPack
	{
		public uint gacha_id;				//ガチャID
		public uint play_count;				//ガチャを回した回数
		public short first_payment_flag;	//有料ガチャの初回購入が完了したかどうか
		public gacha_info()
		{
		}

		public void Parse(object[] obj)
		{
			gacha_id = Convert.ToUInt32(obj[0]);
			play_count = Convert.ToUInt32(obj[1]);
			first_payment_flag = Convert.ToInt16(obj[2]);
		}
	}
}
