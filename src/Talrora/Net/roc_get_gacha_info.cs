/*
 * Result of one gacha play decoded from a nine-element MessagePack array: the gacha id and result
 * index, then the ticket, money, exp, ticket-piece and item rewards as signed integers.
 */
using System;


namespace Talrora.Net
{
	public class roc_get_gacha_info : IMsgPack
	{
		public uint class_code;
		public uint gacha_id;
		public short get_index;
		public int get_ticket;
		public int get_money;
		public int get_exp;
		public int get_ticket_piece;
		public int get_item;
		public int get_item_count;
		public roc_get_gacha_info()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToUInt32(obj[0]);
			gacha_id = Convert.ToUInt32(obj[1]);
			get_index = Convert.ToInt16(obj[2]);
			get_ticket = Convert.ToInt32(obj[3]);
			get_money = Convert.ToInt32(obj[4]);
			get_exp = Convert.ToInt32(obj[5]);
			get_ticket_piece = Convert.ToInt32(obj[6]);
			get_item = Convert.ToInt32(obj[7]);
			get_item_count = Convert.ToInt32(obj[8]);
		}
	}
}
