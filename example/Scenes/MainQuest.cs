// Scene builder for Scene_MainQuest: the story player with no quest scripts yet, so it goes straight on to its next scene.
using UnityEngine;

namespace Example
{
	static class MainQuestScene
	{
		public static void Build()
		{
			GameObject root = ExampleHost.Root("MainQuest");
			MainQuest quest = root.AddComponent<MainQuest>();
			quest.questText = new TextAsset[0];
			quest.effectList = new GameObject[0];
			quest.messagePrefab = new GameObject[0];
			ExampleHost.Child(root, "QuestEv").AddComponent<Animation>();
			ExampleHost.Root("Camera (Default)").AddComponent<Camera>();
		}
	}
}
