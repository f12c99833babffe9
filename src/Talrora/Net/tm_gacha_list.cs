/*
 * Decodes the gacha table and answers which gachas to show, which one has a given id, whether it
 * is within its time window and how many days it has left, using server Unix time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrora.Net {

	public class tm_gacha_list : IMsgPack {
		public tm_gacha_list_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_gacha_list_list>(obj);
		}

		/// <summary>
		/// Drops rows with draw_flag 0 and sorts the rest by view_priority ascending; OrderBy is
		/// stable, so rows with equal priority keep their table order.
		/// </summary>
		public tm_gacha_list_list[] GetDisplayItems() {
			var list = new List<tm_gacha_list_list> ();
			foreach (var item in items) {
				if (item.draw_flag == 0)
					continue;
				list.Add (item);
			}
			return list.OrderBy (p => p.view_priority).ToArray ();
		}

		public tm_gacha_list_list Get(uint gacha_id) {
			foreach (var item in items) {
				if (item.Id == gacha_id)
					return item;
			}
			return null;
		}

	}

	public class tm_gacha_list_list : IMsgPack {
		public int gacha_id;
		public int draw_flag;
		public int first_payment;
		public int payment;
		public int price;
		public int view_priority;
		public int open_time;
		public int close_time;
		public int play_count00;
		public int get_kind00;
		public int play_count01;
		public int get_kind01;
		public int play_count02;
		public int get_kind02;

		public void Parse(object[] obj) {
			gacha_id = Convert.ToInt32(obj[0]);
			draw_flag = Convert.ToInt32(obj[1]);
			first_payment = Convert.ToInt32(obj[2]);
			payment = Convert.ToInt32(obj[3]);
			price = Convert.ToInt32(obj[4]);
			view_priority = Convert.ToInt32(obj[5]);
			open_time = Convert.ToInt32(obj[6]);
			close_time = Convert.ToInt32(obj[7]);
			play_count00 = Convert.ToInt32(obj[8]);
			get_kind00 = Convert.ToInt32(obj[9]);
			play_count01 = Convert.ToInt32(obj[10]);
			get_kind01 = Convert.ToInt32(obj[11]);
			play_count02 = Convert.ToInt32(obj[12]);
			get_kind02 = Convert.ToInt32(obj[13]);
		}

		public uint Id { get { return (uint)gacha_id; } }

		/// <summary>
		/// A zero open_time or close_time means no bound on that side. Both bounds are inclusive;
		/// for example, a close_time equal to now still counts as open.
		/// </summary>
		public bool IsOpen() {
			var time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime ();
			if (open_time != 0 && open_time > time)
				return false;
			if (close_time != 0 && close_time < time)
				return false;
			return true;
		}

		/// <summary>
		/// Whole days left, truncated, but never below 1: 200000 seconds left gives 2, 50000 gives
		/// 0 and so returns 1, and a past or zero close_time also returns 1.
		/// </summary>
		public int LeftDay() {
			var left = close_time - (int)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime ();
			left /= 86400;
			return left <= 0 ? 1 : left;
		}

	}
}
