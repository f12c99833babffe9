/*
 * Invite result decoded from a three-element MessagePack array: class_code, an invite flag, and
 * the invite code text built from UTF-8 bytes.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class roc_invite_info : IMsgPack
	{
		public uint class_code;					//方式
		public uint invite_flag;				//招待が成功したかどうかのフラグ
		public string invite_code;	
		public roc_invite_info()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToUInt32(obj[0]);
			invite_flag = Convert.ToUInt32(obj[1]);
			invite_code = Encoding.UTF8.GetString(obj[2] as byte[]);
		}
	}
}
