/*
 * Holds per-gacha play state from the server and updates it locally. Init moves the parsed array
 * into items. Get and Play read items, so they need Init first.
 */
using System;
using System.Collections.Generic;

namespace Talrora.Net
{
	public class roc_gacha_list : IMsgPack
	{
		public int class_code;
		public gacha_info[] roc_gacha_info;				//ガチャの情報
		private List<gacha_info> items;

		public roc_gacha_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_gacha_info = MsgPackHelper.ParseArrayList<gacha_info>(obj[1] as object[]);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			if (roc_gacha_info != null)
			{
				items = new List<gacha_info>();
				items.AddRange(roc_gacha_info);
				roc_gacha_info = null;
			}
		}

		public gacha_info Get(uint gacha_id)
		{
			foreach(var p in items){
				if (p.gacha_id == gacha_id){
					return p;
				}
			}
			return null;
		}

		/// <summary>
		/// プレイしたことにする
		/// </summary>
		public void Play(uint gacha_id)
		{
			// An unseen gacha gets a new entry starting at zero, so its first Play leaves
			// play_count at 1 and first_payment_flag at 1.
			var info = Get(gacha_id);
			if (info == null)
			{
				info = new gacha_info();
				info.gacha_id = gacha_id;
				info.play_count = 0;
				info.first_payment_flag = 0;
				items.Add(info);
			}
			info.play_count ++;
			info.first_payment_flag = 1;
		}
	}
}
