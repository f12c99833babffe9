using System;
using System.Text;


namespace Talrora.Net
{
	/// <summary>
	/// One present; target fields are 0 or empty when no player is involved.
	/// </summary>
	public class present_info : IMsgPack
	{
		public int item_index;
		public byte status;				//ステータス
		/// <summary>
		/// 種類
		/// </summary>
		public short type;
		/// <summary>
		/// コメントID
		/// </summary>
		public uint comment_id;
		/// <summary>
		/// 相手 ここだけ使、使われない場合のものは 0 入る
		/// </summary>
		public uint target_player_id;
		/// <summary>
		/// 相手の名前 ここだけ使、使われない場合のものは Empty 入る
		/// </summary>
		public string target_name;
		/// <summary>
		/// プレゼントボックスに入っているチケット
		/// </summary>
		public uint get_ticket;
		/// <summary>
		/// プレゼントボックスに入っているお金
		/// </summary>
		public uint get_money;
		/// <summary>
		/// プレゼントボックスに入っている経験値
		/// </summary>
		public uint get_exp;
		/// <summary>
		/// プレゼントボックスに入っているアイテムテンプレートID
		/// </summary>
		public uint get_item_template_id;
		/// <summary>
		/// プレゼントボックスに入っているアイテム数
		/// </summary>
		public short get_item_count;
		/// <summary>
		/// プレゼントが来た時間
		/// </summary>
		public int get_time;
		/// <summary>
		/// 成長チケットのかけら
		/// </summary>
		public uint get_ticket_piece;
		public present_info()
		{
		}

		/// <summary>
		/// Thirteen elements in fixed order; ticket pieces come last.
		/// </summary>
		public void Parse(object[] obj)
		{
			item_index = Convert.ToInt32(obj[0]);
			status = Convert.ToByte(obj[1]);
			type = Convert.ToInt16(obj[2]);
			comment_id = Convert.ToUInt32(obj[3]);
			target_player_id = Convert.ToUInt32(obj[4]);
			target_name = Encoding.UTF8.GetString(obj[5] as byte[]);
			get_ticket = Convert.ToUInt32(obj[6]);
			get_money = Convert.ToUInt32(obj[7]);
			get_exp = Convert.ToUInt32(obj[8]);
			get_item_template_id = Convert.ToUInt32(obj[9]);
			get_item_count = Convert.ToInt16(obj[10]);
			get_time = Convert.ToInt32(obj[11]);
			get_ticket_piece = Convert.ToUInt32(obj[12]);
		}
	}
}
