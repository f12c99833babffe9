namespace Talrora.Net
{
	/// <summary>
	/// Sends a store purchase for crediting; the reply's roc_ticket_info holds the tickets added.
	/// </summary>
	public class ReqAndroidPaymentEnd : TalroraNetRequest
	{
		public string productId;
		public string signed_data;
		public string signature;
		public string talrora_receipt_id;

		public ReqAndroidPaymentEnd() : base(TalroraNetCommand.PAYMENT_END_ANDROID)
		{
		}
	}
}
