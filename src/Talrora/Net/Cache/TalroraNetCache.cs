/*
 * Keeps the most recently parsed server responses in one shared instance. Update undoes the byte
 * mask on the response, inflates it with zlib and unpacks it with MsgPack. Element 0 becomes
 * ResultBase, and each later element is parsed into the class its code names. roCache holds the
 * latest object per class code across all commands, while roCacheFull holds each command's full
 * ordered list. The Get overloads and GetFull read those stores, and Clear empties them all.
 */
using System.Collections.Generic;
using System;

namespace Talrora.Net.Cache
{
	/**
	 * 通信データのキャッシュを制御
	 */
	public class TalroraNetCache
	{
		static TalroraNetCache _instance;
		
		/// <summary>
		/// The ro cache.
		/// </summary>
		Dictionary<ServerClassCode, IMsgPack> roCache = new Dictionary<ServerClassCode, IMsgPack>();

		/// <summary>
		/// The ro cache full.
		/// </summary>
		Dictionary<TalroraNetCommand, List<KeyValuePair<ServerClassCode, IMsgPack>>> roCacheFull = new Dictionary<TalroraNetCommand, List<KeyValuePair<ServerClassCode, IMsgPack>>>();

		TalroraNetCache()
		{
		}

		public static TalroraNetCache SharedInstance {
			get {
				if( _instance == null ){
					// Created on first access through SharedInstance.
					_instance = new TalroraNetCache();
				}
				return _instance;
			}
		}

		/// <summary>
		/// データを更新
		/// </summary>
		/// <param name="responseData">Response data.</param>
		public void Update(TalroraNetCommand cmd, byte[] responseData)
		{
			// The mask is undone in place, so the caller's array is modified. Unlike
			// MsgPackHelper.Uncompress, this input has no flag byte and is always inflated.
			for( int i=0, n=responseData.Length; i<n; ++i ){
				responseData[i] = (byte)(responseData[i] ^ 0x9a);
			}			

			responseData = Ionic.Zlib.ZlibStream.UncompressBuffer( responseData );

			MsgPack.BoxingPacker unpacker = new MsgPack.BoxingPacker();
			
			//パース用
			object[] objs = (object[])unpacker.Unpack( responseData );

			ResultBase = new roc_result_code();
			// ResultBase is replaced on every Update.
			ResultBase.Parse( objs[0] as object[] );
			
			//新規で詰める
			List<KeyValuePair<ServerClassCode, IMsgPack>> listFull = new List<KeyValuePair<ServerClassCode, IMsgPack>>();

			//コマンドごとのリスト
			for( int i=1; i<objs.Length; ++i ){
				
				object[] pack = objs[i] as object[];
				// The first element of each packed entry is its class code.
				ServerClassCode classCode = ServerClassCodeHelper.Parse((int)pack[0]);

				IMsgPack _pack = ServerClassCodeHelper.CreateInstance(classCode);
				// A class code with no matching type is skipped and appears in neither store.
				if( _pack == null ){
					continue;
				}

				//パース
				_pack.Parse( pack );

				//常設リストに追加
				roCache[classCode] = _pack;
				// Suppose one response holds two packs with class code 1501. roCache keeps the
				// second one, while listFull keeps both in order.
				listFull.Add(new KeyValuePair<ServerClassCode, IMsgPack>(classCode, _pack));
			}
			// This replaces any earlier list for the same command instead of merging with it.
			roCacheFull[cmd] = listFull;
		}

		public IMsgPack Get(ServerClassCode classCode)
		{
			if( !roCache.ContainsKey( classCode ) ){
				return null;
			}
			return roCache[classCode];
		}

		/// <summary>
		/// Where a class code repeats, the first occurrence wins. In the example above Get(cmd)
		/// returns the first 1501 pack while Get(classCode) returns the second. A missing or empty
		/// list gives null, not an empty dictionary.
		/// </summary>
		public Dictionary<ServerClassCode, IMsgPack> Get(TalroraNetCommand cmd)
		{
			List<KeyValuePair<ServerClassCode, IMsgPack>> list = GetFull( cmd );
			if( list == null || list.Count <= 0 ){
				return null;
			}

			Dictionary<ServerClassCode, IMsgPack> result = new Dictionary<ServerClassCode, IMsgPack>();

			foreach( var pair in list ){
				if( result.ContainsKey( pair.Key ) ){
					continue;
				}
				result[ pair.Key ] = pair.Value;
			}
			return result;
		}

		public roc_result_code ResultBase { get; private set; }

		public List<KeyValuePair<ServerClassCode, IMsgPack>> GetFull(TalroraNetCommand cmd)
		{
			if( !roCacheFull.ContainsKey( cmd ) ){
				return null;
			}
			return roCacheFull[cmd];
		}

		public void Clear()
		{
			// Clearing ResultBase too means reads after Clear see null until the next Update.
			ResultBase = null;
			roCache.Clear();
			roCacheFull.Clear();
		}
	}
}
