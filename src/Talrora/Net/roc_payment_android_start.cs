/*
 * Reply to starting an Android payment: class_code, then the receipt id decoded from UTF-8 bytes
 * at index 1.
 */
using System;
using System.Text;


namespace Talrora.Net
{
	public class roc_payment_android_start : IMsgPack
	{
		public int class_code;
		public string talrora_receipt_id;
		public roc_payment_android_start()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			talrora_receipt_id = Encoding.UTF8.GetString(obj[1] as byte[]);
		}
	}
}
