/*
 * One login-bonus row decoded from a six-element MessagePack array: a login count plus ticket,
 * money, exp, item template id and item count, all converted to uint, so a negative value throws
 * OverflowException.
 */
using System;


namespace Talrora.Net
{
	public class loginbonus_info : IMsgPack
	{
		public uint login_count;
		public uint get_ticket;
		public uint get_money;
		public uint get_exp;
		public uint get_item_template_id;
		public uint get_item_count;
		public loginbonus_info()
		{
		}

		public void Parse(object[] obj)
		{
			login_count = Convert.ToUInt32(obj[0]);
			get_ticket = Convert.ToUInt32(obj[1]);
			get_money = Convert.ToUInt32(obj[2]);
			get_exp = Convert.ToUInt32(obj[3]);
			get_item_template_id = Convert.ToUInt32(obj[4]);
			get_item_count = Convert.ToUInt32(obj[5]);
		}
	}
}
