/*
 * Wraps the server's object list: class_code first, then object_info records parsed from the array
 * at index 1.
 */
using System;


namespace Talrora.Net
{
	public class roc_object_list : IMsgPack
	{
		public int class_code;
		public object_info[] roc_object_info;
		public roc_object_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_object_info = MsgPackHelper.ParseArrayList<object_info>(obj[1] as object[]);
		}
	}
}
