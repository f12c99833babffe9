/*
 * Downloads one kind of versioned asset-bundle set from the CDN and loads those bundles from local
 * storage into an in-memory cache. CheckVersionAndDownload decides whether a download is needed
 * and sets Version. ExecuteDownload then fetches filelist.dat, and didLoadManifest checks free
 * space before starting the DownloadFiles coroutine. The per-file callbacks verify MD5 hashes,
 * write files and update progress. Load and LoadAsset map a logical name to an MD5-named file, and
 * the LoadExec coroutine builds and caches the AssetBundle. ClearCacheAll unloads the cache and
 * uses the static loading count and release flag to keep loading and release from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Timers;
using UnityEngine;
using MeldavelMC.Unity;

namespace Talrora.Net
{
	public abstract class AbstractAssetManager : AbstractDownloader
	{
		//VersionTypeのデータバージョン
		public int Version { get; protected set; }
		//VersionTypeの種類
		public VersionType Kind { get; protected set; }

		/// <summary>
		/// Implementations must call didLoad exactly once with the outcome, including when no
		/// download is needed.
		/// </summary>
		public abstract void CheckVersionAndDownload(VersionManager vm, System.Action<AbstractDownloader.ResultCode> didLoad);
	}

	public partial class AssetBundleManager : AbstractAssetManager
	{
		public string localDirectory { get; set; }
        /// <summary>
        /// Static, so the count of loads in progress and this flag are shared by every
        /// AssetBundleManager instance, not per instance.
        /// </summary>
        private static int nLoading = 0;
        /// <summary>
        /// ClearCacheAll sets this flag while it unloads bundles, and new LoadExec calls wait until
        /// it is cleared.
        /// </summary>
        private static bool bReleasing = false;
        /// <summary>
        /// When true, bundles are read through WWW, which also handles paths File cannot, and the
        /// local-existence check is skipped.
        /// </summary>
        private bool bStreamingAssets = false;

        /// <summary>
        /// Every request is tagged with this, so StopAll can cancel them as a group.
        /// </summary>
        readonly string NET_TAG = "AssetBundleDownloader";

		public string RemoteDataPath
		{
			// Built from the CDN server, Kind, Version and the platform directory. For example,
			// Kind X with Version 12 gives "<cdn>/data/file/X/12/<platform>". It is only correct
			// after Version has been set.
			get { return TalroraApp.SharedInstance.VersionManager.GetCdnServer() + "/data/file/" + Kind.ToString() + "/" + Version + "/" + ClientDefine.PlatformDirectoryName; }
		}

		public string LocalDataDirectory { get; protected set; }

		public AssetBundleManager(
			VersionType kind,
			string localDir,
            bool isStreamingAssets = false
		) {
			// Version starts at 0 and Result starts at Success until a download runs.
			Kind = kind;
			Version = 0;
			LocalDataDirectory = localDir;
			bStreamingAssets = isStreamingAssets;

			IsConnecting = false;
			Result = AbstractDownloader.ResultCode.Success;
			DownloadFileCount = 0;
			DownloadedFileCount = 0;
		}

		public override void CheckVersionAndDownload(VersionManager vm, System.Action<AbstractDownloader.ResultCode> didLoad)
		{
			// When no newer version exists, the call reports Success without touching the network.
			if( !vm.CheckVersion( Kind ) ){
				didLoad(AbstractDownloader.ResultCode.Success);
				return;
			}
			
			if( string.IsNullOrEmpty( TalroraApp.SharedInstance.VersionManager.GetCdnServer() ) ){
				didLoad(AbstractDownloader.ResultCode.ErrorUnknown);
				return;
			}

			//新しいリソースあり
			Version = vm.GetRemoteVersion( Kind );
			ExecuteDownload( didLoad );
		}

		protected override void ExecuteDownload(System.Action<AbstractDownloader.ResultCode> _didLoad) {
			
			if( !System.IO.Directory.Exists( LocalDataDirectory ) ){
				System.IO.Directory.CreateDirectory(LocalDataDirectory);
			}

			IsConnecting = true;
			// Result is reset so that an error from an earlier run does not carry over.
			Result = AbstractDownloader.ResultCode.Success;

			//マニフェスト取得
			MCNetManager.SharedInstance.StartConnectGet(
				NET_TAG,
				DownloadDataType.AssetBundle.GetNetPriority(),
				RemoteDataPath + "/filelist.dat",
				DownloadDataType.AssetBundle.ToString(),
				didLoadManifest(_didLoad),
				null
			);
		}
		
		System.Action<MCNetConnection> didLoadManifest(System.Action<AbstractDownloader.ResultCode> _didLoad) {
			return (MCNetConnection con) => {
				
				if( con.IsError ){
                    IsConnecting = false;
                    Result = con.IsTimeout ? AbstractDownloader.ResultCode.ErrorTimeout : AbstractDownloader.ResultCode.ErrorDownload;
                    _didLoad(Result);
					return;
				}
				
				AssetBundleManifest manifest = new AssetBundleManifest( con.ResponseData );
				
				// The download needs more than twice the listed total size free. For 50 MB of
				// files, 100 MB free passes, since the test is strictly greater, while 90 MB free
				// fails with ErrorFreeSize.
				if( manifest.GetAllFileSize()*2 > SysDevice.GetFreeSize( LocalDataDirectory ) ){
                    IsConnecting = false;
                    Result = AbstractDownloader.ResultCode.ErrorFreeSize;
					_didLoad( Result );
					return;
				}
				
                // IsConnecting stays true here and the outcome is left to the DownloadFiles
                // coroutine.
                MCCoroutineObject.ExecCoroutine(DownloadFiles(manifest, _didLoad));
				return;
			};
		}

		System.Action<MCNetConnection> didLoadFile(string fileName, AssetBundleManifest.Data data){
			
			// Errors only record Result and return. The file is not counted, and a later
			// successful file does not reset Result, so any one failure remains visible.
			return (MCNetConnection con) => {
				
				if( con.IsError ){
                    Result = con.IsTimeout ? AbstractDownloader.ResultCode.ErrorTimeout : AbstractDownloader.ResultCode.ErrorDownload;
					return;
				}
				
				string restoredFileHash = MD5Hash.ComputeHash(con.WWW.bytes);
				
				// A hash mismatch leaves the existing local file untouched.
				if( data.Hash != restoredFileHash ){
					Result = AbstractDownloader.ResultCode.ErrorFileHash;
					return;
				}else{
					try{
						System.IO.File.WriteAllBytes( LocalDataDirectory + "/" + fileName, con.WWW.bytes);
					}catch( System.IO.IOException ){
						Result = AbstractDownloader.ResultCode.ErrorWriteFile;
						return;
					}
				}
			
				DownloadedFileCount++;
				
				var progress = FindProgress(fileName);
				if( progress == null ){
                    return;
                }
                // Setting progress to 1 here also lets the ProgressProc loop for this file stop.
                progress.Current = 1.0f;
			};
		}
		
		System.Action<MCNetConnection> didStart(string fileName) {
			
			return (MCNetConnection con) => {

                // One progress coroutine starts per file connection.
                MCCoroutineObject.ExecCoroutine(ProgressProc(con, fileName));
                return;
			};
		}

		/// <summary>
		/// Copies the connection's progress into the file's entry once per frame. It stops on error
		/// or once progress reaches 1, whether from WWW or from didLoadFile.
		/// </summary>
		IEnumerator ProgressProc(MCNetConnection con, string fileName){

			var progress = FindProgress(fileName);
			if( progress == null ){
                yield break;
            }

            while (true)
            {
                if (con.IsError) break;
                progress.Current = con.WWW.progress;

                yield return null;

                if (progress.Current >= 1.0f)
                {
                    break;
                }
            }
            yield break;
		}
		
		/// <summary>
		/// Reads the whole file and compares its MD5 with the given hash. A missing file counts as
		/// not present.
		/// </summary>
		bool IsExistVersion(string path, string hash){
			
			if( !System.IO.File.Exists(path) ){
				return false;
			}
			byte[] oldData = System.IO.File.ReadAllBytes( path );
			
			string oldHash = MD5Hash.ComputeHash(oldData);
			
			oldData = null;
			return oldHash == hash;
		}

		public virtual void Load(string file, System.Action<UnityEngine.Object, bool> _didLoad)
		{
			LoadAsset(file, _didLoad);
		}

		protected void LoadAsset(string fileName, System.Action<UnityEngine.Object, bool> _didLoad)
		{
			// Bundle files on disk are named by the MD5 of the logical name, so the path is
			// LocalDataDirectory/<hash>. The callback's second argument is true on every failure
			// path and false on success.
			string hash = MD5Hash.ComputeHash(fileName);
            MCDebug.Log("AssetBundleManager.LoadAsset fileName=" + fileName + " hash=" + hash);
            
			if( string.IsNullOrEmpty(hash) ){
				if( _didLoad != null ){
					_didLoad( null, true );
				}
				return;
			}

            MCCoroutineObject.ExecCoroutine(LoadExec(fileName, LocalDataDirectory + "/" + hash, _didLoad ));
		}

        /// <summary>
        /// Keyed by the logical file name, not the hash. Bundles stay loaded here until
        /// ClearCacheAll removes them.
        /// </summary>
        Dictionary<string, AssetBundle> cacheAll = new Dictionary<string, AssetBundle>();

        IEnumerator LoadExec(string key, string path, System.Action<UnityEngine.Object, bool> didLoad) {
            // New loads wait while ClearCacheAll is releasing bundles.
            while (bReleasing)
            {
                yield return null;
            }

            if (cacheAll.ContainsKey(key))
            {
                // A null entry marks a load in progress for this key; a second caller waits here
                // instead of loading the same bundle twice. A failed load removes the key.
                while (cacheAll.ContainsKey(key) && cacheAll[key] == null)
                {
                    yield return null;
                }

                MCDebug.Log("AssetBundleManager.LoadExec cache path=" + path);
                if (didLoad != null)
                {
                    if (cacheAll.ContainsKey(key)) didLoad(cacheAll[key].mainAsset, false);
                    else didLoad(null, true);
                }
                yield break;
            }

            // For ordinary storage a missing file is reported as failure before any counting
            // starts.
            if (!bStreamingAssets && !System.IO.File.Exists(path))
            {
                if (didLoad != null)
                {
                    didLoad(null, true);
                }
                yield break;
            }

            // The counter is raised before the first yield, so a ClearCacheAll that starts
            // meanwhile waits for this load.
            nLoading++;

            // The placeholder is stored before any yield, so concurrent callers for this key take
            // the waiting branch above.
            cacheAll[key] = null;
            byte[] datas = null;
            if (bStreamingAssets)
            {

                WWW www = new WWW(path);
                yield return www;
                datas = www.bytes;
                www.Dispose();
            }
            else
            {
                datas = System.IO.File.ReadAllBytes(path);
            }
            // Bundle creation is asynchronous and is polled once per frame.
            AssetBundleCreateRequest request = AssetBundle.CreateFromMemory(datas);
            while (request.isDone == false)
            {
                yield return null;
            }
            if (request.assetBundle == null)
            {
                // Removing the placeholder lets the waiting callers report failure and lets a
                // later call try again.
                cacheAll.Remove(key);
                nLoading--;
                if (didLoad != null)
                {
                    didLoad(null, true);
                }
                yield break;
            }
            cacheAll[key] = request.assetBundle;
            nLoading--;
            if (didLoad != null)
            {
                didLoad(request.assetBundle.mainAsset, false);
            }
        }
        public override void StopAll()
        {
            MCNetManager.SharedInstance.StopForTag(NET_TAG);
        }

        /// <summary>
        /// Waits for in-flight loads, then blocks new ones while it unloads every cached bundle not
        /// named in ignoreFilenames. It finishes by awaiting Resources.UnloadUnusedAssets.
        /// </summary>
        public IEnumerator ClearCacheAll(List<string> ignoreFilenames = null)
        {
            
            // An empty cache returns at once, without waiting or calling UnloadUnusedAssets.
            if (cacheAll.Count <= 0)
            {
                MCDebug.Log("ClearCacheAll Count = " + cacheAll.Count);
                yield break;
            }

            while (nLoading > 0)
            {
                yield return null;
            }

            bReleasing = true;

            List<string> removes = new List<string>();
            foreach (var kvp in cacheAll)
            {
                if (ignoreFilenames != null && ignoreFilenames.Contains(kvp.Key))
                {
                    continue;
                }

                // Unload(false) frees the bundle but keeps objects already loaded from it.
                kvp.Value.Unload(false);
                removes.Add(kvp.Key);
            }

            // Keys are collected first, because removing entries while enumerating the dictionary
            // would throw.
            foreach (var removeKey in removes)
            {
                cacheAll.Remove(removeKey);
            }

            yield return Resources.UnloadUnusedAssets();
            bReleasing = false;
        }
	}
}
