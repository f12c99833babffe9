using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MeldavelMC.Unity;

namespace Talrora.Net.App
{
	/// <summary>
	/// Runs every request; async (fire-and-forget) ones go one at a time through a queue that
	/// survives transport failures and can be saved to a file and resent at the next start.
	/// </summary>
	public class TalroraRequestManager
	{
		static TalroraRequestManager _instance;

		List<TalroraNetRequest> asyncQueue = new List<TalroraNetRequest>();
		List<TalroraNetRequest> running = new List<TalroraNetRequest>();
		bool queueRunning;
		// Raised by StopRequest, so coroutines started before it stop driving their request.
		int generation;

		TalroraRequestManager()
		{
			IsAsyncQueueSavable = true;
		}

		public static TalroraRequestManager SharedInstance {
			get {
				if( _instance == null ){
					_instance = new TalroraRequestManager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// SaveAsyncQueue writes the queue only while this is true.
		/// </summary>
		public bool IsAsyncQueueSavable { get; set; }

		string AsyncQueuePath {
			get { return MCSystem.CachesDirectoryPath + "/" + MD5Hash.ComputeHash("asyncqueue"); }
		}

		internal void Send(TalroraNetRequest req)
		{
			MCCoroutineObject.ExecCoroutine( Drive( req, generation ) );
		}

		/// <summary>
		/// Queues an async request; it is sent after those before it.
		/// </summary>
		internal void Enqueue(TalroraNetRequest req)
		{
			asyncQueue.Add( req );
			if( !queueRunning ){
				queueRunning = true;
				MCCoroutineObject.ExecCoroutine( RunQueue( generation ) );
			}
		}

		IEnumerator Drive(TalroraNetRequest req, int gen)
		{
			running.Add( req );
			IEnumerator send = req.Send();
			while( gen == generation && send.MoveNext() ){
				yield return send.Current;
			}
			if( gen == generation ){
				running.Remove( req );
			}
		}

		IEnumerator RunQueue(int gen)
		{
			while( asyncQueue.Count > 0 ){
				TalroraNetRequest req = asyncQueue[0];
				IEnumerator drive = Drive( req, gen );
				while( drive.MoveNext() ){
					yield return drive.Current;
				}
				if( gen != generation ){
					yield break;
				}
				// A transport failure keeps the request at the head for the next run; a reply, even
				// a refusal, ends it.
				if( req.Response == null ){
					break;
				}
				asyncQueue.Remove( req );
			}
			queueRunning = false;
		}

		/// <summary>
		/// Stops every running request (each ends as a transport failure); queued ones stay queued.
		/// </summary>
		public void StopRequest()
		{
			generation++;
			queueRunning = false;
			foreach( TalroraNetRequest req in running.ToArray() ){
				req.Abort();
			}
			running.Clear();
		}

		/// <summary>
		/// Writes the pending async requests to the caches folder, while IsAsyncQueueSavable.
		/// </summary>
		public void SaveAsyncQueue()
		{
			if( !IsAsyncQueueSavable ){
				return;
			}
			object[] entries = new object[asyncQueue.Count];
			for( int i=0; i<entries.Length; ++i ){
				entries[i] = asyncQueue[i].Pack();
			}
			File.WriteAllBytes( AsyncQueuePath, new MsgPack.BoxingPacker().Pack( entries ) );
		}

		public void ClearAsyncQueue()
		{
			asyncQueue.Clear();
		}

		/// <summary>
		/// Sends the requests saved by SaveAsyncQueue (call after login, as they are signed with the
		/// player id), deletes the file and makes the queue savable again.
		/// </summary>
		public void ResendAsyncQueue()
		{
			IsAsyncQueueSavable = true;
			if( !File.Exists( AsyncQueuePath ) ){
				return;
			}
			object[] entries = (object[])new MsgPack.BoxingPacker().Unpack( File.ReadAllBytes( AsyncQueuePath ) );
			File.Delete( AsyncQueuePath );
			foreach( object entry in entries ){
				TalroraNetRequest.Unpack( (object[])entry ).Connect();
			}
		}
	}
}
