/*
 * Wraps the server's house list: class_code first, then an array of house_info records parsed
 * element by element.
 */
using System;


namespace Talrora.Net
{
	public class roc_house_list : IMsgPack
	{
		public int class_code;
		public house_info[] roc_house_info;
		public roc_house_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_house_info = MsgPackHelper.ParseArrayList<house_info>(obj[1] as object[]);
		}
	}
}
