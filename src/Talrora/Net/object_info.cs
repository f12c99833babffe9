/*
 * One placed object decoded from a six-element MessagePack array: template id, item_index_x_y,
 * status, way_type, then start and end times as 32-bit integers.
 */
using System;


namespace Talrora.Net
{
	public class object_info : IMsgPack
	{
		public uint item_template_id;
		public int item_index_x_y;
		public byte status;
		public short way_type;
		public int start_time;
		public int end_time;
		public object_info()
		{
		}

		public void Parse(object[] obj)
		{
			item_template_id = Convert.ToUInt32(obj[0]);
			item_index_x_y = Convert.ToInt32(obj[1]);
			status = Convert.ToByte(obj[2]);
			way_type = Convert.ToInt16(obj[3]);
			start_time = Convert.ToInt32(obj[4]);
			end_time = Convert.ToInt32(obj[5]);
		}
	}
}
