/*
 * Decodes the comment table into rows of five integer columns read by position; the container only
 * parses and offers no lookups.
 */
using System;

namespace Talrora.Net {

	public class tm_comment_list : IMsgPack {
		public tm_comment_list_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_comment_list_list>(obj);
		}
	}

	public class tm_comment_list_list : IMsgPack {
		public int comment_id;
		public int character_id;
		public int pretty_type;
		public int pretty_min;
		public int pretty_max;

		public void Parse(object[] obj) {
			comment_id = Convert.ToInt32(obj[0]);
			character_id = Convert.ToInt32(obj[1]);
			pretty_type = Convert.ToInt32(obj[2]);
			pretty_min = Convert.ToInt32(obj[3]);
			pretty_max = Convert.ToInt32(obj[4]);
		}
	}
}
