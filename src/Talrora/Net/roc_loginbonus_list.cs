/*
 * Wraps the server's login-bonus table: class_code first, then loginbonus_info records parsed from
 * the array at index 1.
 */
using System;


namespace Talrora.Net
{
	public class roc_loginbonus_list : IMsgPack
	{
		public int class_code;
		public loginbonus_info[] roc_loginbonus_info;
		public roc_loginbonus_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_loginbonus_info = MsgPackHelper.ParseArrayList<loginbonus_info>(obj[1] as object[]);
		}
	}
}
