namespace Talrora
{
	/// <summary>クライアントのバージョン情報</summary>
	public static class ClientVersion
	{
		/// <summary>現在のバージョン番号</summary>
		public static readonly uint CurrentVersion = 29;
		/// <summary>iOS専用バージョン番号</summary>
		public static readonly uint iOSVersion = 11;
		/// <summary>Android専用バージョン番号</summary>
		public static readonly uint AndroidVersion = 10;
	}
}
