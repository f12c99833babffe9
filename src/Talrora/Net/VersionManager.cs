/*
 * Fetches and caches the server's version table, which decides whether the app or any master data
 * needs updating and which API, CDN and store addresses to use. tm_version_list parses the
 * MessagePack table into rows, and GetCurrentVersion picks the row whose app number equals
 * ClientVersion.CurrentVersion. VersionManager loads the previously saved row from the caches
 * directory when it is constructed. DownloadVersionFile then fetches the remote table and sets
 * RemoteVersions, after which CheckVersion and CheckAppVersion compare the two rows.
 * SaveRemoteVersion writes the remote row back, so the next launch compares against it. Most
 * queries return false, null or 0 until a download succeeds.
 */
using Talrora;
using MsgPack;
using MeldavelMC.Unity;
using MeldavelMC.Unity.IO;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Ionic.Zlib;
using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>バージョン確認リスト</summary>
	public class tm_version_list : IMsgPack
	{
		/// <summary>バージョン確認リストリスト</summary>
		public tm_version_list_list[] items;
		
		/// <summary>コンストラクタ</summary>
		public tm_version_list()
		{
		}
		
		/// <summary>メッセージパック型データを読み込む</summary>
		/// <param name="obj">メッセージパック型データ</param>
		public void Parse(object[] obj)
		{
			// Each element of obj becomes one tm_version_list_list through its Parse method.
			items = MsgPackHelper.ParseArrayList<tm_version_list_list>(obj);
		}
		
		/// <summary>現在のバージョン件情報を返す</summary>
		/// <returns>現在のバージョン件情報、ない場合はnullを返す</returns>
		public tm_version_list_list GetCurrentVersion()
		{
			foreach(tm_version_list_list item in items)
			{
				// Exact match on the app number; rows for other app versions are ignored, and if
				// none match the caller receives null.
				if(item.app == ClientVersion.CurrentVersion)
				{
					return item;
				}
			}
			return null;
		}
	}
	
	/// <summary>バージョン確認リスト件</summary>
	public class tm_version_list_list : IMsgPack
	{
		/// <summary>アプリバージョン</summary>
		public int app;
		
		/// <summary>API互換バージョン</summary>
		public int api;
		
		/// <summary>API用ホスト文字列</summary>
		public string host_api;
		
		/// <summary>CDN用ホスト文字列</summary>
		public string host_cdn;
		
		/// <summary>iOSストアURL</summary>
		public string ios_store_url;
		
		/// <summary>androidストアURL</summary>
		public string android_store_url;
		
		/// <summary>[マスターデータ]アイテムマスタバージョン</summary>
		public int item;
		
		/// <summary>[マスターデータ）プレイヤーレベルバージョン</summary>
		public int player;
		
		/// <summary>[マスターデータ]キャラクターマスタバージョン</summary>
		public int chara;
		
		/// <summary>[マスターデータ）ローカライズマスタバージョン</summary>
		public int localize;
		
		// サウンドデータ対応
		/// <summary>[マスターデータ]サウンドデータバージョン</summary>
		public int sound;
		
		/// <summary>[マスターデータ]マップマスタバージョン</summary>
		public int map;

		/// <summary>[マスターデータ]ガチャマスタバージョン</summary>
		public int gacha;
		
		public int ios;
		
		public int android; 
		
		/// <summary>コンストラクタ</summary>
		public tm_version_list_list()
		{
		}
		
		/// <summary>メッセージパック型データを読み込む</summary>
		/// <param name="obj">メッセージパック型データ</param>
		public void Parse(object[] obj)
		{
			// Reads fields by fixed position 0 to 14. Pack writes them in the same order, so the
			// two methods must change together or saved files will load into the wrong fields.
			app = System.Convert.ToInt32(obj[0]);
			api = System.Convert.ToInt32(obj[1]);
			host_api = Encoding.UTF8.GetString(obj[2] as byte[]);
			host_cdn = Encoding.UTF8.GetString(obj[3] as byte[]);
			ios_store_url = Encoding.UTF8.GetString(obj[4] as byte[]);
			android_store_url = Encoding.UTF8.GetString(obj[5] as byte[]);
			item = System.Convert.ToInt32(obj[6]);
			player = System.Convert.ToInt32(obj[7]);
			chara = System.Convert.ToInt32(obj[8]);
			localize = System.Convert.ToInt32(obj[9]);
			sound = System.Convert.ToInt32(obj[10]);
			map = System.Convert.ToInt32(obj[11]);
			gacha = System.Convert.ToInt32(obj[12]);			
			
			ios = System.Convert.ToInt32(obj[13]);
			android = System.Convert.ToInt32(obj[14]);			
		}
		
		/// <summary>
		/// Maps each VersionType to its field; any type not listed returns 0.
		/// </summary>
		public int GetVersion(VersionType type)
		{
			switch(type)
			{
			case VersionType.item:
				return item;
			case VersionType.player:
				return player;
			case VersionType.chara:
				return chara;
			case VersionType.localize:
				return localize;
			case VersionType.sound:
				return sound;
			case VersionType.map:
				return map;
			case VersionType.api:
				return api;
			case VersionType.gacha:
				return gacha;
			case VersionType.ios:
				return ios;
			case VersionType.android:
				return android;
			default:
				return 0;
			}
		}
		
		/// <summary>メッセージパック型データのオブジェクト配列にする</summary>
		/// <returns>メッセージパック型データのオブジェクト配列</returns>
		public object[] Pack()
		{
			// Same field order as Parse, so a saved row can be read back by LoadLocalVersion.
			var obj = new List<object>();
			obj.Add(app);
			obj.Add(api);
			obj.Add(host_api);
			obj.Add(host_cdn);
			obj.Add(ios_store_url);
			obj.Add(android_store_url);
			obj.Add(item);
			obj.Add(player);
			obj.Add(chara);
			obj.Add(localize);
			obj.Add(sound);
			obj.Add(map);
			obj.Add(gacha);
			obj.Add(ios);
			obj.Add(android);			
			return obj.ToArray();
		}
	}
	
	/// <summary>
	/// バージョン確認マネージャ
	/// </summary>
	public class VersionManager
	{
		/// <summary>ネットから読み込んだバージョン確認リスト</summary>
		private tm_version_list remoteVersionList;
		
		/// <summary>ネットワーク接続タグ</summary>
		private readonly string NET_TAG = "Version";

		/// <summary>
		/// VersionPath must be set before LoadLocalVersion, because that method reads the file at
		/// this path.
		/// </summary>
		public VersionManager()
		{
			VersionPath = MCSystem.CachesDirectoryPath + "/" + (MD5Hash.ComputeHash("version"));
			LoadLocalVersion();
		}
		
		/// <summary>ローカルのバージョン情報</summary>
		public tm_version_list_list LocalVersions
		{
			get;
			private set;
		}
		
		/// <summary>リモートのバージョン情報</summary>
		public tm_version_list_list RemoteVersions
		{
			get;
			private set;
		}
		
		/// <summary>エラー状態</summary>
		public bool IsError
		{
			get;
			private set;
		}
		
		/// <summary>通信エラー状態</summary>
		public bool IsConnectionError
		{
			get;
			private set;
		}
		
		/// <summary>通信中ステータス</summary>
		public bool IsConnecting
		{
			get;
			private set;
		}
		
		/// <summary>バージョン達データパス</summary>
		public string VersionPath
		{
			get;
			private set;
		}
		
		/// <summary>CDN接続エラー状態</summary>
		public bool IsCdnError
		{
			get;
			set;
		}
		
		public string VersionUrl
		{
			get
			{
				return "http://app.game-host.example/data/common/version.dat";
			}
		}
		
		/// <summary>バージョンファイルダウンロード</summary>
		/// <param name="_didLoad">読み込み完了通知</param>
		public void DownloadVersionFile(Action<bool> _didLoad = null)
		{
			IsError = false;
			IsConnectionError = false;
			IsConnecting = true;
			// The current Unix time is added as a query value, so each request uses a different
			// URL and an HTTP cache cannot return an older copy of the table.
			MCNetManager.SharedInstance.StartConnectGet(NET_TAG, DownloadDataType.JsonFile.GetNetPriority(), VersionUrl + "?a=" + MCSystem.GetUnixTimeNow(), DownloadDataType.JsonFile.ToString(), (con) =>
			{
				IsConnecting = false;
				IsError = con.IsError;
				// IsConnectionError reflects only the network result. IsError is later also set
				// when decoding fails or no row matches the running app version.
				IsConnectionError = con.IsError;
				RemoteVersions = null;
				
				if(IsError == false)
				{
					try {
						// TDES化に対応
						remoteVersionList = MsgPackHelper.Parse<tm_version_list>(ZlibStream.UncompressBuffer(MCEncryptHelper.DecryptData(ClientDefine.TDesKey, con.ResponseData)));
						if(remoteVersionList != null)
						{
							RemoteVersions = remoteVersionList.GetCurrentVersion();
						}
						if(RemoteVersions == null)
						{
							// The download worked but had no row for ClientVersion.CurrentVersion,
							// which counts as an error.
							IsError = true;
						}
					}catch(Exception ex) {
						MCDebug.Log(ex.ToString());
						IsError = true;
						RemoteVersions = null;
					}
				}
				// The callback receives IsError, so true means the load failed.
				if(_didLoad != null)
					_didLoad(IsError);
			}, null);
		}
		
		/// <summary>ローカルのバージョンファイルを読み込む</summary>
		/// <returns>読み込みタイプ</returns>
		public bool LoadLocalVersion()
		{
			if (!File.Exists(VersionPath))
			{
				LocalVersions = null;
				// No saved file means a first run; CheckVersion then reports every type as needing
				// an update.
				return false;
			}
			var bytes = File.ReadAllBytes(VersionPath);
			try {
				var st = new MsgPack.BoxingPacker();
				LocalVersions = new tm_version_list_list();
				// Reverses SaveRemoteVersion: decompress, unpack, then Parse a single row.
				LocalVersions.Parse((object[])st.Unpack(ZlibStream.UncompressBuffer(bytes)));
			} catch (Exception ex) {
				Debug.Log(ex); 
				LocalVersions = null;
			}
			
			// The return value only says whether the file existed; a file that could not be parsed
			// still returns true with LocalVersions left null.
			return true;
		}
		
		/// <summary>リモートのバージョンファイルを保存する</summary>
		/// <returns>保存できたか</returns>
		public bool SaveRemoteVersion()
		{
			if (RemoteVersions == null)
				return false;
				
			var remoteVersions = RemoteVersions;
			var st = new MsgPack.BoxingPacker();
			// Saves only the selected remote row, not the whole table: MessagePack-packed and then
			// zlib-compressed.
			File.WriteAllBytes(VersionPath, ZlibStream.CompressBuffer(st.Pack(remoteVersions.Pack())));
			return true;
		}
		
		/// <summary>バージョンをチェックする</summary>
		/// <param name="type">バージョンのタイプ</param>
		/// <returns>更新状態、ローカルの情報が空の場合はTRUE</returns>
		public bool CheckVersion(VersionType type)
		{
			MCDebug.Log("CheckVersion type=" + type + " remote=" + RemoteVersions + " local=" + LocalVersions);
			// Without remote data nothing is reported as changed, even when no local data exists
			// either.
			if (RemoteVersions == null)
				return false;
				
			if (LocalVersions == null)
				return true;
				
			// Any difference counts, including a lower remote number. For example, remote map 5
			// and local map 4 returns true, and so does remote 3 against local 4.
			return RemoteVersions.GetVersion(type) != LocalVersions.GetVersion(type);
		}
		
		/// <summary>アプリケーションのバージョンを確認する</summary>
		/// <returns>Trueでアップデートあり</returns>
		public bool CheckAppVersion()
		{
			if (RemoteVersions == null)
				return true;
			// Compares concatenated digit strings. With CurrentVersion 29 and AndroidVersion 10
			// the client side is "2910"; a remote app 29 with android 11 gives "2911", so the
			// method reports an update.
			return (ClientVersion.CurrentVersion.ToString() + ClientVersion.AndroidVersion.ToString()) != (RemoteVersions.app.ToString() + RemoteVersions.android.ToString());
		}
		
		/// <summary>リモートのバージョンを取得する</summary>
		/// <param name="type">バージョンタイプ</param>
		/// <returns>リモートバージョン、ない場合は0</returns>
		public int GetRemoteVersion(VersionType type)
		{
			if (RemoteVersions == null)
				return 0;
			
			return RemoteVersions.GetVersion(type);
		}
		
		/// <summary>ホストを取得する</summary>
		/// <returns>ホスト、なければnull</returns>
		public string GetApiServer()
		{
			if (RemoteVersions == null)
				return null;
				
			var res = RemoteVersions;
			if (res == null)
				return null;
			
			if (Regex.IsMatch(res.host_api, "/$"))
			{
				res.host_api = res.host_api.Substring(0, res.host_api.Length - 1);
			}
			
			return res.host_api;
		}
		
		/// <summary>ホストを取得する</summary>
		/// <returns>ホスト、なければnull</returns>
		public string GetCdnServer()
		{
			if (RemoteVersions == null)
				return null;
				
			var res = RemoteVersions;
			if (res == null)
				return null;
			
			// CDNが利用できない
			if(IsCdnError)
			{
				// When IsCdnError has been set, CDN requests go to the API host instead.
				return GetApiServer();
			}
			
			// Same single-slash trim as GetApiServer, also stored back into RemoteVersions.
			if (Regex.IsMatch(res.host_cdn, "/$"))
			{
				res.host_cdn = res.host_cdn.Substring(0, res.host_cdn.Length - 1);
			}
			
			return res.host_cdn;
		}
		
		public string GetStore()
		{
			// Source precedence: the matched remote row, then the first row of the downloaded
			// table whatever its app number, then the saved local row.
			tm_version_list_list currentList = null;
			if(RemoteVersions == null)
			{
				// リモートのバージョン情報が存在しなかった場合は、
				// ネットから読み込んだtm_version_listの先頭を使う。
				if (remoteVersionList != null)
				{
					foreach(var a in remoteVersionList.items)
					{
						currentList = a;
						break;
					}
				}else{
					currentList = LocalVersions;
				}
			}
			else
			{
				currentList = RemoteVersions;
			}
			
			if (currentList == null)
				return null;
			
			// Always returns the Android store URL field from whichever row was chosen.
			return currentList.android_store_url;
		}
		
		/// <summary>バージョンリストから指定のバージョンを取得する</summary>
		/// <param name="list">バージョンリスト</param>
		/// <param name="type">バージョンタイプ</param>
		/// <returns>バージョン、ない場合は-1</returns>
		private int GetVersion(tm_version_list list, VersionType type)
		{
			if (list == null)
				return -1;
			
			var obj = list.GetCurrentVersion();
			if (obj == null)
				return -1;
				
			return obj.GetVersion(type);
		}
		
	}
}
