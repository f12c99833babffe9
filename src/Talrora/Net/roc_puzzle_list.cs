/*
 * Unpacks a server reply into a class code and an array of puzzle_info entries, each read by
 * position as item_template_id, item_index_x_y, status and way_type.
 */
using System;


namespace Talrora.Net
{
    public class roc_puzzle_list : IMsgPack
    {
        public int class_code;

        public puzzle_info[] roc_puzzle_info;      

        public roc_puzzle_list()
        {
        }

        public void Parse(object[] obj)
        {
           class_code = Convert.ToInt32(obj[0]);
           roc_puzzle_info = MsgPackHelper.ParseArrayList<puzzle_info>(obj[1] as object[]);
        }
    }
    public class puzzle_info : IMsgPack
    {
        public uint item_template_id;
        public int item_index_x_y;
        public byte status;
        public short way_type;
        
        public puzzle_info()
        {
        }

        public void Parse(object[] obj)
        {
           item_template_id = Convert.ToUInt32(obj[0]);
           item_index_x_y = Convert.ToInt32(obj[1]);
           status = Convert.ToByte(obj[2]);
           // Convert.ToInt16 throws OverflowException when the value falls outside the range of
           // short.
           way_type = Convert.ToInt16(obj[3]);
        }
    }
}
