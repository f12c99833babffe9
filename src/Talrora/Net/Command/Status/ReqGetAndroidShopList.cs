namespace Talrora.Net.Command.Status
{
	/// <summary>
	/// The Android ticket shop list (roc_android_shop_list).
	/// </summary>
	public class ReqGetAndroidShopList : TalroraNetRequest
	{
		public ReqGetAndroidShopList() : base(TalroraNetCommand.GetAndroidShopList)
		{
		}
	}
}
