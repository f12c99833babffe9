/*
 * Unpacks a server reply listing presents exchanged with other players. Parse reads a class code
 * and passes the nested array to MsgPackHelper.ParseArrayList, which builds present_player_info
 * entries that each read their four fields by position.
 */
using System;
using System.Text;


namespace Talrora.Net
{
    public class roc_present_player_list : IMsgPack
    {
        public int class_code;

        public present_player_info[] roc_present_player_info;

        public roc_present_player_list()
        {
        }

        public void Parse(object[] obj)
        {
           class_code = Convert.ToInt32(obj[0]);
           roc_present_player_info = MsgPackHelper.ParseArrayList<present_player_info>(obj[1] as object[]);
        }
    }
    public class present_player_info : IMsgPack
    {
        public uint target_player_id;
        /// <summary>フレンド役の名前</summary>
        public string target_name;
        public uint item_template_id;
        public int send_time;
        public present_player_info()
        {
        }

        public void Parse(object[] obj)
        {
           target_player_id = Convert.ToUInt32(obj[0]);
           // obj[1] has to be a byte array: the as cast gives null for anything else, and
           // Encoding.GetString throws on null.
           target_name = Encoding.UTF8.GetString(obj[1] as byte[]);
           item_template_id = Convert.ToUInt32(obj[2]);
           send_time = Convert.ToInt32(obj[3]);
        }
    }
}
