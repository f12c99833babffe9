namespace Talrora.Net
{
	/// <summary>
	/// Exchanges tickets for coins; async: queued by TalroraRequestManager and signed with time.
	/// </summary>
	public class ReqPaymentChange : TalroraNetRequest
	{
		public uint item_template_id;
		public uint time;

		public ReqPaymentChange() : base(TalroraNetCommand.RequestPaymentChange)
		{
		}

		protected override uint? AsyncTime { get { return time; } }
	}
}
