/*
 * Holds the collection-book entries and records harvests locally. Init moves the parsed array into
 * items, and AddHarvestNum and Get then use items, so both need Init first.
 */
using System;
using System.Collections.Generic;

using MeldavelMC.Unity;


namespace Talrora.Net
{
	public class roc_picture_book_list : IMsgPack
	{
		public int class_code;
		public picture_book_info[] roc_picture_book_info;
		private List<picture_book_info> items;
		public roc_picture_book_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_picture_book_info = MsgPackHelper.ParseArrayList<picture_book_info>(obj[1] as object[]);
		}

		public void Init()
		{
			if (roc_picture_book_info != null)
			{
				items = new List<picture_book_info>();
				items.AddRange(roc_picture_book_info);
				roc_picture_book_info = null;
			}
		}

		/// <summary>
		/// A known seed_id gets its count incremented and only new_get_time updated. An unknown one
		/// is added with count 1 and both times set to harvest_time. For example, harvesting seed 5
		/// at 100 and again at 200 gives count 2, first time 100 and newest time 200.
		/// </summary>
		public void AddHarvestNum(int seed_id, int harvest_time)
		{
			for (int i = 0; i < items.Count; i ++)
			{
				// The uint id is cast to int for the comparison, so ids above int.MaxValue compare
				// as negative numbers.
				if ((int)items[i].get_item_id != seed_id)
				{
					continue;
				}
				items[i].get_item_count ++;
				items[i].new_get_time = harvest_time;
				return;
			}
			picture_book_info picture_book_info = new picture_book_info();
			picture_book_info.get_item_id = (uint)seed_id;
			picture_book_info.get_item_count = 1;
			picture_book_info.first_get_time = harvest_time;
			picture_book_info.new_get_time = harvest_time;
			items.Add(picture_book_info);
		}

		public picture_book_info Get(int seed_id)
		{
			for (int i = 0; i < items.Count; i ++)
			{
				if ((int)items[i].get_item_id == seed_id)
				{
					return items[i];
				}
			}
			return null;
		}
	}
}
