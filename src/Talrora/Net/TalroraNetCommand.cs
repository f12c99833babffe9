namespace Talrora.Net
{
	/// <summary>
	/// API command ids, shared with the server.
	/// </summary>
	public enum TalroraNetCommand
	{
		Login = 1,
		GetAndroidShopList = 2,
		RequestPaymentChange = 3,
		RequestTapRewardQuaryInfo = 4,
		RequestAndroidPaymentStart = 5,
		PAYMENT_END_ANDROID = 6,
	}

	public static class TalroraNetCommandExtension
	{
		/// <summary>
		/// A new request object of the command; null for a command without one.
		/// </summary>
		public static TalroraNetRequest ToRequest(this TalroraNetCommand cmd)
		{
			switch( cmd ){
			case TalroraNetCommand.Login:						return new ReqLogin();
			case TalroraNetCommand.GetAndroidShopList:			return new Command.Status.ReqGetAndroidShopList();
			case TalroraNetCommand.RequestPaymentChange:		return new ReqPaymentChange();
			case TalroraNetCommand.RequestTapRewardQuaryInfo:	return new ReqTapRewardQuaryInfo();
			case TalroraNetCommand.RequestAndroidPaymentStart:	return new ReqAndroidPaymentStart();
			case TalroraNetCommand.PAYMENT_END_ANDROID:			return new ReqAndroidPaymentEnd();
			default:											return null;
			}
		}
	}
}
