/*
 * Models one friend slot decoded from a nine-element MessagePack array, with status constants
 * naming the relationship state. Each Is* property compares status against one constant. IsNew
 * also checks the saved visit record and the server clock. Clear resets every field so the slot
 * reads as FREE again.
 */
using System;
using System.Text;

using MeldavelMC.Unity;

namespace Talrora.Net
{
	public class friend_info : IMsgPack
	{
		/// <summary>
		/// 何もない
		/// </summary>
		public const byte FREE = 0;
		/// <summary>
		/// 許可を求めている(こっちから)
		/// </summary>
		public const byte REQ_SEND = 1;
		/// <summary>
		/// 許可を求めている(相手から)
		/// </summary>
		public const byte REQ_RECV = 2;
		/// <summary>
		/// 友達
		/// </summary>
		public const byte FRIEND = 3;
		public uint target_player_id;
		public string target_name;
		/// <summary>
		/// Compared against FREE, REQ_SEND, REQ_RECV and FRIEND; any other byte makes all four Is*
		/// properties false.
		/// </summary>
		public byte status;
		public int application_time;
		public int send_present_count;
		public int get_present_count;
		public int send_tap_count;
		public int get_tap_count;
		public int town_lv;
		public friend_info()
		{
		}

		public void Parse(object[] obj)
		{
			target_player_id = Convert.ToUInt32(obj[0]);
			target_name = Encoding.UTF8.GetString(obj[1] as byte[]);
			status = Convert.ToByte(obj[2]);
			application_time = Convert.ToInt32(obj[3]);
			send_present_count = Convert.ToInt32(obj[4]);
			get_present_count = Convert.ToInt32(obj[5]);
			send_tap_count = Convert.ToInt32(obj[6]);
			get_tap_count = Convert.ToInt32(obj[7]);
			town_lv = Convert.ToInt32(obj[8]);
		}

		public bool IsFree
		{
			get
			{
				return status == FREE;
			}
		}

		public bool IsFriend
		{
			get
			{
				return status == FRIEND;
			}
		}

		public bool IsReqSend
		{
			get
			{
				return status == REQ_SEND;
			}
		}

		public bool IsReqRecv
		{
			get
			{
				return status == REQ_RECV;
			}
		}

		/// <summary>
		/// 追加された日から1週間以内
		/// </summary>
		public bool IsNew
		{
			get
			{
				// A slot that is not a friend, or whose player is already recorded as visited,
				// never counts as new.
				if( IsFriend == false || SaveDataManager.SaveData.friendVisit.IsVisit(target_player_id) == true)
				{
					return false;
				}
				// 604800 seconds is seven days; for example, application_time 1000 stays new while
				// server time is below 605800. The long literal widens the sum before the ulong
				// cast.
				return (ulong)(application_time + 604800L) > MCSystem.GetUnixTimeServerTime();
			}
		}

		/// <summary>
		/// 情報を初期化
		/// </summary>
		public void Clear()
		{
			this.target_player_id = 0;
			// Uses an empty string rather than null, so readers of target_name after Remove still
			// get a usable string.
			this.target_name = String.Empty;
			this.status = FREE;
			this.application_time = 0;
			this.send_present_count = 0;
			this.get_present_count = 0;
			this.send_tap_count = 0;
			this.get_tap_count = 0;
			this.town_lv = 0;
		}
	}
}
