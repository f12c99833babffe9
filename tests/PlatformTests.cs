using System;
using System.IO;
using Talrora;
using UnityEngine;
using UnityHost;
using Xunit;
using Java = AndroidStandIn;

/// <summary>
/// The bridges to the device, each run through the game's class on the Java stand-ins.
/// </summary>
public class PlatformTests
{
	/// <summary>
	/// The constructor runs before every test, so each test starts from a freshly reset engine.
	/// </summary>
	public PlatformTests() { Engine.Reset(); }

	[Fact]
	public void LineSendsTextToTheAppOrTheWeb()
	{
		// While the line scheme cannot be opened, text goes to the web URL, and once it can, to
		// the app. Spaces become %20 in both.
		Line.SendText("hi there");
		Java.SysDevice.OpenableSchemes.Add("line");
		Line.SendText("hi there");
		Assert.Equal(new[] { "http://line.naver.jp/R/msg/text/?hi%20there", "line://msg/text/hi%20there" }, Engine.OpenedUrls);
	}

	[Fact]
	public void LineSendsImagesOnlyToTheApp()
	{
		// Images have no web fallback and the path is not escaped, so the space stays and the
		// leading slash gives a double slash.
		Line.SendImage("/pics/a b.png");
		Assert.Empty(Engine.OpenedUrls);
		Java.SysDevice.OpenableSchemes.Add("line");
		Line.SendImage("/pics/a b.png");
		Assert.Equal("line://msg/image//pics/a b.png", Assert.Single(Engine.OpenedUrls));
	}

	[Fact]
	public void MailDialogGetsItsArgumentsInThePluginOrder()
	{
		MailClient.showPopUpMailDialog("to@example.com", "body", "subject", "/pics/a.png");
		// The plugin takes body, subject, recipient and attachment, which is not the order of
		// showPopUpMailDialog's parameters.
		Assert.Equal(new[] { "body", "subject", "to@example.com", "/pics/a.png" }, Assert.Single(Java.MailClientView.Mails));
		// The dialog reports finished at once, but never completed.
		Assert.True(MailClient.isMailDialogFinished());
		Assert.False(MailClient.isMailDialogCompleted());
	}

	[Fact]
	public void PasteBoardSetsAndGetsTheClip()
	{
		Assert.True(PasteBoardPlugin.Set("invite-42"));
		Assert.True(PasteBoardPlugin.IsSetFinished());
		Java.PasteBoardPlugin.Clip = "copied elsewhere";
		PasteBoardPlugin.Get();
		Assert.True(PasteBoardPlugin.IsGetFinished());
		Assert.Equal("copied elsewhere", PasteBoardPlugin.GetClip());
	}

	[Fact]
	public void PhotoAlbumCopiesTheFile()
	{
		// PicturesFolder is static, so it is saved here and restored in finally for the tests that
		// follow.
		string dir = Path.Combine(Path.GetTempPath(), "talrora-test-" + Guid.NewGuid().ToString("N")), pictures = Java.PhotoAlbumPlugin.PicturesFolder;
		Java.PhotoAlbumPlugin.PicturesFolder = Path.Combine(dir, "pictures");
		try {
			Directory.CreateDirectory(dir);
			string shot = Path.Combine(dir, "shot.png");
			File.WriteAllBytes(shot, new byte[] { 1, 2, 3 });
			PhotoAlbumPlugin.SaveFromPath(shot);
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "pictures", "shot.png")));
		} finally {
			Java.PhotoAlbumPlugin.PicturesFolder = pictures;
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void NotificationsAreScheduledCancelledAndCleared()
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		LocalNotificationPlugin.ScheduleNotification(1, "tick", "Harvest", "Ready", now + 3600);
		// A time already past shows the notification at once instead of scheduling it.
		LocalNotificationPlugin.ScheduleNotification(2, "tick", "Visit", "Come back", now - 1);
		Assert.Equal("Harvest", Assert.Single(Java.LocalNotificationPlugin.Scheduled).Title);
		Assert.Equal("Visit", Assert.Single(Java.LocalNotificationPlugin.Shown).Title);
		// Cancel removes only pending notifications, and Clear removes the shown ones.
		LocalNotificationPlugin.CancelNotification();
		Assert.Empty(Java.LocalNotificationPlugin.Scheduled);
		Assert.Single(Java.LocalNotificationPlugin.Shown);
		LocalNotificationPlugin.ClearNotification();
		Assert.Empty(Java.LocalNotificationPlugin.Shown);
	}

	[Fact]
	public void GcmRegistersAndKeepsTheServerFlag()
	{
		Assert.Equal("", GCMManager.RegistrationId);
		GCMManager.Register("sender-1");
		// The registration ID arrives over frames, not inside Register.
		for (int i = 0; i < 3; i++) Engine.Step();
		string id = GCMManager.RegistrationId;
		Assert.NotEmpty(id);
		// A reset here acts as a later start. Registering the same sender again keeps the stored
		// ID and passes the sender on.
		Engine.Reset(); // a later start of the device
		GCMManager.Register("sender-1");
		Assert.Equal(("sender-1", id), (Java.GCMPlugin.SenderId, GCMManager.RegistrationId));
		// A different sender gets a new ID.
		GCMManager.Register("sender-2");
		Assert.NotEqual(id, GCMManager.RegistrationId);
		// The server flag reads false until it is set.
		Assert.False(GCMManager.IsRegisteredOnServer());
		GCMManager.SetRegisteredOnServer(true);
		Assert.True(GCMManager.IsRegisteredOnServer());
	}

	[Fact]
	public void GoogleAccountListsAndChooses()
	{
		var account = new GameObject("Account").AddComponent<GoogleAccount>();
		string chosen = null;
		int failed = 0;
		account.ChooseAccountSucceededEvent += a => chosen = a;
		account.ChooseAccountFailedEvent += () => failed++;

		// With no accounts listed, choosing fails, and the failure event fires only after a frame.
		Assert.Empty(account.GetAccountByType());
		account.NewChooseAccount();
		Engine.Step();
		Assert.Equal(1, failed);

		Java.GoogleAccount.AddAccount("player@example.com");
		Java.GoogleAccount.AddAccount("work@example.com", "com.example");
		// Without a type only the plain account is listed, and the com.example one is left out.
		Assert.Equal(new[] { "player@example.com" }, account.GetAccountByType());
		// Given the type, the one matching account is chosen, and the failure count stays at 1.
		account.NewChooseAccount(new[] { "com.example" });
		Engine.Step();
		Assert.Equal(("work@example.com", 1), (chosen, failed));
	}

	[Fact]
	public void KeyChainKeepsItemsEncryptedAcrossARestart()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "talrora-prefs-" + Guid.NewGuid().ToString("N") + ".json");
		try {
			Engine.Reset(new EngineSettings { PlayerPrefsFile = prefs });
			KeyChainBinding.Init("", ClientDefine.KeychainDesKey, ClientDefine.KeychainPreferenceKey);
			Assert.True(KeyChainBinding.SetItem(ClientDefine.UuidKey, "uuid-1234"));
			// The value is stored encrypted, so the plain text never appears in the prefs file.
			Assert.DoesNotContain("uuid-1234", File.ReadAllText(prefs));

			// A reset on the same prefs file acts as a restart, and the item reads back decrypted.
			Engine.Reset(new EngineSettings { PlayerPrefsFile = prefs });
			Assert.Equal("uuid-1234", KeyChainBinding.GetItem(ClientDefine.UuidKey));
			Assert.True(KeyChainBinding.DeleteItem(ClientDefine.UuidKey));
			Assert.Null(KeyChainBinding.GetItem(ClientDefine.UuidKey));
			// Deleting an item that is already gone returns false.
			Assert.False(KeyChainBinding.DeleteItem(ClientDefine.UuidKey));
		} finally { File.Delete(prefs); }
	}

	[Fact]
	public void UrlSchemeReadsAParameterOfTheViewIntent()
	{
		// With no view intent the parameter reads as an empty string, not null.
		Assert.Equal("", UrlScheme.GetParam("talrora", "invite"));
		Java.UnityPlayer.SetViewIntent("talrora://open?invite=ABC123&from=line");
		Assert.Equal("ABC123", UrlScheme.GetParam("talrora", "invite"));
	}

	[Fact]
	public void SysAlertCallsBackWithThePressedButton()
	{
		var alert = new GameObject("Alert").AddComponent<SysAlert>();
		int pressed = -1;
		alert.Init(i => pressed = i);
		alert.Show2Button("Quit?", "Yes", "No");
		Assert.Equal(new[] { "Quit?", "Yes", "No" }, Java.SysAlert.Shown);
		// The press is delivered on the next frame, not inside Press.
		Java.SysAlert.Press(1);
		Assert.Equal(-1, pressed);
		Engine.Step();
		Assert.Equal(1, pressed);
	}

	[Fact]
	public void SysDeviceGivesFreeSizeAndAStableId()
	{
		Assert.True(SysDevice.GetFreeSize(Path.GetTempPath()) > 0);
		// A directory that does not exist reports 0 free bytes.
		Assert.Equal(0, SysDevice.GetFreeSize(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))));
		string id = SysDevice.GetDeviceId();
		Assert.False(string.IsNullOrEmpty(id));
		Engine.Reset();
		// The device ID stays the same across a reset.
		Assert.Equal(id, SysDevice.GetDeviceId());
	}

	[Theory]
	[InlineData(NetworkReachability.NotReachable, false)]
	[InlineData(NetworkReachability.ReachableViaCarrierDataNetwork, true)]
	[InlineData(NetworkReachability.ReachableViaLocalAreaNetwork, true)]
	public void ReachabilityFollowsTheNetwork(NetworkReachability network, bool reachable)
	{
		Engine.Reset(new EngineSettings { Reachability = network });
		Assert.Equal(reachable, Reachability.IsReachable());
	}

	[Theory]
	[InlineData(SystemLanguage.Japanese, NCLanguage.Japanese)]
	[InlineData(SystemLanguage.French, NCLanguage.English)]
	public void LanguageIsJapaneseOrEnglish(SystemLanguage system, NCLanguage language)
	{
		Engine.Reset(new EngineSettings { Language = system });
		Assert.Equal(language, NCLanguageHelper.GetCurrentLanguage());
	}

	[Fact]
	public void AppDriverStartsAndOpensTheOfferwall()
	{
		AppDriver.Android.AppDriverTracker.Calls.Clear();
		AppDriverManager.StartAppDriver(12, "site-key");
		AppDriverManager.OpenWebWindow(34, "player-7");
		Assert.Equal(new[] { "requestAppDriver 12 site-key", "openOfferwall 34 player-7" }, AppDriver.Android.AppDriverTracker.Calls);
	}

	[Fact]
	public void GreeAdsGetsTheCurrentActivity()
	{
		// The activity's intent is the VIEW intent set here, with its data URL.
		Java.UnityPlayer.SetViewIntent("talrora://reward");
		AndroidJavaObject intent = GreeAdsRewardUtil.getCurrentActivity().Call<AndroidJavaObject>("getIntent");
		Assert.Equal("android.intent.action.VIEW", intent.Call<string>("getAction"));
		Assert.Equal("talrora://reward", intent.Call<AndroidJavaObject>("getData").Call<string>("toString"));
	}

	// ---- rules ----

	[Theory]
	[InlineData("abcXYZ019-._", "abcXYZ019-._")]
	[InlineData("é", "%c3%a9")]
	public void LineEscapesAllButLettersDigitsAndDashDotUnderscore(string text, string escaped)
	{
		// Letters, digits, dash, dot and underscore pass through unchanged. Any other character is
		// escaped per UTF-8 byte in lower-case hex, so é becomes %c3%a9.
		Java.SysDevice.OpenableSchemes.Add("line");
		Line.SendText(text);
		Assert.Equal("line://msg/text/" + escaped, Assert.Single(Engine.OpenedUrls));
	}

	[Theory]
	[InlineData("talrora://open?from=line")]
	[InlineData("talrora://open#invite=ABC")]
	[InlineData("not a url")]
	public void UrlSchemeParsesTheQuery(string url)
	{
		// A query without the key, a fragment instead of a query, and text that is no URL all read
		// as "".
		Java.UnityPlayer.SetViewIntent(url);
		Assert.Equal("", UrlScheme.GetParam("talrora", "invite"));
	}
}
