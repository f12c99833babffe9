using UnityEngine;

public class MainQuestViewer : MonoBehaviour {
	public string mainQuestPath;
	public GameObject mainQuestPrefab;
	void Awake ()
	{
		// Creates the quest prefab as a child while the scene loads, so it gets OnLevelWasLoaded
		// before its Start runs questPath matching.
		GameObject obj = Instantiate(mainQuestPrefab) as GameObject;
		obj.transform.parent = transform;
	}
}
