using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using MeldavelMC.Unity;
using Talrora.Net.App;
using Talrora.Net.Cache;

namespace Talrora.Net
{
	/// <summary>
	/// An API command. Its subclass's public fields are the command's fields, sent in declaration
	/// order after [command id, api version, player id, session id]; the body is msgpack, zlib,
	/// XOR 0x9a, and the reply is read through TalroraNetCache.
	/// </summary>
	public abstract class TalroraNetRequest
	{
		/// <summary>
		/// Seconds a request may take when Connect is given no timeout.
		/// </summary>
		const int DefaultTimeout = 30;

		/// <summary>
		/// Player and session of the last reply, sent with the next request (0 before the first login).
		/// </summary>
		public static uint PlayerID { get; set; }
		public static int SessionID { get; set; }

		public TalroraNetCommand Command { get; private set; }
		public bool IsConnecting { get; private set; }
		/// <summary>
		/// Transport failure (error, timeout, stop) or a result code other than Success.
		/// </summary>
		public bool IsError { get; private set; }
		/// <summary>
		/// Null after a transport failure, else set even with an error result code.
		/// </summary>
		public TalroraNetResponse Response { get; private set; }

		Action<bool, TalroraNetResponse> didConnect;
		int timeoutSeconds;
		WWW www;

		protected TalroraNetRequest(TalroraNetCommand cmd)
		{
			Command = cmd;
		}

		/// <summary>
		/// Time signed into an async command, which goes through TalroraRequestManager's queue; null for a direct one.
		/// </summary>
		protected virtual uint? AsyncTime { get { return null; } }

		/// <summary>
		/// Sends the command; done (if any) is called once with (IsError, Response). timeout is in seconds.
		/// </summary>
		public void Connect(Action<bool, TalroraNetResponse> done = null, int timeout = default)
		{
			didConnect = done;
			timeoutSeconds = timeout > 0 ? timeout : DefaultTimeout;
			IsConnecting = true;
			IsError = false;
			Response = null;
			if( AsyncTime != null ){
				TalroraRequestManager.SharedInstance.Enqueue( this );
			}else{
				TalroraRequestManager.SharedInstance.Send( this );
			}
		}

		internal IEnumerator Send()
		{
			IsConnecting = true;
			IsError = false;
			Response = null;
			Hashtable headers = new Hashtable();
			headers["Content-Type"] = "application/octet-stream";
			www = new WWW( TalroraApp.SharedInstance.VersionManager.GetApiServer() + "/api", Body(), headers );
			var watch = System.Diagnostics.Stopwatch.StartNew();
			while( www.error == null && www.progress < 1f ){
				if( watch.Elapsed.TotalSeconds > timeoutSeconds ){
					Abort();
					yield break;
				}
				yield return null;
			}
			if( www.error != null ){
				MCDebug.Log( "TalroraNetRequest " + Command + " error=" + www.error );
				Abort();
				yield break;
			}
			Receive( www.bytes );
		}

		void Receive(byte[] bytes)
		{
			TalroraNetCache cache = TalroraNetCache.SharedInstance;
			try{
				cache.Update( Command, bytes );
			}catch( Exception ex ){
				MCDebug.Log( "TalroraNetRequest " + Command + " bad reply: " + ex.Message );
				Abort();
				return;
			}
			roc_result_code header = cache.ResultBase;
			PlayerID = header.PlayerID;
			SessionID = header.NewSessionID;
			MCSystem.SetServerTime( header.ServerTime );
			Finish( new TalroraNetResponse( cache.Get( Command ), (ResultCode)header.ResultCode ) );
		}

		/// <summary>
		/// Ends the request as a transport failure.
		/// </summary>
		internal void Abort()
		{
			Finish( null );
		}

		void Finish(TalroraNetResponse response)
		{
			if( www != null ){
				www.Dispose();
				www = null;
			}
			Response = response;
			IsError = response == null || response.ResultCode != ResultCode.Success;
			IsConnecting = false;
			var done = didConnect;
			didConnect = null;
			if( done != null ){
				done( IsError, Response );
			}
		}

		byte[] Body()
		{
			object[] entry = Pack();
			List<object> pack = new List<object>();
			pack.Add( entry[0] );
			pack.Add( TalroraApp.SharedInstance.VersionManager.GetRemoteVersion( VersionType.api ) );
			pack.Add( PlayerID );
			pack.Add( SessionID );
			pack.AddRange( entry.Skip( 1 ) );
			if( AsyncTime != null ){
				pack.Add( MD5Hash.ComputeHash( ClientDefine.AsyncReqKey + ":" + PlayerID + ":" + AsyncTime ) );
			}
			byte[] body = Ionic.Zlib.ZlibStream.CompressBuffer( new MsgPack.BoxingPacker().Pack( pack.ToArray() ) );
			for( int i=0, n=body.Length; i<n; ++i ){
				body[i] = (byte)(body[i] ^ 0x9a);
			}
			return body;
		}

		FieldInfo[] Fields()
		{
			return GetType().GetFields( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly ).OrderBy( f => f.MetadataToken ).ToArray();
		}

		/// <summary>
		/// [command id, fields...], as the async queue file keeps it.
		/// </summary>
		internal object[] Pack()
		{
			List<object> pack = new List<object>();
			pack.Add( (int)Command );
			foreach( FieldInfo f in Fields() ){
				pack.Add( f.GetValue( this ) );
			}
			return pack.ToArray();
		}

		internal static TalroraNetRequest Unpack(object[] pack)
		{
			TalroraNetRequest req = ((TalroraNetCommand)Convert.ToInt32( pack[0] )).ToRequest();
			FieldInfo[] fields = req.Fields();
			for( int i=0; i<fields.Length; ++i ){
				object v = pack[i+1];
				fields[i].SetValue( req, v is byte[] ? Encoding.UTF8.GetString( (byte[])v ) : Convert.ChangeType( v, fields[i].FieldType ) );
			}
			return req;
		}
	}
}
