/*
 * One receipt record decoded from a five-element MessagePack array; register_day is read as a
 * 64-bit value, while the other numbers are 32-bit.
 */
using System;
using System.Text;


namespace Talrora.Net
{
	public class roc_ios_receipt_info : IMsgPack
	{
		public int class_code;
		public string talrora_receipt_id;
		public int template_id;
		public long register_day;
		public int state;
		public roc_ios_receipt_info()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			talrora_receipt_id = Encoding.UTF8.GetString(obj[1] as byte[]);
			template_id = Convert.ToInt32(obj[2]);
			register_day = Convert.ToInt64(obj[3]);
			state = Convert.ToInt32(obj[4]);
		}
	}
}
