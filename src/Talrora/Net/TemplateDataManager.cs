/*
 * Downloads, caches and decodes a set of master data tables for one version kind.
 * CheckVersionAndDownload takes the remote version and calls ExecuteDownload, which clears the
 * local cache folder and starts a coroutine. That coroutine issues one GET per table and polls
 * shared counters until every file is stored or any request fails, then reports Result through the
 * callback. Each response is written to disk under the hash of its name and decoded into that
 * table's Data. LoadAll later decodes the same cached files without the network, and Get<T>
 * returns a decoded table by its type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;
using MsgPack.Serialization;
using MeldavelMC;
using MeldavelMC.Unity;
using MeldavelMC.Unity.IO;


namespace Talrora.Net {


	// Masterdataのデータを管理する
	public class TemplateDataManager : AbstractAssetManager {

		/// <summary>
		/// Built from the current CDN host, Kind and Version, for example
		/// {cdn}/data/file/item/{Version}; Version is assigned in CheckVersionAndDownload before
		/// the download starts.
		/// </summary>
		protected string RemoteDirectory {
			get {
				return string.Format("{0}/data/file/{1}/{2}",
					TalroraApp.SharedInstance.VersionManager.GetCdnServer(),
					Kind.ToString (),
					Version);
			}
		}

		protected string LocalDirectory {
			get {
				// Computed once and then reused; the folder name is the MD5 hash of the kind name,
				// so each kind keeps its own cache folder.
				if(_directory == null) {
					_directory = MCSystem.CachesDirectoryPath + "/" + MD5Hash.ComputeHash(Kind.ToString());
				}
				return _directory;
			}
		}
		private string _directory;

		private readonly string NET_TAG = "TemplateData";

		protected virtual TemplateInfo[] files { get { return null; } }

		public TemplateDataManager() {
			IsConnecting = false;
			Result = AbstractDownloader.ResultCode.Success;
		}
			
		/// <summary>
		/// When CheckVersion returns false the method returns without invoking didLoad, so callers
		/// must not wait on the callback in that case.
		/// </summary>
		public override void CheckVersionAndDownload(VersionManager vm, Action<AbstractDownloader.ResultCode> didLoad) {
			// バージョンが同じ場合は終了
			if(vm.CheckVersion(Kind) == false) return;
			Version = vm.GetRemoteVersion(Kind);
			ExecuteDownload(didLoad);
		}

		protected override void ExecuteDownload(Action<AbstractDownloader.ResultCode> didLoad) {
			if(files.Length <= 0) {
				didLoad(AbstractDownloader.ResultCode.Success);
				return;
			}
			var cdn = TalroraApp.SharedInstance.VersionManager.GetCdnServer();
			if(string.IsNullOrEmpty(cdn)) {
				didLoad(AbstractDownloader.ResultCode.ErrorUnknown);
				return;
			}

			IsConnecting = true;
			Result = AbstractDownloader.ResultCode.Success;

			DownloadFileCount = files.Length;
			DownloadedFileCount = 0;
			ProgressList.Clear ();

			// Existing files are deleted before downloading, so the folder holds only this
			// version's files; after a run that stops early, LoadAll skips the tables whose files
			// were never written.
			if(!Directory.Exists(LocalDirectory)) {
				Directory.CreateDirectory(LocalDirectory);
			} else {
				foreach(var file in Directory.GetFiles(LocalDirectory)) {
					File.Delete(file);
				}
			}

			MCCoroutineObject.ExecCoroutine(DownloadFiles(files, didLoad));
		}

		private IEnumerator DownloadFiles(TemplateInfo[] files, Action<AbstractDownloader.ResultCode> didLoad) {
			foreach(var info in files) {
				DownloadFile(info);
			}

			// Requests finish asynchronously and only touch the shared counters and Result, so
			// this loop checks them once per frame. It exits when every file has been counted, or
			// as soon as any callback stores a non-success Result, without waiting for the other
			// requests.
			while(true) {
				if(DownloadFileCount == DownloadedFileCount) break;
				if(Result != AbstractDownloader.ResultCode.Success) break;
				yield return null;
			}
			IsConnecting = false;
			didLoad(Result);
		}

		private void DownloadFile(TemplateInfo info) {
			var prog = new AbstractDownloader.Progress();
			prog.Tag = info.Name;
			ProgressList.Add(prog);
			MCNetManager.SharedInstance.StartConnectGet(
				NET_TAG,
				DownloadDataType.JsonFile.GetNetPriority(), 
				RemoteDirectory + "/" + info.Name,
				DownloadDataType.JsonFile.ToString (),
				con => {
					// On any failure the counter is not incremented, and the coroutine stops when
					// it sees Result change. The write to disk comes before decoding, so a file
					// that fails to decode is still cached.
					if(con.IsError) {
						// エラー
						Result = con.IsTimeout ? AbstractDownloader.ResultCode.ErrorTimeout : AbstractDownloader.ResultCode.ErrorDownload;
						return;
					}
					MCDebug.Log("template:" + info.Name + " -> " + info.FileHash);
					try {
						File.WriteAllBytes(LocalDirectory + "/" + info.FileHash, con.ResponseData);
					}catch(IOException) {
						Result = AbstractDownloader.ResultCode.ErrorWriteFile;
						return;
					}

					try {
						info.SetData(con.ResponseData);
					}catch(Exception) {
						Result = AbstractDownloader.ResultCode.ErrorUnknown;
						return;
					}
					DownloadedFileCount++;
					var p = FindProgress (info.Name);
					if (p != null)
						p.Current = 1.0f;
				},
				con => MCCoroutineObject.ExecCoroutine (ProgressProc (con, info.Name))
			);
		}

		private IEnumerator ProgressProc(MCNetConnection con, string fileName) {
			var progress = FindProgress (fileName);
			if (progress == null)
				yield break;
			while (true) {
				if (con.IsError)
					break;
				progress.Current = con.WWW.progress;
				yield return null;
				if (progress.Current >= 1.0f)
					break;
			}
		}

		public override void StopAll() {
			MCNetManager.SharedInstance.StopForTag (NET_TAG);
		}

		/// <summary>
		/// Rebuilds Data for every table whose cached file exists and skips missing ones; decoding
		/// exceptions are not caught here.
		/// </summary>
		public void LoadAll() {
			foreach(var info in files) {
				var path = LocalDirectory + "/" + info.FileHash;
				if(!File.Exists(path)) continue;
				var datas = File.ReadAllBytes(path);
				info.SetData(datas);
			}
		}

		/// <summary>
		/// Compares the type name, with its namespace removed, against the table names; for example
		/// Talrora.Net.tm_gacha_list becomes tm_gacha_list. Returns default(T) when no name
		/// matches, and Data is null if that table was never decoded.
		/// </summary>
		public T Get<T>() where T : IMsgPack {
			var type = typeof(T);
			var typeName = type.ToString ();
			if (type.Namespace != null)
				typeName = typeName.Replace (type.Namespace + ".", string.Empty);
			foreach(var info in files) {
				if (info.Name == typeName) {
					return (T)info.Data;
				}
			}
			return default(T);
		}
	}

	public class TemplateInfo {

		public string Name { get; private set; }
		public string FileHash { get; private set; }
		public IMsgPack Data { get; private set; }

		private Type type;

		public TemplateInfo(string name, Type t) {
			Name = name;
			type = t;
			FileHash = MD5Hash.ComputeHash(Name);
		}

		/// <summary>
		/// A null buffer leaves Data unchanged. Otherwise the bytes are decrypted with the client
		/// key, zlib-decompressed and then parsed as MsgPack into the stored type, in that order.
		/// </summary>
		public void SetData(byte[] datas) {
			if(datas == null) return;
			Data = MsgPackHelper.Parse(
				ZlibStream.UncompressBuffer(
					MCEncryptHelper.DecryptData(ClientDefine.TDesKey, datas))
				,
				type
			);
		}

	}
}
