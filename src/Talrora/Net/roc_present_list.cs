/*
 * Wraps the present box list and totals how many of one item template it holds.
 */
using System;

namespace Talrora.Net
{
	public class roc_present_list : IMsgPack
	{
		public int class_code;
		public present_info[] roc_present_info;
		public roc_present_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_present_info = MsgPackHelper.ParseArrayList<present_info>(obj[1] as object[]);
		}


		public int GetItemCount(uint item_template_id)
		{
			// Template id 0 returns 0 without scanning. Otherwise the short counts of matching
			// presents are summed; for example, counts 3 and 4 give 7.
			if( item_template_id == 0)
			{
				return 0;
			}

			int counter = 0;
			foreach(var p in roc_present_info){
				if (p.get_item_template_id == item_template_id){
					counter += p.get_item_count;
				}
			}
			return counter;
		}
	}
}
