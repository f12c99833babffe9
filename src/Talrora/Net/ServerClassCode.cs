using System;

namespace Talrora.Net
{
	/// <summary>
	/// Class codes leading each reply entry; every name is the roc_ class it is read into.
	/// </summary>
	public enum ServerClassCode
	{
		roc_player_info = 1001,
		roc_town_info = 1002,
		roc_total_info = 1003,
		roc_quest_list = 1004,
		roc_friend_list = 1005,
		roc_picture_book_list = 1006,
		roc_login_player = 1007,
		roc_server_time = 1008,
		roc_maintenance_flag = 1009,
		roc_maintenance_info = 1010,
		roc_player_list = 1011,
		roc_friend_player_info = 1012,
		roc_friend_action_list = 1013,
		roc_friend_tap_player_list = 1014,
		roc_invite_info = 1015,
		roc_present_list = 1016,
		roc_present_player_list = 1017,
		roc_login_bonus_info = 1018,
		roc_loginbonus_list = 1019,
		roc_play_log_list = 1020,
		roc_android_shop_list = 1501,
		roc_payment_android_start = 1502,
		roc_ticket_info = 1503,
		roc_apple_shop_list = 1601,
		roc_payment_ios_start = 1602,
		roc_ios_receipt_info = 1603,
		roc_gacha_list = 2001,
		roc_gacha_play_list = 2002,
		roc_get_gacha_info = 2003,
		roc_minigame_list = 3001,
		roc_minigame_item_list = 3002,
		roc_minigame_start = 3003,
		roc_minigame_end = 3004,
		roc_back_object_list = 7401,
		roc_decoration_list = 7402,
		roc_house_list = 7403,
		roc_object_list = 7404,
		roc_planter_list = 7405,
		roc_puzzle_list = 7406,
		roc_shop_list = 7407,
	}

	public static class ServerClassCodeHelper
	{
		public static ServerClassCode Parse(int code)
		{
			return (ServerClassCode)code;
		}

		/// <summary>
		/// A new object of the roc_ class named like the code; null for an unknown code.
		/// </summary>
		public static IMsgPack CreateInstance(ServerClassCode code)
		{
			if( !Enum.IsDefined( typeof(ServerClassCode), code ) ){
				return null;
			}
			Type t = typeof(ServerClassCode).Assembly.GetType( typeof(ServerClassCode).Namespace + "." + code );
			return t == null ? null : (IMsgPack)Activator.CreateInstance( t );
		}
	}
}
