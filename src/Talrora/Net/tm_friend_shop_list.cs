/*
 * Decodes the friend shop table; each row has twelve integer columns read by position, and the
 * container offers no lookups.
 */
using System;

namespace Talrora.Net {

	public class tm_friend_shop_list : IMsgPack {
		public tm_friend_shop_list_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_friend_shop_list_list>(obj);
		}

	}

	public class tm_friend_shop_list_list : IMsgPack {
		public int item_template_id;
		public int draw_flag;
		public int payment;
		public int price;
		public int view_priority;
		public int new_arrived;
		public int send_ticket;
		public int send_money;
		public int send_exp;
		public int send_ticket_piece;
		public int send_item_template_id;
		public int send_item_count;

		/// <summary>
		/// Column positions must match the data file exactly; a row with fewer cells throws
		/// IndexOutOfRangeException, and a null cell becomes 0.
		/// </summary>
		public void Parse(object[] obj) {
			item_template_id = Convert.ToInt32(obj[0]);
			draw_flag = Convert.ToInt32(obj[1]);
			payment = Convert.ToInt32(obj[2]);
			price = Convert.ToInt32(obj[3]);
			view_priority = Convert.ToInt32(obj[4]);
			new_arrived = Convert.ToInt32(obj[5]);
			send_ticket = Convert.ToInt32(obj[6]);
			send_money = Convert.ToInt32(obj[7]);
			send_exp = Convert.ToInt32(obj[8]);
			send_ticket_piece = Convert.ToInt32(obj[9]);
			send_item_template_id = Convert.ToInt32(obj[10]);
			send_item_count = Convert.ToInt32(obj[11]);
		}

	}
}
