/*
 * Stores one minigame's scores and play counts, decoded from a ten-element MessagePack array, and
 * derives from last_play_time and server time whether a free play is available.
 */
using System;

using MeldavelMC.Unity;

namespace Talrora.Net
{
	public class minigame_info : IMsgPack
	{
		public uint minigame_id;
		public uint high_score;
		public int last_play_time;
		public uint play_count;
		public uint good_play_count;
		public uint good_play_total;
		public uint event_id;
		public uint event_play_count;
		public uint event_good_play_count;
		public uint event_good_play_total;
		public minigame_info()
		{
		}

		public void Parse(object[] obj)
		{
			minigame_id = Convert.ToUInt32(obj[0]);
			high_score = Convert.ToUInt32(obj[1]);
			last_play_time = Convert.ToInt32(obj[2]);
			play_count = Convert.ToUInt32(obj[3]);
			good_play_count = Convert.ToUInt32(obj[4]);
			good_play_total = Convert.ToUInt32(obj[5]);
			event_id = Convert.ToUInt32(obj[6]);
			event_play_count = Convert.ToUInt32(obj[7]);
			event_good_play_count = Convert.ToUInt32(obj[8]);
			event_good_play_total = Convert.ToUInt32(obj[9]);
		}

		/// <summary>
		/// フリープレイできるかどうか
		/// </summary>
		public bool IsFreePlay{
			get{
				// Both times are shifted by 32400 seconds and divided into 86400-second days, and
				// a different day number means a new day. For example, a last play at 50000 gives
				// day 0 and now at 60000 gives day 1, so the result is true.
				return (last_play_time + 32400) / 86400 != ((int)MCSystem.GetUnixTimeServerTime() + 32400) / 86400;
			}
		}
	}
}
