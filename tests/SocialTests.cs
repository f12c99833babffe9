using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using AndroidStandIn;
using Example;
using ServerStandIn;
using Talrora;
using Talrora.Net;
using UnityEngine;
using UnityHost;
using Xunit;
using Status = Facebook.LoginStatus;

/// <summary>
/// Facebook (Java plugin stand-in, Graph API over TLS) and GoogleAnalytics hits, all through the
/// proxy setting to the server stand-in.
/// </summary>
public class SocialTests : IDisposable
{
	const int Get = Facebook.HTTP_REQUEST_TYPE_GET, Post = Facebook.HTTP_REQUEST_TYPE_POST;
	/// <summary>
	/// Each test instance starts its own server and disposes of it in Dispose.
	/// </summary>
	readonly GameServer server = GameServer.Start();

	public SocialTests()
	{
		Engine.Reset(new EngineSettings { Proxy = server.Proxy });
		ForgetPlugin();
	}

	public void Dispose() { ForgetPlugin(); server.Dispose(); }

	/// <summary>Facebook makes its plugin once per process; each test starts as a fresh app.</summary>
	static void ForgetPlugin() { typeof(Facebook).GetField("facebookPlugin", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); }

	/// <summary>Steps frames until done, with real time between them (WebClient is no WWW, so Step does not wait for it).</summary>
	static bool Run(Func<bool> done)
	{
		var watch = Stopwatch.StartNew();
		while (!done()) {
			// It gives up after 20 s, so a stuck request fails the assert instead of hanging the
			// run.
			if (watch.Elapsed.TotalSeconds > 20) return false;
			Engine.Step();
			// The sleep gives the background request time to run between frames.
			Thread.Sleep(2);
		}
		return true;
	}

	/// <summary>
	/// Wraps a routine so that end runs only after the routine has finished on the runner.
	/// </summary>
	static IEnumerator Then(IEnumerator routine, Action end) { yield return MCCoroutineObject.ExecCoroutine(routine); end(); }

	/// <summary>Runs SendHttpRequest to its end on the coroutine runner, multipart for POST.</summary>
	static void Send(Facebook fb, string path, Hashtable parameters, int type)
	{
		bool ended = false;
		// Multipart is asked for only when the type is POST.
		MCCoroutineObject.ExecCoroutine(Then(fb.SendHttpRequest(path, parameters, type, type == Post), () => ended = true));
		Assert.True(Run(() => ended));
	}

	static Facebook LoggedIn(string token)
	{
		var fb = new Facebook();
		fb.init("123456789", "FacebookReceiver");
		// The token is set before login, so the login succeeds.
		FacebookPlugin.LoginToken = token;
		fb.login(true);
		return fb;
	}

	[Fact]
	public void FacebookLogsInReadsTheGraphAndPostsAPhoto()
	{
		var fb = new Facebook();
		fb.init("123456789", "FacebookReceiver");
		// Without a token the login reports Cancel and is not logged in, while the app ID is still
		// passed on.
		fb.login(true);
		Assert.Equal(("123456789", Status.Cancel, false), (FacebookPlugin.AppId, fb.getLoginWork(), fb.IsLogin()));
		FacebookPlugin.LoginToken = "fb-standin-token";
		fb.login(false);
		Assert.Equal((Status.Login, true), (fb.getLoginWork(), fb.IsLogin()));

		Send(fb, "me", new Hashtable { ["fields"] = "name,locale" }, Get);
		Assert.False(fb.isError());
		var me = (Hashtable)MiniJSON.JsonDecode(fb.responseJsonData);
		// Only the requested fields plus id come back, three keys in all.
		Assert.Equal(("100001", "Hana Sakura", "ja_JP", 3), ((string)me["id"], (string)me["name"], (string)me["locale"], me.Count));

		var photo = new byte[] { 0x89, 0x50, 0x4e, 0x47, 13, 10, 0, 0xff };
		Send(fb, "me/photos", new Hashtable { ["message"] = "Town level 12!", ["source"] = photo }, Post);
		Assert.False(fb.isError());
		var post = server.State.GraphPosts.Single();
		Assert.Equal(post.Id, ((Hashtable)MiniJSON.JsonDecode(fb.responseJsonData))["id"]);
		Assert.Equal(("me/photos", "100001", "Town level 12!"), (post.Path, post.UserId, post.Fields["message"]));
		Assert.Equal(photo, post.Files["source"]);

		fb.logout();
		Assert.Equal((Status.Logout, false), (fb.getLoginWork(), fb.IsLogin()));
		// Both requests went through the proxy to the stand-in, https tunnelled to graph.facebook.com.
		Assert.Equal(new[] { "CONNECT graph.facebook.com:443", "GET https://graph.facebook.com/me", "CONNECT graph.facebook.com:443", "POST https://graph.facebook.com/me/photos" },
			server.RequestLog.Select(l => l.Split('?')[0]));
	}

	[Fact]
	public void GraphErrorObjectKeepsItsTextAndUnknownTypeSendsNothing()
	{
		var fb = new Facebook();
		fb.init("123456789", "FacebookReceiver");
		// Without a login there is no token. The Graph error object is kept as the response text
		// and flagged as an error.
		Send(fb, "me", new Hashtable(), Get);
		Assert.True(fb.isError());
		Assert.Contains("\"OAuthException\"", fb.responseJsonData);

		fb = LoggedIn("expired-token");
		Send(fb, "me/feed", new Hashtable { ["message"] = "hi" }, Post);
		Assert.True(fb.isError());
		Assert.Equal("Invalid OAuth access token.", ((Hashtable)((Hashtable)MiniJSON.JsonDecode(fb.responseJsonData))["error"])["message"]);
		Assert.Empty(server.State.GraphPosts);

		int requests = server.RequestLog.Count;
		// Type 3 is neither GET nor POST. No request is sent, no error is set and the response
		// stays null.
		Send(fb, "me", new Hashtable(), 3);
		Assert.Equal((false, null, requests), (fb.isError(), fb.responseJsonData, server.RequestLog.Count));
	}

	[Fact]
	public void AnalyticsHitsCarryTownPlayerLanguageScreenAndEscapedValues()
	{
		Engine.Reset(new EngineSettings { Proxy = server.Proxy, ScreenWidth = 1280, ScreenHeight = 720,
			Language = SystemLanguage.English, DeviceModel = "Nexus 5" });
		GameDataManager.TownInfo = new roc_town_info { level = 12 };
		GameDataManager.PlayerInfo = new roc_player_info { player_id = 4242 };
		ExampleHost.StartScene();
		Engine.Step();

		GoogleAnalytics.instance.LogScreen("Market/Top");
		GoogleAnalytics.instance.LogEvent("Market", "tap_free_ticket");
		GoogleAnalytics.instance.LogMiniGame("MiniGame", "end", "Fish & Chips", "1200");
		GoogleAnalytics.instance.LogMarket("Market", "purchase_ticket", "00210001");
		// Hits are sent in the background, so frames run until all four have arrived.
		Assert.True(Run(() => server.State.AnalyticsHits.Count == 4));

		// Event hits are keyed by their action. The screen view has no ea, so it is keyed by its
		// type.
		var hits = server.State.AnalyticsHits.ToDictionary(h => h.GetValueOrDefault("ea") ?? h["t"]);
		var screen = hits["screenview"];
		Assert.Equal(("Market/Top", "1280x720", "English", ExampleHost.AppName, "device-0001", "UA-00000000-0"),
			(screen["cd"], screen["sr"], screen["ul"], screen["an"], screen["cid"], screen["tid"]));
		foreach (var ea in new[] { "tap_free_ticket", "end", "purchase_ticket" }) {
			var hit = hits[ea];
			Assert.Equal(("event", "1280x720", "4242", "English", "Town_Level:12", "Android OS 4.4", "Nexus 5"),
				(hit["t"], hit["sr"], hit["cd1"], hit["cd2"], hit["cd3"], hit["cd4"], hit["cd5"]));
		}
		// An event sent without a label carries no el field.
		Assert.Equal(("Market", false), (hits["tap_free_ticket"]["ec"], hits["tap_free_ticket"].ContainsKey("el")));
		Assert.Equal(("MiniGame", "Fish & Chips", "1200"), (hits["end"]["ec"], hits["end"]["el"], hits["end"]["cd6"]));
		Assert.Equal(("Market", "00210001"), (hits["purchase_ticket"]["ec"], hits["purchase_ticket"]["el"]));
		var urls = string.Join("\n", server.RequestLog);
		// Values are form-escaped: spaces become + and reserved characters become lower-case %xx.
		foreach (var escaped in new[] { "&cd=Market%2fTop&", "&an=Town+Example&", "&el=Fish+%26+Chips&", "&cd3=Town_Level%3a12&", "&cd5=Nexus+5&" })
			Assert.Contains(escaped, urls);
		Assert.All(server.RequestLog, l => Assert.StartsWith("GET http://www.google-analytics.com/collect?v=1&", l));
	}

	[Fact]
	public void EncodeUrlEscapesKeysAndValuesAndJoinsPairs()
	{
		Assert.Equal("", Facebook.encodeUrl(null));
		Assert.Equal("my+key=a%26b%3dc%2fd", Facebook.encodeUrl(new Hashtable { ["my key"] = "a&b=c/d" }));
		Assert.Equal(new[] { "fields=name%2clocale", "limit=5" },
			Facebook.encodeUrl(new Hashtable { ["fields"] = "name,locale", ["limit"] = 5 }).Split('&').OrderBy(p => p));
		// A null value throws, whereas a null table gives "".
		Assert.Throws<NullReferenceException>(() => Facebook.encodeUrl(new Hashtable { ["x"] = null }));
	}

	[Fact]
	public void MultipartSendsStringPartsAndBytePartsAndDropsOtherValues()
	{
		var fb = LoggedIn("fb-standin-token");
		var first = new byte[] { 1, 2, 3 };
		var second = System.Text.Encoding.ASCII.GetBytes("a\r\n--b\r\n");
		// Only strings and byte arrays are sent, so the int is dropped. The second file holds a
		// CRLF and a "--" line, which must arrive intact.
		var parameters = new Hashtable { ["message"] = "Caf\u00e9 & town", ["method"] = "PUT", ["count"] = 7, ["one.png"] = first, ["two.bin"] = second };
		Send(fb, "me/photos", parameters, Post);

		var post = server.State.GraphPosts.Single();
		// access_token and format are added, and the caller's own method is kept.
		Assert.Equal(new[] { "access_token", "format", "message", "method" }, post.Fields.Keys.OrderBy(k => k));
		Assert.Equal(("fb-standin-token", "json", "Caf\u00e9 & town", "PUT"),
			(post.Fields["access_token"], post.Fields["format"], post.Fields["message"], post.Fields["method"]));
		Assert.Equal(new[] { "one.png", "two.bin" }, post.Files.Keys.OrderBy(k => k));
		Assert.Equal(first, post.Files["one.png"]);
		Assert.Equal(second, post.Files["two.bin"]);
		// Without a caller's method, "POST" is added; the caller's table keeps what was written into it.
		var plain = new Hashtable { ["message"] = "hi" };
		Send(fb, "me/feed", plain, Post);
		Assert.Equal(("POST", "POST", "json"), (server.State.GraphPosts[1].Fields["method"], (string)plain["method"], (string)plain["format"]));
	}

	[Fact]
	public void PostFieldsAreTheBodyWhenSendPostIsGivenNone()
	{
		var client = new HttpRequestClient();
		client.addPostField("access_token", "fb-standin-token");
		client.addPostField("message", "Caf\u00e9 & town");
		bool ended = false;
		// Given no body, SendPost sends the fields added with addPostField.
		MCCoroutineObject.ExecCoroutine(Then(client.SendPost("https://graph.facebook.com/me/feed", null), () => ended = true));
		Assert.True(Run(() => ended));
		Assert.False(client.isError());
		Assert.Equal(("me/feed", "Caf\u00e9 & town"), (server.State.GraphPosts.Single().Path, server.State.GraphPosts.Single().Fields["message"]));
	}

	/// <summary>Stands in for the plugin in the status test only, answering a set code.</summary>
	public class LoginWorkPlugin
	{
		public static int Code;
		public static void init(string appId) { }
		public static int getLoginWork() { return Code; }
	}

	[Fact]
	public void PluginCodesMapToLoginStatuses()
	{
		// Registering this class under the plugin's Java name makes getLoginWork return Code.
		Engine.RegisterJavaClass("jp.co.meldavel.facebookplugin.FacebookPlugin", typeof(LoginWorkPlugin));
		var fb = new Facebook();
		fb.init("123456789", "FacebookReceiver");
		var statuses = new List<Status>();
		foreach (var code in new[] { 1, 2, 3, 4, 5, 6, -1 }) {
			LoginWorkPlugin.Code = code;
			statuses.Add(fb.getLoginWork());
		}
		// Codes 1 to 5 map to Start, Login, Error, Cancel and Logout, and 6 and -1 also read as
		// Error.
		Assert.Equal(new[] { Status.Start, Status.Login, Status.Error, Status.Cancel, Status.Logout, Status.Error, Status.Error }, statuses);
	}
}
