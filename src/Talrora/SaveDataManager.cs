using System;
using System.Collections.Generic;
using System.IO;
using MsgPack;
using MeldavelMC.Unity;
using MeldavelMC.Unity.IO;

namespace Talrora
{
	/// <summary>
	/// Keeps the client-only progress in one file in the caches folder: msgpack encrypted with
	/// ClientDefine.SaveDataTDesKey.
	/// </summary>
	public static class SaveDataManager
	{
		/// <summary>Empty until Load reads the file.</summary>
		public static SaveData SaveData { private set; get; }

		static SaveDataManager()
		{
			SaveData = new SaveData();
		}

		static string FilePath
		{
			get { return MCSystem.CachesDirectoryPath + "/" + MD5Hash.ComputeHash("savedata"); }
		}

		/// <summary>Reads the file; a missing or unreadable one gives empty data.</summary>
		public static void Load()
		{
			SaveData = new SaveData();
			if( !File.Exists( FilePath ) ) return;
			try {
				var st = new BoxingPacker();
				SaveData.Parse( (object[])st.Unpack( MCEncryptHelper.DecryptData( ClientDefine.SaveDataTDesKey, File.ReadAllBytes( FilePath ) ) ) );
			} catch( Exception ex ) {
				MCDebug.Log( ex.ToString() );
				SaveData = new SaveData();
			}
		}

		public static void Save()
		{
			var st = new BoxingPacker();
			File.WriteAllBytes( FilePath, MCEncryptHelper.EncryptData( ClientDefine.SaveDataTDesKey, st.Pack( SaveData.Pack() ) ) );
		}
	}

	/// <summary>
	/// Progress the server does not keep. Packed as [shown quest ids, visited player ids,
	/// [chara id, tap count]..., tutorial friend count, picture upload count].
	/// </summary>
	public class SaveData
	{
		public QuestList questList = new QuestList();
		public FriendVisit friendVisit = new FriendVisit();
		public CharaList charaList = new CharaList();
		public FriendList friendList = new FriendList();
		/// <summary>Pictures uploaded since the quest counting them started.</summary>
		public int pictureUploadCount;

		/// <summary>Main quests whose story scene has been shown.</summary>
		public class QuestList
		{
			public HashSet<int> shown = new HashSet<int>();
			public bool IsShowProduction( int quest_id ) { return shown.Contains( quest_id ); }
			public void SetShowProduction( int quest_id ) { shown.Add( quest_id ); }
		}

		/// <summary>Friends whose town has been visited.</summary>
		public class FriendVisit
		{
			public HashSet<uint> visited = new HashSet<uint>();
			public bool IsVisit( uint player_id ) { return visited.Contains( player_id ); }
		}

		/// <summary>Taps per character since the quest counting them started.</summary>
		public class CharaList
		{
			public Dictionary<int, int> tapCount = new Dictionary<int, int>();
			public int GetTapCount( int chara_id )
			{
				int count;
				return tapCount.TryGetValue( chara_id, out count ) ? count : 0;
			}
			public int GetTapCountAll()
			{
				int sum = 0;
				foreach( int count in tapCount.Values ) sum += count;
				return sum;
			}
			public void ResetTapCount( int chara_id ) { tapCount.Remove( chara_id ); }
			public void ResetTapCountAll() { tapCount.Clear(); }
		}

		/// <summary>Friends the tutorial gave, counted with the server's friend list.</summary>
		public class FriendList
		{
			public int count;
			public int getFriendCount() { return count; }
		}

		public object[] Pack()
		{
			var taps = new List<object>();
			foreach( var p in charaList.tapCount ) taps.Add( new object[]{ p.Key, p.Value } );
			return new object[]{ new List<int>( questList.shown ), new List<uint>( friendVisit.visited ), taps, friendList.count, pictureUploadCount };
		}

		public void Parse( object[] obj )
		{
			foreach( object id in (object[])obj[0] ) questList.shown.Add( Convert.ToInt32( id ) );
			foreach( object id in (object[])obj[1] ) friendVisit.visited.Add( Convert.ToUInt32( id ) );
			foreach( object[] tap in (object[])obj[2] ) charaList.tapCount[ Convert.ToInt32( tap[0] ) ] = Convert.ToInt32( tap[1] );
			friendList.count = Convert.ToInt32( obj[3] );
			pictureUploadCount = Convert.ToInt32( obj[4] );
		}
	}
}
