/// <summary>
/// Maps each DownloadDataType to a network priority by indexing a fixed table with the enum's
/// integer value.
/// </summary>
public static class DownloadDataTypeExtension
{
	private static readonly int[] NET_PRIORITY_LIST =
	{
		30,
			10,
			20,
			30,
	};

	public static int GetNetPriority(this DownloadDataType type)
	{
		return NET_PRIORITY_LIST[(int)type];
	}
}
