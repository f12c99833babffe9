/*
 * Static login and friend API whose members do nothing: status queries return false, names and ids
 * return empty strings, and the friend list is an empty array. Callers therefore always see a
 * logged-out player with no friends.
 */
using UnityEngine;

public static class GameCenter 
{
	public static bool IsLogin
	{
		get
		{
			return false;
		}
	}

	public static string UserName
	{
		get
		{
			return "";
		}
	}

	public static string GameCenterId
	{
		get
		{
			return "";
		}
	}

	public static bool IsAuthenticating
	{
		get
		{
			return false;
		}
	}

   	public static void Authenticate()
	{
	}

	public static void RequestFriendInfo()
	{
	}

	public static bool IsRequestFriendInfo()
	{
		return false;
	}

	public static string[] GetFriendPlayerIds()
	{
		return new string[]{};
	}

	public static string GetFriendPlayerNameById(string player_id)
	{
		return "";
	}

	public static void RequestFriend(string player_id, string message)
	{
	}

	public static bool IsRequestFriend()
	{
		return false;
	}

}
