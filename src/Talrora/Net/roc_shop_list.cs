/*
 * Unpacks a shop list reply: a class code, plus an array passed to MsgPackHelper.ParseArrayList
 * that yields shop_info entries, each read from six positional fields.
 */
using System;


namespace Talrora.Net
{
    public class roc_shop_list : IMsgPack
    {
        public int class_code;

        public shop_info[] roc_shop_info;

      

        public roc_shop_list()
        {
        }

        public void Parse(object[] obj)
        {
           class_code = Convert.ToInt32(obj[0]);
           roc_shop_info = MsgPackHelper.ParseArrayList<shop_info>(obj[1] as object[]);
        }
    }
    public class shop_info : IMsgPack
    {
        public uint item_template_id;
        public int item_index_x_y;
        public byte status;
        public short way_type;
        public int start_time;
        public int end_time;

        public shop_info()
        {
        }

        /// <summary>
        /// Same first four fields as puzzle_info, followed by start_time and end_time as 32-bit
        /// integers.
        /// </summary>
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
