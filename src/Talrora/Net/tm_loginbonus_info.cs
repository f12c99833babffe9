using System;

namespace Talrora.Net {

	/// <summary>
	/// This table is not listed in ItemTemplateManager, so it is never downloaded or loaded by it.
	/// </summary>
	public class tm_loginbonus_info : IMsgPack {
		public tm_loginbonus_info_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_loginbonus_info_list>(obj);
		}
	}

	public class tm_loginbonus_info_list : IMsgPack {
		public int login_count;
		public int get_ticket;
		public int get_money;
		public int get_exp;
		public int get_item_template_id;
		public int get_item_count;

		/// <summary>
		/// Six columns by position; unlike tm_login_bonus_item_info_list there is no bonus id or
		/// ticket piece column.
		/// </summary>
		public void Parse(object[] obj) {
			login_count = Convert.ToInt32(obj[0]);
			get_ticket = Convert.ToInt32(obj[1]);
			get_money = Convert.ToInt32(obj[2]);
			get_exp = Convert.ToInt32(obj[3]);
			get_item_template_id = Convert.ToInt32(obj[4]);
			get_item_count = Convert.ToInt32(obj[5]);
		}

	}
}
