/// <summary>
/// Kind of a download; the value indexes DownloadDataTypeExtension's priorities and the name is sent as the kind.
/// </summary>
public enum DownloadDataType
{
	JsonFile = 0,
	AssetBundle = 1,
	Image = 2,
	Sound = 3,
}
