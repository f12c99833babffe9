/*
 * One placed house decoded from a five-element MessagePack array: template id, item_index_x_y,
 * status, way_type and decoration id, in that index order.
 */
using System;


namespace Talrora.Net
{
	public class house_info : IMsgPack
	{
		public uint item_template_id;
		public int item_index_x_y;
		public byte status;
		public short way_type;
		public uint decoration_id;
		public house_info()
		{
		}

		public void Parse(object[] obj)
		{
			item_template_id = Convert.ToUInt32(obj[0]);
			item_index_x_y = Convert.ToInt32(obj[1]);
			status = Convert.ToByte(obj[2]);
			way_type = Convert.ToInt16(obj[3]);
			decoration_id = Convert.ToUInt32(obj[4]);
		}
	}
}
