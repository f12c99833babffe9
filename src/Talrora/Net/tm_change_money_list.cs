/*
 * Holds the decoded rows of the money exchange table: the container parses each element of the
 * MsgPack array into a row, and each row reads eleven integer columns by fixed position.
 */
using System;

namespace Talrora.Net {

	public class tm_change_money_list : IMsgPack {
		public tm_change_money_list_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_change_money_list_list>(obj);
		}
	}

	public class tm_change_money_list_list : IMsgPack {
		public int item_template_id;
		public int shop_tag;
		public int draw_flag;
		public int payment;
		public int price;
		public int exchange;
		public int ticket;
		public int money;
		public int ticket_piece;
		public int view_priority;
		public int new_arrived;

		/// <summary>
		/// Column order must match the data file; a row with fewer cells throws
		/// IndexOutOfRangeException, and Convert.ToInt32 turns a null cell into 0.
		/// </summary>
		public void Parse(object[] obj) {
			item_template_id = Convert.ToInt32(obj[0]);
			shop_tag = Convert.ToInt32(obj[1]);
			draw_flag = Convert.ToInt32(obj[2]);
			payment = Convert.ToInt32(obj[3]);
			price = Convert.ToInt32(obj[4]);
			exchange = Convert.ToInt32(obj[5]);
			ticket = Convert.ToInt32(obj[6]);
			money = Convert.ToInt32(obj[7]);
			ticket_piece = Convert.ToInt32(obj[8]);
			view_priority = Convert.ToInt32(obj[9]);
			new_arrived = Convert.ToInt32(obj[10]);
		}

	}
}
