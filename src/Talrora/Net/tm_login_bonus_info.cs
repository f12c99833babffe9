/*
 * Decodes the login bonus campaign table, finds a campaign by id, and tells whether that campaign
 * is running at the current server time.
 */
using System;

namespace Talrora.Net {
	public class tm_login_bonus_info : IMsgPack {
		public tm_login_bonus_info_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_login_bonus_info_list>(obj);
		}

		public tm_login_bonus_info_list Get(uint id) {
			foreach (var item in items) {
				if (item.BonusId == id)
					return item;
			}
			return null;
		}

	}

	public class tm_login_bonus_info_list : IMsgPack {
		public int bonus_id;
		public int payment;
		public int start_time;
		public int end_time;
		public int max_count;
		public int main_item_template_id;

		public void Parse(object[] obj) {
			bonus_id = Convert.ToInt32(obj[0]);
			payment = Convert.ToInt32(obj[1]);
			start_time = Convert.ToInt32(obj[2]);
			end_time = Convert.ToInt32(obj[3]);
			max_count = Convert.ToInt32(obj[4]);
			main_item_template_id = Convert.ToInt32(obj[5]);
		}

		public uint BonusId { get { return (uint)bonus_id; } }

		/// <summary>
		/// Both bounds are exclusive, so a campaign is closed at exactly start_time and at exactly
		/// end_time. Unlike the gacha table, a zero bound has no special meaning here.
		/// </summary>
		public bool IsOpen() {
			var now =  (int) MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			return now > start_time && now < end_time;
		}

	}
}
