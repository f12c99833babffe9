using System;
using System.IO;
using System.Linq;
using Example;
using Talrora;
using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>
/// The main quest's story scene (MainQuest) as TalroraApp's start opens it on the server stand-in,
/// playing the quest script shipped in Resources/MainQuest.
/// </summary>
public class MainQuestTests
{
	const string Balloon = "MainQuestViewer/MainQuest(Clone)/Balloon(Clone)";

	static bool Run(Func<bool> done) { return Engine.RunUntil(done); }
	static bool Scene(string name) { return Run(() => Application.loadedLevelName == name); }
	static GameObject Chara { get { return MainQuest.charaObject == null ? null : MainQuest.charaObject[0]; } }
	/// <summary>The character's children that are showing (each is an animation).</summary>
	static string Poses() { return string.Join(",", Chara.GetComponentsInChildren<Animation>().Select(a => a.name)); }
	static TypewriterEffectSys Typewriter()
	{
		GameObject label = GameObject.Find(Balloon + "/anm/Moko4/Label_QuestEv");
		return label == null ? null : label.GetComponent<TypewriterEffectSys>();
	}
	static string Text() { return Typewriter().GetComponent<UISysFontLabel>().Text; }
	static bool CharaLoads(ExampleHost host) { return host.Server.RequestLog.Any(l => l.Contains("/streaming/")); }

	[Fact]
	public void StartPlaysThePendingStoryOnceThenGoesOn()
	{
		string caches = Path.Combine(Path.GetTempPath(), "talrora-quest-" + Guid.NewGuid().ToString("N"));
		try {
			using (var host = new ExampleHost(caches)) {
				TalroraApp.Start();
				Assert.True(Scene("Scene_MainQuest"));
				Assert.Equal("00300001", TalroraApp.SharedInstance.SceneManager.sceneOptions["Path"]);
				Assert.False(MainQuest.IsShow());

				// CharaOpen loads the chara bundle from the streaming assets; CharaAnime shows one child.
				Assert.True(Run(() => Chara != null));
				Assert.True(CharaLoads(host));
				Assert.Equal("", Poses());
				Assert.True(Run(() => Poses() == "Walk"));
				// CharaMove reaches its target during Wait; CharaAnimeSync waits one play-through.
				Assert.True(Run(() => Poses() == "Happy"));
				Assert.Equal(new Vector3(-160, -80, -100), Chara.transform.localPosition);
				float synced = Time.time;
				Assert.True(Run(() => GameObject.Find("Effect_Sparkle(Clone)") != null));
				Assert.True(Time.time - synced > 0.95f);
				Assert.Equal(-1f, GameObject.Find("Effect_Sparkle(Clone)").transform.parent.localScale.x);

				// EffectPlay ends with its animation, then the window opens and the message types.
				Assert.True(Run(() => Typewriter() != null && Text().Length > 0));
				Assert.Null(GameObject.Find("Effect_Sparkle(Clone)"));
				Assert.Equal("Talk", Poses());
				string first = Localization.instance.Get("MAINQUEST_001");
				Assert.True(first.StartsWith(Text()) && Text().Length < first.Length);
				Assert.True(host.Tap(Balloon));
				Assert.Equal(first, Text());
				host.Frames(30);
				Assert.Equal("Talk", Poses());
				Assert.True(host.Tap(Balloon));

				// FadeOUT covers the switch to Wait; FadeIN uncovers it before the next message.
				Assert.True(Run(() => Poses() == "Wait"));
				Assert.Equal(1f, Fade.SharedInstance.color.a);
				Assert.True(Run(() => Typewriter().isPlaying && Text().Length > 0));
				Assert.Equal(0f, Fade.SharedInstance.color.a);
				Assert.StartsWith(Text(), Localization.instance.Get("MAINQUEST_002"));
				host.Tap(Balloon);
				host.Tap(Balloon);

				// WindowClose, then Exit opens the door, moves the menu camera and fades out.
				Assert.True(Run(() => GameObject.Find(Balloon) == null));
				Animation cam = null;
				Assert.True(Run(() => (cam = GameObject.Find("Camera (Default)").GetComponent<Animation>()) != null));
				Assert.True(cam.IsPlaying("QuestEv_Open_Cam"));
				Assert.True(GameObject.Find("MainQuestViewer/MainQuest(Clone)/QuestEv").GetComponent<Animation>().IsPlaying("QuestEv_Open_Door"));
				Assert.True(Scene("Scene_GameMain"));
				Assert.Equal(1f, Fade.SharedInstance.color.a);
				Assert.False(MainQuest.IsShow());
				Assert.Empty(Engine.Exceptions);
			}
			using (var host = new ExampleHost(caches)) {
				Assert.True(host.Boot());
				Assert.False(MainQuest.IsShow());
				Assert.False(CharaLoads(host));
			}
		} finally {
			Directory.Delete(caches, true);
		}
	}

	[Fact]
	public void UnknownCommandIsLoggedAndSkippedAnUnreadableCharaEndsTheStoryAndAQuestWithoutScriptGoesStraightOn()
	{
		using var host = new ExampleHost();
		host.Server.State.CorruptBundles.Add("Chara_Cat.dat");
		TalroraApp.Start();
		Assert.True(Scene("Scene_MainQuest"));
		// Start has not read the scripts yet.
		var quest = (MainQuest)UnityEngine.Object.FindObjectOfType(typeof(MainQuest));
		quest.questText = new[] { Engine.CreateTextAsset("00300001", "Wait 0.1\nDance 0 1\nCharaOpen 0 Chara_Cat\nCharaAnime 0 Walk\n") };
		Assert.True(Scene("Scene_GameMain"));
		Assert.Contains("Error: ErrorCommand:Dance", Engine.Log);
		Assert.True(CharaLoads(host));
		Assert.Null(Chara);

		// Once the main menu has started (and faded in), a main quest with no script:
		host.Frames(30);
		MainQuest.Go(0x00300006, "Scene_GameMain");
		Assert.True(Scene("Scene_MainQuest"));
		Assert.True(Scene("Scene_GameMain"));
		Assert.True(SaveDataManager.SaveData.questList.IsShowProduction(0x00300006));
		Assert.True(UICamera.allowInput);
		Assert.Empty(Engine.Exceptions);
	}
}
