/*
 * Decodes the character table and offers lookups by id, by position and by kind, where the kind is
 * derived from the id rather than stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrora.Net {

	public class tm_character_list : IMsgPack {
		public tm_character_list_list[] items;

		public void Parse(object[] obj) {
			items = MsgPackHelper.ParseArrayList<tm_character_list_list>(obj);
		}

		public int ItemCount { get { return items.Length; } }

		/// <summary>
		/// Filters on the computed Kind, so matching rows come back in table order.
		/// </summary>
		public List<tm_character_list_list> GetItems(CharacterKind kind) {
			return items.Where (p => p.Kind == kind).ToList ();
		}

		/// <summary>
		/// Linear scan that returns the first row whose id matches, or null when none does.
		/// </summary>
		public tm_character_list_list GetFromID(uint id) {
			foreach (var item in items) {
				if (id == item.Id)
					return item;
			}
			return null;
		}

		public tm_character_list_list GetFromIndex(int index) {
			if (index < 0 || index >= items.Length)
				return null;
			return items [index];
		}
	}

	public class tm_character_list_list : IMsgPack {
		public int character_id;
		public int pretty_type;
		public int pretty_value;

		public void Parse(object[] obj) {
			character_id = Convert.ToInt32(obj[0]);
			pretty_type = Convert.ToInt32(obj[1]);
			pretty_value = Convert.ToInt32(obj[2]);
		}

		public uint Id { get { return (uint)character_id; } }
		public CharacterKind Kind {
			get {
				// Three specific ids map to named kinds; every other id, including 0, is Guest.
				if (Id == 0x600000)
					return CharacterKind.Kitty;
				if (Id == 0x600001)
					return CharacterKind.NaviCat;
				if (Id == 0x60000F)
					return CharacterKind.Mory;
				return CharacterKind.Guest;
			}
		}
	}
}
