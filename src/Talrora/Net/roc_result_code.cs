/*
 * Reads a fixed five-element reply by position into a result code, two player ids, a new session
 * id and the server time; the order in Parse must match the order of the reply.
 */
using System;


namespace Talrora.Net
{
    public class roc_result_code : IMsgPack
    {
        public int ResultCode;
        public uint PlayerID;
        public uint TargetPlayerID;
        public int NewSessionID;
        public int ServerTime;
        public roc_result_code()
        {
        }

        public void Parse(object[] obj)
        {
           ResultCode = Convert.ToInt32(obj[0]);
           PlayerID = Convert.ToUInt32(obj[1]);
           TargetPlayerID = Convert.ToUInt32(obj[2]);
           NewSessionID = Convert.ToInt32(obj[3]);
           ServerTime = Convert.ToInt32(obj[4]);
        }
    }
}
