/*
 * Two-element MessagePack reply holding class_code and a maintenance flag, both converted to uint,
 * so negative values throw OverflowException.
 */
using System;


namespace Talrora.Net
{
	public class roc_maintenance_flag : IMsgPack
	{
		public uint class_code;					//方式
		public uint maintenance_flag;			//メンテナンス中かどうかのフラグ
		public roc_maintenance_flag()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToUInt32(obj[0]);
			maintenance_flag = Convert.ToUInt32(obj[1]);
		}
	}
}
