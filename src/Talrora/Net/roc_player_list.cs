/*
 * A page of player summaries: class_code, then total_count at index 1, then player_simple_info
 * records from index 2. Nothing here ties total_count to the array length.
 */
using System;


namespace Talrora.Net
{
	public class roc_player_list : IMsgPack
	{
		public int class_code;					//方式
		public int total_count;					//総数
		public player_simple_info[] roc_player_simple_info;	//プレイヤー情報データ構造
		public roc_player_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			total_count = Convert.ToInt32(obj[1]);
			roc_player_simple_info = MsgPackHelper.ParseArrayList<player_simple_info>(obj[2] as object[]);
		}
	}
}
