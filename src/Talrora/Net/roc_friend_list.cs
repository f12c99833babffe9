/*
 * Holds the friend slots from the server and manages them locally. Parse fills the public array,
 * Init moves it into the private items list and nulls the array, and every other member reads
 * items, so Init must run after Parse and before any other call. Remove clears a slot in place
 * instead of shrinking the list, so MaxCount also counts free slots.
 */
using System;
using System.Collections.Generic;


namespace Talrora.Net
{
	public class roc_friend_list : IMsgPack
	{
		public int class_code;
		public friend_info[] roc_friend_info;

		private List<friend_info> items;

		public roc_friend_list()
		{
		}

		public void Parse(object[] obj)
		{
			class_code = Convert.ToInt32(obj[0]);
			roc_friend_info = MsgPackHelper.ParseArrayList<friend_info>(obj[1] as object[]);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			if (roc_friend_info != null)
			{
				items = new List<friend_info>();
				items.AddRange(roc_friend_info);
				// Nulling the array makes a later Init call do nothing, so local changes in items
				// are kept.
				roc_friend_info = null;
			}
		}

		/// <summary>
		/// 表示する友達をフィルタして返す
		/// </summary>
		public friend_info[] GetDisplays()
		{
			List<friend_info> displays = new List<friend_info>();
			foreach(var p in items)
			{
				if(p.status != friend_info.FREE)
				{
					displays.Add(p);
				}
			}
			return displays.ToArray();
		}

		/// <summary>
		/// 空きスペースを追加する
		/// </summary>
		public void AddFreeSpace(int count)
		{
			for (int i = 0; i < count; i++)
			{
				// A new friend_info has status 0, which is FREE, so IsExistFree sees these slots
				// and GetDisplays hides them.
				items.Add(new friend_info());
			}
		}

		public friend_info Get(uint target_player_id)
		{
			// Returns the first match; cleared slots have id 0, so Get(0) can return a free slot.
			for (int i = 0; i < items.Count; i++)
			{
				if( items[i].target_player_id != target_player_id)
				{
					continue;
				}
				return items[i];
			}
			return null;
		}

		/// <summary>
		/// 情報をクリア
		/// </summary>
		public void Remove(uint target_player_id)
		{
			var friend = Get(target_player_id);
			if( friend == null)
			{
				return;
			}
			friend.Clear();
		}

		/// <summary>
		/// 空きがあるか
		/// </summary>
		public bool IsExistFree(){
			foreach(var p in items){
				if (p.IsFree){
					return true;
				}
			}
			return false;
		}

		public int GetFriendCount(){
			int count = 0;
			foreach(var p in items){
				if (p.IsFriend){
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// 最大数
		/// </summary>
		public int MaxCount
		{
		 	get
			{
				return items.Count;
			}
		}
	}
}
