/*
 * Wraps the server's planter list: class_code first, then planter_info records parsed from the
 * array at index 1.
 */
using System;


namespace Talrora.Net
{
	public class roc_planter_list : IMsgPack
	{
		public int class_code;
		public planter_info[] roc_planter_info;
		public roc_planter_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_planter_info = MsgPackHelper.ParseArrayList<planter_info>(obj[1] as object[]);
		}
	}
}
