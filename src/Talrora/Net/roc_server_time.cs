/*
 * Reads a class code and then the server time from a two-element reply array.
 */
using System;


namespace Talrora.Net
{
    public class roc_server_time : IMsgPack
    {
        public int class_code;
        
        public int server_time;      

        public roc_server_time()
        {
        }

        public void Parse(object[] obj)
        {
            class_code = Convert.ToInt32(obj[0]);
            server_time = Convert.ToInt32(obj[1]);
        }
    }
}
