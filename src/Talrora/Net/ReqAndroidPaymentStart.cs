namespace Talrora.Net
{
	/// <summary>
	/// Starts a ticket pack purchase; the reply's roc_payment_android_start holds the receipt id.
	/// </summary>
	public class ReqAndroidPaymentStart : TalroraNetRequest
	{
		public int item_template_id;

		public ReqAndroidPaymentStart() : base(TalroraNetCommand.RequestAndroidPaymentStart)
		{
		}
	}
}
