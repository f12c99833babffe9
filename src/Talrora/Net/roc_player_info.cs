/*
 * Full player profile decoded by fixed index from a twenty-two-element MessagePack array, with
 * class_code first. The field order in Parse must match the server's layout exactly, because each
 * value is read by position. Convert throws OverflowException when a number does not fit its
 * target type.
 */
using System;
using System.Text;


namespace Talrora.Net
{
	public class roc_player_info : IMsgPack
	{
		public int class_code;					//方式
		public uint player_id;					//プレイヤーID
		public string player_name;				//プレイヤー名
		public uint money;						//貯金
		public short town_level;				//街レベル
		public short quest_level;				//クエストレベル
		public uint icon_id;					//アイコンID
		public uint total_ticket;				//成長チケット総枚数
		public uint ticket_piece;				//成長チケットのかけら枚数
		public uint tutorial_count;				//チュートリアルが完了したかどうかのフラグ
		public byte is_review_ios;				//iosの審査
		public byte is_review_android;			//andoroidの審査
		public int last_character_tap_time;		//キャラクタータップをしたときにこの時間を更新する
		public int last_friend_tap_time;		//フレンドタップをしたときにこの時間を更新する
		public uint invite_flag;
		public int is_tweet_today;				//今日ツイートしたかどうか
		public short last_tweet_lv;				//ツイートしたときの街レベル
		public int is_feed_today;				//今日Facebookにシェアしたかどうか
		public short last_feed_lv;				//Facebookにシェアしたときの街レベル
		public uint reward_flag;				//報酬を受け取れるかどうかのフラグ
		public int is_line_today;				//今日ラインにシェアしたかどうか
		public short last_line_lv;				//ラインにシェアしたときの街レベル
		public roc_player_info()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			player_id = Convert.ToUInt32(obj[1]);
			// A non-byte-array element becomes null through the as cast, and Encoding.GetString
			// throws ArgumentNullException on null.
			player_name = Encoding.UTF8.GetString(obj[2] as byte[]);
			money = Convert.ToUInt32(obj[3]);
			town_level = Convert.ToInt16(obj[4]);
			quest_level = Convert.ToInt16(obj[5]);
			icon_id = Convert.ToUInt32(obj[6]);
			total_ticket = Convert.ToUInt32(obj[7]);
			ticket_piece = Convert.ToUInt32(obj[8]);
			tutorial_count = Convert.ToUInt32(obj[9]);
			is_review_ios = Convert.ToByte(obj[10]);
			is_review_android = Convert.ToByte(obj[11]);
			last_character_tap_time = Convert.ToInt32(obj[12]);
			last_friend_tap_time = Convert.ToInt32(obj[13]);
			invite_flag = Convert.ToUInt32(obj[14]);
			// Each share channel arrives as a pair: a today flag read as int and the town level at
			// that time read as short. Tweet, feed and line sit at indexes 15–16, 17–18 and 20–21,
			// with reward_flag between them at 19.
			is_tweet_today = Convert.ToInt32(obj[15]);
			last_tweet_lv = Convert.ToInt16(obj[16]);
			is_feed_today = Convert.ToInt32(obj[17]);
			last_feed_lv = Convert.ToInt16(obj[18]);
			reward_flag = Convert.ToUInt32(obj[19]);
			is_line_today = Convert.ToInt32(obj[20]);
			last_line_lv = Convert.ToInt16(obj[21]);
		}
	}
}
