/*
 * Central constants for the game client: frame and movement tuning values, keys and identifiers
 * for external services, and local directory paths for asset bundles. Several values are computed
 * on first access and cached in private static fields. The service values come from
 * DesCrypt.Decrypt and are cached after the first non-empty result. The asset bundle folders are
 * named by MD5Hash.ComputeHash of a fixed word. The map, localize, sound and gacha folders sit
 * under LocalAssetBundleRoot in the caches directory, while the character folder sits under
 * Unity's streaming assets path.
 */
using MeldavelMC.Unity;

namespace Talrora
{
	/// <summary>ゲームプロジェクト定義</summary>
	public class ClientDefine
	{
		/// <summary>ゲーム終了時にGCを呼ぶタイミングのフレーム数</summary>
		public const int kForceGCFrame = 30;
		
		/// <summary>キャラのおおよその移動速度（1秒で移動できる)工程数</summary>
		public const float kCharaMoveSpeed = 32.0f;
		
		/// <summary>
		/// Plain compile-time constant; no other code in the document reads it.
		/// </summary>
		public const int kMaxChara = 50;
		
		
		/// <summary>各アセットバンドルの拡張子</summary>
		public static readonly string AssetBundleExtension = ".dat";
		
		/// <summary>UUIDのキー</summary>
		public static readonly string UuidKey = "UUID_KEY";
		
		/// <summary>キーチェーンに保存する情報を暗号化するのに使う
		/// バージョン0.9.0まで有効
		/// </summary>
		public static readonly string KeychainDesKey = "KEYCHAIN_DES_KEY";
		
		/// <summary>アプリケーションの環境設定を保存する為のキーチェーンキー</summary>
		public static readonly string KeychainPreferenceKey = "KEYCHAIN_PREFERENCE_KEY";
		
		/// <summary>signatureを通信で使うので
		/// ソースコードの中でexeで調べられにくい文字にしておく
		/// </summary>
		public static readonly string AsyncReqKey = "ASYNC_REQ_KEY";
		
		/// <summary>DES通信に使う</summary>
		public static readonly string DesKey0 = "DES_KEY0";
		public static readonly string TDesKey = "TDES_KEY";
		public static readonly string SaveDataTDesKey = "SAVE_DATA_TDES_KEY";
		public static readonly string UUIDAndroidTDesKey = "UUID_ANDROID_TDES_KEY";
		
		/// <summary>TapJoyを利用するか</summary>
		public static readonly bool IsUseTapjoy = true;
		
		/// <summary>AppDriverのサイトID</summary>
		public static readonly int AppDriverSiteId = 0;
		
		/// <summary>AppDriverのサイトキー</summary>
		public static readonly string AppDriverSiteKey = "APPDRIVER_SITE_KEY";
		
		/// <summary>AppDriverのMedia</summary>
		public static readonly int AppDriverMediaId = 0;
		
		/// <summary>AdXのクライアントID。これがないとインストール計測されないぞ</summary>
		public static readonly string AdxTracking_ClientID = "ADX_CLIENT_ID";
		
		/// <summary>MetapsのユーザーID</summary>
		public static readonly string MetapsUserId = "METAPS_USER_ID";
		
		/// <summary>MetapsのアプリケーションID</summary>
		public static readonly string MetapsAppId = "METAPS_APP_ID";
		
		/// <summary>MetapsのシークレットキーID</summary>
		public static readonly string MetapsSecretKey = "METAPS_SECRET_KEY";
		
		/// <summary>Twitter認証コールバック</summary>
		public static readonly string twitterCallbackUrl = "http://www.game-host.example/twitter.index";
		
		/// <summary>TwitterのキーチェーンサービスID</summary>
		public static readonly string twitterKeychainName = "SampleGameTwitterService";
		
		/// <summary>
		/// Cache for twitterConsumerKey, filled by the getter on first use.
		/// </summary>
		private static string _twitterConsumerKey;
		/// <summary>Twitterの認証の時のConsumerKey</summary>
		public static string twitterConsumerKey
		{
			get
			{
				// IsNullOrEmpty rather than a null check: if decryption yields an empty string,
				// nothing is cached and the next read decrypts again.
				if (string.IsNullOrEmpty(_twitterConsumerKey))
				{
					// Passes the UTF-8 bytes of DesKey0 and a fixed 8-byte array to
					// DesCrypt.Decrypt, then reads the output as UTF-8 text.
					_twitterConsumerKey = System.Text.Encoding.UTF8.GetString(
					  DesCrypt.Decrypt(
					    System.Text.Encoding.UTF8.GetBytes(DesKey0),
					    new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }));
				}
				
				return _twitterConsumerKey;
			}
		}
		
		private static string _twitterConsumerSecret;
		/// <summary>Twitterの認証の時のConsumerSecret</summary>
		public static string twitterConsumerSecret
		{
			get
			{
				// Same lazy pattern as twitterConsumerKey; the value is computed once per process
				// and then served from _twitterConsumerSecret.
				if(string.IsNullOrEmpty(_twitterConsumerSecret))
				{
					_twitterConsumerSecret = System.Text.Encoding.UTF8.GetString(
					  DesCrypt.Decrypt(
					    System.Text.Encoding.UTF8.GetBytes(DesKey0),
					    new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }));
				}
				
				return _twitterConsumerSecret;
			}
		}
		
		/// <summary>FacebookのアプリケーションID</summary>
		public static readonly string facebookAppId = "FACEBOOK_APP_ID";
		
		private static string _facebookAppSecret;
		/// <summary>Facebookアプリケーションのシークレットキー</summary>
		public static string facebookAppSecret
		{
			get
			{
				// Same decrypt-and-cache steps as the Twitter values, stored in
				// _facebookAppSecret.
				if(string.IsNullOrEmpty(_facebookAppSecret))
				{
					_facebookAppSecret = System.Text.Encoding.UTF8.GetString(DesCrypt.Decrypt(System.Text.Encoding.UTF8.GetBytes(DesKey0),
					                                                                           new byte[]{
						0, 0, 0, 0, 0, 0, 0, 0}));
				}
				
				return _facebookAppSecret;
			}
		}
		
		/// <summary>Facebookのconsentでコールバックを受け取るURL</summary>
		public static readonly string deauthorizeCallbackUrl = "http://www.game-host.example/facebook.index";
		
		/// <summary>
		/// Backing cache for GCMSenderId, empty until the getter first runs.
		/// </summary>
		private static string _GCMSenderId;
		public static string GCMSenderId
		{
			get
			{
				if(string.IsNullOrEmpty(_GCMSenderId))
				{
					_GCMSenderId = System.Text.Encoding.UTF8.GetString(
						DesCrypt.Decrypt(
							System.Text.Encoding.UTF8.GetBytes(DesKey0),
							new byte[]{0, 0, 0, 0, 0, 0, 0, 0}));
				}
				
				return _GCMSenderId;
			}
		}

		public static string LocalAssetBundleRoot
		{
			get
			{
				// Hashes "assetbundle" once; later reads reuse assetbundleHash. The four directory
				// properties built on this root depend on this getter for their base path.
				if(assetbundleHash == null)
				{
					assetbundleHash = MD5Hash.ComputeHash("assetbundle");
				}
				// The result has the form caches directory + "/" + hash of "assetbundle", with no
				// trailing slash.
				return MCSystem.CachesDirectoryPath + "/" + assetbundleHash;
			}
		}
		
		/// <summary>キャラクター用アセットバンドルの親ディレクトリパス</summary>
		public static string LocalCharaAssetBundleDirectory
		{
			get
			{
				if(charaAssetbundleHash == null)
				{
					charaAssetbundleHash = MD5Hash.ComputeHash("chara");
					MCDebug.Log("LocalCharaAssetBundleDirectory=" + charaAssetbundleHash);
				}
				
                // Unlike the other bundle folders, this one is rooted in
                // Application.streamingAssetsPath rather than LocalAssetBundleRoot.
                return UnityEngine.Application.streamingAssetsPath + "/" + charaAssetbundleHash;
			}
		}
		
		/// <summary>マップ用アセットバンドルの親ディレクトリパス</summary>
		public static string LocalMapAssetBundleDirectory
		{
			get
			{
				if(mapAssetbundleHash == null)
				{
					mapAssetbundleHash = MD5Hash.ComputeHash("map");
					MCDebug.Log("LocalMapAssetBundleDirectory=" + mapAssetbundleHash);
				}
                // Nests under the root, so the full path is caches directory / hash("assetbundle")
                // / hash("map").
                return LocalAssetBundleRoot + "/" + mapAssetbundleHash;
			}
		}
		
		/// <summary>ローカライズ用アセットバンドルの親ディレクトリパス</summary>
				
		public static string LocalLocalizeAssetBundleDirectory
		{
			get
			{
				if(localizeAssetbundleHash == null)
				{
					localizeAssetbundleHash = MD5Hash.ComputeHash("localize");
					MCDebug.Log("LocalLocalizeAssetBundleDirectory=" + localizeAssetbundleHash);
				}
				
                // The hash is computed and logged only once, on the first read; later reads only
                // rebuild the string.
                return LocalAssetBundleRoot + "/" + localizeAssetbundleHash;
			}
		}

		/// <summary>サウンド用アセットバンドルの親ディレクトリパス</summary>
				
		public static string LocalSoundAssetBundleDirectory
		{
			get
			{
				if(soundAssetbundleHash == null)
				{
					soundAssetbundleHash = MD5Hash.ComputeHash("sound");
					MCDebug.Log("LocalSoundAssetBundleDirectory=" + soundAssetbundleHash);
				}
				
                // Same layout as the map directory, with the hash of "sound" as the last segment.
                return LocalAssetBundleRoot + "/" + soundAssetbundleHash;
			}
		}

		/// <summary>GACHA用アセットバンドルの親ディレクトリパス</summary>
				
		public static string LocalGachaAssetBundleDirectory
		{
			get
			{
				if(gachaAssetbundleHash == null)
				{
					gachaAssetbundleHash = MD5Hash.ComputeHash("gacha");
					MCDebug.Log("LocalGachaAssetBundleDirectory=" + gachaAssetbundleHash);
				}
				
                // Same layout as the map directory, with the hash of "gacha" as the last segment.
                return LocalAssetBundleRoot + "/" + gachaAssetbundleHash;
			}
		}
		
		/// <summary>プラットフォームディレクトリ名</summary>
		public static string PlatformDirectoryName
		{
			get
			{
				// Fixed value; every platform gets the same name.
				return "001";
			}
		}
		
		/// <summary>
		/// Explicit Unity layer indices; 8 and above are the range Unity leaves for user-defined
		/// layers, so these numbers must match the project's layer settings.
		/// </summary>
		public enum Layer
		{
			CameraMenu = 8,
			CameraGame = 9,
			MapBG = 10,
		}
		
		/// <summary>
		/// Shared caches for the directory getters above; each stays null until its getter first
		/// runs.
		/// </summary>
		private static string assetbundleHash;
		private static string charaAssetbundleHash;
		private static string mapAssetbundleHash;
		private static string localizeAssetbundleHash;
		private static string soundAssetbundleHash;
		private static string gachaAssetbundleHash;
	}
}
