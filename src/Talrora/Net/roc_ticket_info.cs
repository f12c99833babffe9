/*
 * Reads a class code, the unsigned ticket total and the number of tickets just added, by position,
 * from a three-element reply.
 */
using System;


namespace Talrora.Net
{
    public class roc_ticket_info : IMsgPack
    {
        public int class_code;
        
        public uint total_ticket;
        
		/// <summary>
		/// 獲得したスタンプ（ここではチケットを示すため修正し対応）
		/// </summary>
		public int add_ticket;

        public roc_ticket_info()
        {
        }

        public void Parse(object[] obj)
        {
           class_code = Convert.ToInt32(obj[0]);
           total_ticket = Convert.ToUInt32(obj[1]);
           add_ticket = Convert.ToInt32(obj[2]);
        }
    }
}
