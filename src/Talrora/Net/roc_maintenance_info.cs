/*
 * Maintenance notice decoded from a five-element MessagePack array: class_code, language id, UTF-8
 * text, and start and end times read as 64-bit integers.
 */
using System;
using System.Text;


namespace Talrora.Net
{
	public class roc_maintenance_info : IMsgPack
	{
		public int class_code;					//方式
		public int language_id;					//言語ID
		public string text;						//文章
		public long start_time;					//開始時刻
		public long end_time;					//終了時刻
		public roc_maintenance_info()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			language_id = Convert.ToInt32(obj[1]);
			text = Encoding.UTF8.GetString(obj[2] as byte[]);
			start_time = Convert.ToInt64(obj[3]);
			end_time = Convert.ToInt64(obj[4]);
		}
	}
}
