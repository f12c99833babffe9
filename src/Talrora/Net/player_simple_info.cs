/*
 * Summary of one player decoded from a four-element MessagePack array and used as the element type
 * of roc_player_list; the name arrives as UTF-8 bytes.
 */
using System;
using System.Text;


namespace Talrora.Net
{
	public class player_simple_info : IMsgPack
	{
		public uint player_id;		//プレイヤーID
		public string player_name;	//プレイヤー名
		public short town_level;	//街レベル
		public uint icon_id;		//アイコンID
		public player_simple_info()
		{
		}

		public void Parse(object[] obj)
		{
			player_id = Convert.ToUInt32(obj[0]);
			player_name = Encoding.UTF8.GetString(obj[1] as byte[]);
			town_level = Convert.ToInt16(obj[2]);
			icon_id = Convert.ToUInt32(obj[3]);
		}
	}
}
