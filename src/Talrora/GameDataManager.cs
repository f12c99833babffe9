using System;
using Talrora.Net;

namespace Talrora
{
	/// <summary>
	/// The player's data as the server last sent it, changed locally where the client applies a
	/// result itself. The change delegates are static, so subscribers must unsubscribe.
	/// </summary>
	public static class GameDataManager
	{
		public static roc_player_info PlayerInfo { set; get; }
		public static roc_town_info TownInfo { set; get; }
		public static roc_quest_list QuestList { set; get; }
		public static roc_total_info TotalInfo { set; get; }
		public static roc_friend_list FriendList { set; get; }
		public static roc_picture_book_list PictureBookList { set; get; }

		public static Action ChangeExpDelegate;
		public static Action ChangeMoneyDelegate;
		public static Action ChangeTicketDelegate;
		public static Action LevelupDelegate;

		/// <summary>Adds to total_ticket (negative to spend) and raises ChangeTicketDelegate.</summary>
		public static void AddTicket( int ticket )
		{
			PlayerInfo.total_ticket = (uint)( PlayerInfo.total_ticket + ticket );
			if( ChangeTicketDelegate != null ) ChangeTicketDelegate();
		}

		/// <summary>Adds to money (negative to spend) and raises ChangeMoneyDelegate.</summary>
		public static void AddMoney( int money )
		{
			PlayerInfo.money = (uint)( PlayerInfo.money + money );
			if( ChangeMoneyDelegate != null ) ChangeMoneyDelegate();
		}
	}
}
