namespace Talrora.Net
{
	/// <summary>
	/// Asks whether the free-ticket offer may be shown.
	/// </summary>
	public class ReqTapRewardQuaryInfo : TalroraNetRequest
	{
		public ReqTapRewardQuaryInfo() : base(TalroraNetCommand.RequestTapRewardQuaryInfo)
		{
		}
	}
}
