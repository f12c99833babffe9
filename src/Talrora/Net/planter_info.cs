/*
 * One planter decoded from an eight-element MessagePack array. It shares its first four fields
 * with house_info and object_info, then adds the planted seed id and the start, end and dead
 * times.
 */
using System;


namespace Talrora.Net
{
	public class planter_info : IMsgPack
	{
		public uint item_template_id;
		public int item_index_x_y;
		public byte status;
		public short way_type;
		public uint seed_id;
		public int start_time;
		public int end_time;
		public int dead_time;
		public planter_info()
		{
		}

		public void Parse(object[] obj)
		{
			item_template_id = Convert.ToUInt32(obj[0]);
			item_index_x_y = Convert.ToInt32(obj[1]);
			status = Convert.ToByte(obj[2]);
			way_type = Convert.ToInt16(obj[3]);
			seed_id = Convert.ToUInt32(obj[4]);
			start_time = Convert.ToInt32(obj[5]);
			end_time = Convert.ToInt32(obj[6]);
			dead_time = Convert.ToInt32(obj[7]);
		}
	}
}
