using System.Collections;
using MeldavelMC.Unity;

namespace Talrora.Net
{
	public partial class AssetBundleManager
	{
		/// <summary>
		/// Starts a download for every manifest file (named by the MD5 of its logical name) whose
		/// cached copy is missing or has another hash, then waits until all arrived or one failed.
		/// </summary>
		IEnumerator DownloadFiles(AssetBundleManifest manifest, System.Action<AbstractDownloader.ResultCode> didLoad)
		{
			DownloadFileCount = 0;
			DownloadedFileCount = 0;
			ProgressList.Clear();

			foreach( var pair in manifest.datas ){
				if( IsExistVersion( LocalDataDirectory + "/" + pair.Key, pair.Value.Hash ) ){
					continue;
				}
				DownloadFileCount++;
				var progress = new AbstractDownloader.Progress();
				progress.Tag = pair.Key;
				ProgressList.Add( progress );
				MCNetManager.SharedInstance.StartConnectGet(
					NET_TAG,
					DownloadDataType.AssetBundle.GetNetPriority(),
					RemoteDataPath + "/" + pair.Key,
					DownloadDataType.AssetBundle.ToString(),
					didLoadFile( pair.Key, pair.Value ),
					didStart( pair.Key )
				);
			}

			while( DownloadFileCount != DownloadedFileCount && Result == AbstractDownloader.ResultCode.Success ){
				yield return null;
			}
			IsConnecting = false;
			didLoad( Result );
		}
	}
}
