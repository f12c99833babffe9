using System;


namespace Talrora.Net
{
	/// <summary>
	/// Town level and experience; base_exp and next_exp bound the current level (equal at the top).
	/// </summary>
	public class roc_town_info : IMsgPack
	{
		public int class_code;
		public short level;				//街レベル
		public uint experience;			//経験値
		public uint base_exp;			//現レベルの必要経験値
		public uint next_exp;			//次レベルの必要経験値
		public int sizeup_flag;			//拡張済み（bit n-1 = n回目）
		public roc_town_info()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			level = Convert.ToInt16(obj[1]);
			experience = Convert.ToUInt32(obj[2]);
			base_exp = Convert.ToUInt32(obj[3]);
			next_exp = Convert.ToUInt32(obj[4]);
			sizeup_flag = Convert.ToInt32(obj[5]);
		}
	}
}
