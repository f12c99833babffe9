using System;


namespace Talrora.Net
{
	/// <summary>
	/// The player's running totals read by quest progress; the Reset methods zero the per-quest counters.
	/// </summary>
	public class roc_total_info : IMsgPack
	{
		public int class_code;
		public uint send_present_total_count;
		public uint login_count;
		public uint harvest_total_count;
		public uint send_present_count;
		public uint receive_proceeds_money;
		public uint harvest_money;
		public uint character_tap_money;
		public uint friend_tap_total_count;
		public uint friend_tap_total_money;
		public uint friend_tap_count;
		public uint friend_tap_money;
		public roc_total_info()
		{
		}

		/// <summary>
		/// Fields follow positions 0 to 11. Convert.ToUInt32 throws OverflowException for a
		/// negative count.
		/// </summary>
		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			send_present_total_count = Convert.ToUInt32(obj[1]);
			login_count = Convert.ToUInt32(obj[2]);
			harvest_total_count = Convert.ToUInt32(obj[3]);
			send_present_count = Convert.ToUInt32(obj[4]);
			receive_proceeds_money = Convert.ToUInt32(obj[5]);
			harvest_money = Convert.ToUInt32(obj[6]);
			character_tap_money = Convert.ToUInt32(obj[7]);
			friend_tap_total_count = Convert.ToUInt32(obj[8]);
			friend_tap_total_money = Convert.ToUInt32(obj[9]);
			friend_tap_count = Convert.ToUInt32(obj[10]);
			friend_tap_money = Convert.ToUInt32(obj[11]);
		}

		/// <summary>
		/// Only the per-quest counters reset. The total fields, login_count and harvest_total_count
		/// keep their values.
		/// </summary>
		public void ResetSendPresentCount() { send_present_count = 0; }
		public void ResetReceiveProceedsMoney() { receive_proceeds_money = 0; }
		public void ResetHarvestMoney() { harvest_money = 0; }
		public void ResetCharacterTapMoney() { character_tap_money = 0; }
		public void ResetFriendTapCount() { friend_tap_count = 0; }
		public void ResetFriendTapMoney() { friend_tap_money = 0; }
	}
}
