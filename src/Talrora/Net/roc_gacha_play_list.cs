/*
 * Tracks how often each result index of each gacha was obtained. After Parse, Init moves the array
 * into items, which AddItem updates and the two getters query, so these calls need Init first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrora.Net
{
	public class roc_gacha_play_list : IMsgPack
	{
		public int class_code;
		public gacha_play_info[] roc_gacha_play_info;		//ガチャで持っているアイテムの一覧
		private List<gacha_play_info> items;

		public roc_gacha_play_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_gacha_play_info = MsgPackHelper.ParseArrayList<gacha_play_info>(obj[1] as object[]);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			if (roc_gacha_play_info != null)
			{
				items = new List<gacha_play_info>();
				items.AddRange(roc_gacha_play_info);
				roc_gacha_play_info = null;
			}
		}

		public void AddItem(uint gacha_id, short get_index)
		{
			// At most one entry is kept per gacha_id and get_index pair, because a match is
			// incremented and returns before the add below.
			foreach(var p in items){
				if (p.gacha_id != gacha_id){
					continue;
				}
				if (p.get_index != get_index){
					continue;
				}
				//データ領域はshortなので飽和させる
				if (p.get_count < short.MaxValue){
					p.get_count ++;
				}
				return;
			}
			//無かったので新規追加
			var info = new gacha_play_info();
			info.gacha_id = gacha_id;
			info.get_index = get_index;
			info.get_count = 1;
			items.Add(info);
		}

		public gacha_play_info[] GetItemsById(uint gacha_id)
		{
			// Returns a new array, which is empty when the gacha has no entries.
			return items.Where(p=>p.gacha_id == gacha_id).ToArray();
		}

		public gacha_play_info GetItem(uint gacha_id, short get_index)
		{
			foreach(var p in items){
				if (p.gacha_id != gacha_id){
					continue;
				}
				if (p.get_index != get_index){
					continue;
				}
				return p;
			}
			return null;
		}
	}
}
