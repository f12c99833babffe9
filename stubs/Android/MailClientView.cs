// Stand-in for the mail composer Java plugin (jp.co.meldavel.mailclientview): records mails; the user closes without sending.
using System.Collections.Generic;
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.mailclientview.MailClientView")]
	public class MailClientView
	{
		/// <summary>Mails asked for, each { message, subject, recipients, imagePath }.</summary>
		public static readonly List<string[]> Mails = new List<string[]>();
		/// <summary>Test hook: the user sends the mail instead of closing the dialog.</summary>
		public static bool UserSends;
		static bool finished, completed;

		public static void HostReset() {
			Mails.Clear();
			UserSends = finished = completed = false;
		}

		public void popUpMailDialogWithMessage(string message, string subject, string recipients, string imagePath) {
			Mails.Add(new[] { message, subject, recipients, imagePath });
			finished = true;
			completed = UserSends;
		}

		public bool isMailDialogFinished() {
			return finished;
		}

		public bool isMailDialogCompleted() {
			return completed;
		}
	}
}
