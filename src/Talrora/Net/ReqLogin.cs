namespace Talrora.Net
{
	/// <summary>
	/// Login; the reply header gives the player id and session, the entries the player's state.
	/// </summary>
	public class ReqLogin : TalroraNetRequest
	{
		public ReqLogin() : base(TalroraNetCommand.Login)
		{
		}
	}
}
