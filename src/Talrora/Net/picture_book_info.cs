/*
 * One collection-book entry decoded from a four-element MessagePack array; roc_picture_book_list
 * increments its count and updates its times locally after each harvest.
 */
using System;


namespace Talrora.Net
{
	public class picture_book_info : IMsgPack
	{
		public uint get_item_id;		//アイテムテンプレートID
		public int get_item_count;		//収穫回数
		public int first_get_time;		//最初に収穫した時間
		public int new_get_time;		//最後に収穫した時間

		public picture_book_info ()
		{
		}

		public void Parse (object[] obj)
		{
			get_item_id = Convert.ToUInt32(obj[0]);
			get_item_count = Convert.ToInt32(obj[1]);
			first_get_time = Convert.ToInt32(obj[2]);
			new_get_time = Convert.ToInt32(obj[3]);
		}
	}
}
