/*
 * Decodes the per-login rewards of login bonus campaigns and returns all rows for one campaign id.
 */
using System;
using System.Linq;

namespace Talrora.Net {

	public class tm_login_bonus_item_info : IMsgPack {
		public tm_login_bonus_item_info_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_login_bonus_item_info_list>(obj);
		}

		/// <summary>
		/// Rows come back in table order, not sorted by login_count; an unknown id gives an empty
		/// array.
		/// </summary>
		public tm_login_bonus_item_info_list[] GetItems(uint id) {
			return items.Where (p => p.BonusId == id).ToArray ();
		}

	}

	public class tm_login_bonus_item_info_list : IMsgPack {
		public int bonus_id;
		public int login_count;
		public int rarity;
		public int get_ticket;
		public int get_money;
		public int get_exp;
		public int get_ticket_piece;
		public int get_item_template_id;
		public int get_item_count;

		/// <summary>
		/// Nine columns by fixed position; a null cell becomes 0, and a row with fewer cells throws
		/// IndexOutOfRangeException.
		/// </summary>
		public void Parse(object[] obj) {
			bonus_id = Convert.ToInt32(obj[0]);
			login_count = Convert.ToInt32(obj[1]);
			rarity = Convert.ToInt32(obj[2]);
			get_ticket = Convert.ToInt32(obj[3]);
			get_money = Convert.ToInt32(obj[4]);
			get_exp = Convert.ToInt32(obj[5]);
			get_ticket_piece = Convert.ToInt32(obj[6]);
			get_item_template_id = Convert.ToInt32(obj[7]);
			get_item_count = Convert.ToInt32(obj[8]);
		}

		public uint BonusId { get { return (uint)bonus_id; } }
	}
}
