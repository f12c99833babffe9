/*
 * Decodes the gacha prize table, where each row is keyed by a gacha id plus an index within that
 * gacha, and looks up one prize or all prizes of a gacha.
 */
using System;
using System.Collections.Generic;

namespace Talrora.Net {

	public class tm_gacha_item_list : IMsgPack {
		public tm_gacha_item_list_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_gacha_item_list_list>(obj);
		}

		/// <summary>
		/// Compares through the Id and Index properties, so both sides are converted: the stored
		/// index is cast to short before the comparison.
		/// </summary>
		public tm_gacha_item_list_list Get(uint gacha_id, short index) {
			foreach (var item in items) {
				if (item.Id == gacha_id && item.Index == index)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Returns matching rows in table order; an unknown gacha id yields an empty array, not
		/// null.
		/// </summary>
		public tm_gacha_item_list_list[] Gets(uint gacha_id) {
			var list = new List<tm_gacha_item_list_list> ();
			foreach (var item in items) {
				if (item.Id == gacha_id)
					list.Add (item);
			}
			return list.ToArray ();
		}

	}

	public class tm_gacha_item_list_list : IMsgPack {
		public int gacha_id;
		public int index;
		public int view_priority;
		public int rarity;
		public int probability;
		public int get_ticket;
		public int get_money;
		public int get_exp;
		public int get_ticket_piece;
		public int get_item;
		public int get_item_count;

		public void Parse(object[] obj) {
			gacha_id = Convert.ToInt32(obj[0]);
			index = Convert.ToInt32(obj[1]);
			view_priority = Convert.ToInt32(obj[2]);
			rarity = Convert.ToInt32(obj[3]);
			probability = Convert.ToInt32(obj[4]);
			get_ticket = Convert.ToInt32(obj[5]);
			get_money = Convert.ToInt32(obj[6]);
			get_exp = Convert.ToInt32(obj[7]);
			get_ticket_piece = Convert.ToInt32(obj[8]);
			get_item = Convert.ToInt32(obj[9]);
			get_item_count = Convert.ToInt32(obj[10]);
		}

		/// <summary>
		/// Unchecked casts: a negative gacha_id becomes a large uint, and an index outside the
		/// short range wraps around.
		/// </summary>
		public uint Id { get { return (uint)gacha_id; } }
		public short Index { get { return (short)index; } }
	}
}
