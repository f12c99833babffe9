/*
 * Minigame result decoded from a ten-element MessagePack array: minigame id, remaining play count,
 * growth-ticket use count, then the reward amounts.
 */
using System;


namespace Talrora.Net
{
	public class roc_minigame_end : IMsgPack
	{
		public uint class_code;
		public uint minigame_id;
		/// <summary>
		/// ミニゲームの残り回数
		/// </summary>
		public uint rest_count;
		/// <summary>
		/// 成長チケット消費回数
		/// </summary>
		public uint grow_count;
		/// <summary>
		/// 報酬
		/// </summary>
		public uint get_ticket;	//チケット
		/// <summary>
		/// These reward fields follow get_ticket in wire order; each is a uint except
		/// get_item_count, which is read as a signed short.
		/// </summary>
		public uint get_money;
		public uint get_exp;
		public uint get_ticket_piece;
		public uint get_item;
		public short get_item_count;
		public roc_minigame_end()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToUInt32(obj[0]);
			minigame_id = Convert.ToUInt32(obj[1]);
			rest_count = Convert.ToUInt32(obj[2]);
			grow_count = Convert.ToUInt32(obj[3]);
			get_ticket = Convert.ToUInt32(obj[4]);
			get_money = Convert.ToUInt32(obj[5]);
			get_exp = Convert.ToUInt32(obj[6]);
			get_ticket_piece = Convert.ToUInt32(obj[7]);
			get_item = Convert.ToUInt32(obj[8]);
			get_item_count = Convert.ToInt16(obj[9]);
		}
	}
}
