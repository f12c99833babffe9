/*
 * Decodes the character tap bonus table and picks rows from it, either by id or at random,
 * weighted by each row's probability.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talrora.Net {
	public class tm_character_tap_bonus_info : IMsgPack {
		public tm_character_tap_bonus_info_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_character_tap_bonus_info_list>(obj);
		}

		/// <summary>
		/// Returns the first row with this id, including rows that the random pick leaves out, or
		/// null when none matches.
		/// </summary>
		public tm_character_tap_bonus_info_list Get(int bonus_id) {
			foreach (var item in items) {
				if (item.bonus_id == bonus_id)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Draws only from rows that give neither tickets nor ticket pieces; the weights of all
		/// other rows are left out of the sum.
		/// </summary>
		public tm_character_tap_bonus_info_list GetBonusNormal() {
			var temp = new List<tm_character_tap_bonus_info_list> ();
			foreach (var item in items) {
				if (item.get_ticket > 0)
					continue;
				if (item.get_ticket_piece > 0)
					continue;
				temp.Add (item);
			}
			int sum = 0;
			foreach (var item in temp) {
				sum += item.probability;
			}
			// Unity's integer Range excludes its upper bound, so result lies in 0..sum-1 and each
			// row wins in proportion to its weight. A zero-weight row can never win, and an empty
			// pool returns null.
			int result = UnityEngine.Random.Range (0, sum);
			foreach (var item in temp) {
				// A row is picked once the running remainder drops below zero. Example
				// weights 3,5: result 0..2 picks the first, 3..7 the second.
				if ((result -= item.probability) >= 0)
					continue;
				return item;
			}
			return null;
		}

	}
	
	public class tm_character_tap_bonus_info_list : IMsgPack {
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
