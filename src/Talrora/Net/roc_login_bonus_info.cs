/*
 * Login-bonus status decoded from an eight-element MessagePack array: bonus id, count, get time,
 * the last tweet, feed and line counts, and login_bonus_flag. Bit constants are defined alongside
 * these fields.
 */
using System;

using MeldavelMC.Unity;

namespace Talrora.Net
{
	public class roc_login_bonus_info : IMsgPack
	{
		/// <summary>
		/// 報酬の条件を満たしていない
		/// </summary>
		public const int REWARD_FLAG_NONE = 0x00000000;
		/// <summary>
		/// 報酬の条件を満たしている
		/// </summary>
		public const int REWARD_FLAG_TWEET = 0x00000001;
		/// <summary>
		/// Each constant is a separate bit, so they combine with OR; REWARD_FLAG_ALL is 1|2|4 = 7,
		/// and one bit is tested with a mask such as (value &amp; REWARD_FLAG_FEED) != 0.
		/// </summary>
		public const int REWARD_FLAG_FEED = 0x00000002;
		public const int REWARD_FLAG_LINE = 0x00000004;
		public const int REWARD_FLAG_ALL = 0x00000007;

		public int class_code;
		public int bonus_id;
		public int count;
		public int get_time;
		public int last_tweet_count;
		public int last_feed_count;
		public int last_line_count;
		public int login_bonus_flag;
		public roc_login_bonus_info()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			bonus_id = Convert.ToInt32(obj[1]);
			count = Convert.ToInt32(obj[2]);
			get_time = Convert.ToInt32(obj[3]);
			last_tweet_count = Convert.ToInt32(obj[4]);
			last_feed_count = Convert.ToInt32(obj[5]);
			last_line_count = Convert.ToInt32(obj[6]);
			login_bonus_flag = Convert.ToInt32(obj[7]);
		}
	}
}
