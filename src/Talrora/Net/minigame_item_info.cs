/*
 * One minigame item holding, decoded by position from a three-element MessagePack array: minigame
 * id, item template id and a signed count. It is reused by roc_minigame_start and
 * roc_minigame_item_list.
 */
using System;


namespace Talrora.Net
{
	public class minigame_item_info : IMsgPack
	{
		/// <summary>
		/// ミニゲームID
		/// </summary>
		public uint minigame_id;
		/// <summary>
		/// アイテムテンプレートID
		/// </summary>
		public uint item_template_id;
		/// <summary>
		/// アイテムの数
		/// </summary>
		public int count;
		public minigame_item_info()
		{
		}

		public void Parse(object[] obj)
		{
			minigame_id = Convert.ToUInt32(obj[0]);
			item_template_id = Convert.ToUInt32(obj[1]);
			count = Convert.ToInt32(obj[2]);
		}
	}
}
