/*
 * Supplies the list of master data tables that are downloaded and cached for the item version
 * kind. The base manager does all the downloading, caching, decoding and lookup; this subclass
 * only provides the table list and sets Kind. Each entry pairs a file name with the row container
 * type it decodes into. That name is also the key Get<T> compares against the class name without
 * its namespace.
 */
using MeldavelMC.Unity;

namespace Talrora.Net {
	// Masterdataのデータを管理する
	public class ItemTemplateManager : TemplateDataManager {

		/// <summary>
		/// Overrides the base property, so every download, reload and lookup in the base class
		/// walks this array in its listed order.
		/// </summary>
		protected override TemplateInfo[] files { get { return _files; } }

		/// <summary>
		/// Each name must equal its type's class name without the namespace, or Get&lt;T&gt; will
		/// not find the table. The name also sets the cache file name, which is its MD5 hash.
		/// </summary>
		private readonly TemplateInfo[] _files = {
			new TemplateInfo("tm_character_list", typeof(tm_character_list)),
			new TemplateInfo("tm_comment_list", typeof(tm_comment_list)),
			new TemplateInfo("tm_decoration_info", typeof(tm_decoration_info)),
			new TemplateInfo("tm_house_info", typeof(tm_house_info)),
			new TemplateInfo("tm_ng_word_part_text", typeof(tm_ng_word_part_text)),
			new TemplateInfo("tm_ng_word_text", typeof(tm_ng_word_text)),
			new TemplateInfo("tm_npc_shop_list", typeof(tm_npc_shop_list)),
			new TemplateInfo("tm_object_info", typeof(tm_object_info)),
			new TemplateInfo("tm_planter_info", typeof(tm_planter_info)),
			new TemplateInfo("tm_puzzle_info", typeof(tm_puzzle_info)),
			new TemplateInfo("tm_seed_info", typeof(tm_seed_info)),
			new TemplateInfo("tm_shop_info", typeof(tm_shop_info)),
			new TemplateInfo("tm_town_levelup_info", typeof(tm_town_levelup_info)),
			new TemplateInfo("tm_town_sizeup_info", typeof(tm_town_sizeup_info)),
			new TemplateInfo("tm_unlock_trigger_info", typeof(tm_unlock_trigger_info)),
			new TemplateInfo("tm_quest_list", typeof(tm_quest_list)),
			new TemplateInfo("tm_character_tap_bonus_info", typeof(tm_character_tap_bonus_info)),
			new TemplateInfo("tm_friend_shop_list", typeof(tm_friend_shop_list)),
			new TemplateInfo("tm_friend_tap_bonus_info", typeof(tm_friend_tap_bonus_info)),
			new TemplateInfo("tm_change_money_list", typeof(tm_change_money_list)),
			new TemplateInfo("tm_gacha_list", typeof(tm_gacha_list)),
			new TemplateInfo("tm_gacha_item_list", typeof(tm_gacha_item_list)),
			new TemplateInfo("tm_login_bonus_info", typeof(tm_login_bonus_info)),
			new TemplateInfo("tm_login_bonus_item_info", typeof(tm_login_bonus_item_info)),
			new TemplateInfo("tm_minigame_info", typeof(tm_minigame_info)),
			new TemplateInfo("tm_minigame_rank_info", typeof(tm_minigame_rank_info)),
			new TemplateInfo("tm_minigame_shop_list", typeof(tm_minigame_shop_list)),
			new TemplateInfo("tm_minigame_event_item", typeof(tm_minigame_event_item)),
			new TemplateInfo("tm_minigame_info_0", typeof(tm_minigame_info_0)),
			new TemplateInfo("tm_minigame_item_list_0", typeof(tm_minigame_item_list_0)),
			new TemplateInfo("tm_minigame_levelup_info_0", typeof(tm_minigame_levelup_info_0)),


		};


		/// <summary>
		/// Kind selects both the remote path segment and the local cache folder, so it must be set
		/// before any download or load.
		/// </summary>
		public ItemTemplateManager() {
			Kind = _kind;
		}

		private static readonly VersionType _kind = VersionType.item;
	}
}
