// Scene builder for Scene_MainQuest: the viewer that makes the story player (the quest scripts shipped in Resources/MainQuest, its balloon, effect and door), and the menu camera.
using System;
using System.IO;
using UnityEngine;
using UnityHost;

namespace Example
{
	static class MainQuestScene
	{
		public static void Build()
		{
			ExampleHost.Root("MainQuestViewer").AddComponent<MainQuestViewer>().mainQuestPrefab = Engine.BuildPrefab("MainQuest", Player);
			ExampleHost.Root("Camera (Default)").AddComponent<Camera>();
		}

		static void Player(GameObject root)
		{
			MainQuest quest = root.AddComponent<MainQuest>();
			// One script per quest, named by its id in eight hex digits.
			string[] files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "MainQuest"), "*.txt");
			quest.questText = Array.ConvertAll(files, f => Engine.CreateTextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllText(f)));
			// The balloon: MainQuest adds its full-screen tap button (UIButtonMessage) to the copy it makes.
			quest.messagePrefab = new[] { Engine.BuildPrefab("Balloon", balloon => {
				Animation anm = ExampleHost.Child(balloon, "anm").AddComponent<Animation>();
				Clip(anm, "QuestEv_Balloon_In", 0.3f);
				Clip(anm, "QuestEv_Balloon_Out", 0.3f);
				GameObject label = ExampleHost.Child(balloon, "anm/Moko4/Label_QuestEv");
				label.AddComponent<UISysFontLabel>();
				label.AddComponent<TypewriterEffectSys>();
			}) };
			// An effect plays its first clip when enabled; EffectPlay waits for it to end.
			quest.effectList = new[] { Engine.BuildPrefab("Effect_Sparkle", effect => Clip(effect.AddComponent<Animation>(), "Sparkle", 0.5f)) };
			quest.animeOpenDoor = Engine.CreateClip("QuestEv_Open_Door", 1f, WrapMode.Once);
			quest.animeOpenCamera = Engine.CreateClip("QuestEv_Open_Cam", 1f, WrapMode.Once);
			ExampleHost.Child(root, "QuestEv").AddComponent<Animation>();
		}

		static void Clip(Animation animation, string name, float length)
		{
			animation.AddClip(Engine.CreateClip(name, length, WrapMode.Once), name);
		}
	}
}
