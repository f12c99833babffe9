namespace Talrora.Net
{
	/// <summary>
	/// A class read from a msgpack array (server replies and master tables).
	/// </summary>
	public interface IMsgPack
	{
		void Parse(object[] obj);
	}
}
