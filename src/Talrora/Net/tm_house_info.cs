/*
 * Decodes the house table into rows of eighteen integer columns read by position; the container
 * has no lookups.
 */
using System;

namespace Talrora.Net {

	public class tm_house_info : IMsgPack {
		public tm_house_info_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_house_info_list>(obj);
		}
	}

	public class tm_house_info_list : IMsgPack {
		public int item_template_id;
		public int area_type;
		public int map_type;
		public int reserved_x;
		public int reserved_y;
		public int payment;
		public int price;
		public int sell_flag;
		public int back_flag;
		public int set_max;
		public int set_exp;
		public int set_time;
		public int end_payment;
		public int next_item_template_id;
		public int way_type;
		public int pretty_type;
		public int pretty_value;
		public int character_id;

		/// <summary>
		/// Same columns as tm_decoration_info_list plus back_flag at position 8, which moves every
		/// later column one place on, so the file must use this layout. A null cell becomes 0, and
		/// a row with fewer cells throws IndexOutOfRangeException.
		/// </summary>
		public void Parse(object[] obj) {
			item_template_id = Convert.ToInt32(obj[0]);
			area_type = Convert.ToInt32(obj[1]);
			map_type = Convert.ToInt32(obj[2]);
			reserved_x = Convert.ToInt32(obj[3]);
			reserved_y = Convert.ToInt32(obj[4]);
			payment = Convert.ToInt32(obj[5]);
			price = Convert.ToInt32(obj[6]);
			sell_flag = Convert.ToInt32(obj[7]);
			back_flag = Convert.ToInt32(obj[8]);
			set_max = Convert.ToInt32(obj[9]);
			set_exp = Convert.ToInt32(obj[10]);
			set_time = Convert.ToInt32(obj[11]);
			end_payment = Convert.ToInt32(obj[12]);
			next_item_template_id = Convert.ToInt32(obj[13]);
			way_type = Convert.ToInt32(obj[14]);
			pretty_type = Convert.ToInt32(obj[15]);
			pretty_value = Convert.ToInt32(obj[16]);
			character_id = Convert.ToInt32(obj[17]);
		}

	}
}
