/*
 * Decodes the friend tap bonus table and returns a row by id or a weighted random row, optionally
 * leaving out rows that give tickets or ticket pieces.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Talrora.Net {
	public class tm_friend_tap_bonus_info : IMsgPack {
		public tm_friend_tap_bonus_info_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_friend_tap_bonus_info_list>(obj);
		}

		/// <summary>
		/// With IsIncludeRare false, only rows with no tickets and no ticket pieces remain; for
		/// example, a row with get_ticket 1 is dropped. The draw then runs over the filtered array.
		/// </summary>
		public tm_friend_tap_bonus_info_list GetRandom(bool IsIncludeRare) {
			return GetRandom(items.Where(p => IsIncludeRare || (p.get_ticket <= 0 && p.get_ticket_piece <= 0)).ToArray());
		}

		private tm_friend_tap_bonus_info_list GetRandom(tm_friend_tap_bonus_info_list[] list) {
			int sum = 0;
			foreach (var item in list) {
				sum += item.probability;
			}
			// An empty list, or weights that sum to zero or less, yields null without drawing.
			if (sum <= 0)
				return null;
			// Same weighted pick as the tap bonus table: result runs 0..sum-1 and a row wins once
			// the remainder drops below zero.
			int result = UnityEngine.Random.Range(0, sum);
			// A zero-weight row leaves the remainder unchanged and so can never be returned.
			foreach (var item in list) {
				if ((result -= item.probability) >= 0)
					continue;
				return item;
			}
			return null;
		}

		public tm_friend_tap_bonus_info_list GetFromId(int id) {
			foreach (var item in items) {
				if (item.bonus_id == id)
					return item;
			}
			return null;
		}
	}


	public class tm_friend_tap_bonus_info_list : IMsgPack {
		public int bonus_id;
		public int get_ticket;
		public int get_money;
		public int get_exp;
		public int get_ticket_piece;
		public int get_item_template_id;
		public int get_item_count;
		public int probability;

		public void Parse(object[] obj) {
			bonus_id = Convert.ToInt32(obj[0]);
			get_ticket = Convert.ToInt32(obj[1]);
			get_money = Convert.ToInt32(obj[2]);
			get_exp = Convert.ToInt32(obj[3]);
			get_ticket_piece = Convert.ToInt32(obj[4]);
			get_item_template_id = Convert.ToInt32(obj[5]);
			get_item_count = Convert.ToInt32(obj[6]);
			probability = Convert.ToInt32(obj[7]);
		}
	}
}
