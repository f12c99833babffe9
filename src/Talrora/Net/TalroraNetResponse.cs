using System.Collections.Generic;

namespace Talrora.Net
{
	/// <summary>
	/// Result codes of a reply header, shared with the server.
	/// </summary>
	public enum ResultCode
	{
		Success = 0,
		Error = 1,
		InvalidSession = 2,
		BILLING_ESTABLISHED = 2101,		// 決済済みのレシート
	}

	/// <summary>
	/// A reply: its class entries (first of each class code) and its result code.
	/// </summary>
	public class TalroraNetResponse
	{
		public Dictionary<ServerClassCode, IMsgPack> Result { get; private set; }
		public ResultCode ResultCode { get; private set; }

		public TalroraNetResponse(Dictionary<ServerClassCode, IMsgPack> result, ResultCode resultCode)
		{
			Result = result ?? new Dictionary<ServerClassCode, IMsgPack>();
			ResultCode = resultCode;
		}
	}
}
