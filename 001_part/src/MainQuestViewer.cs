using UnityEngine;

public class MainQuestViewer : MonoBehaviour {
	public string mainQuestPath;
	public GameObject mainQuestPrefab;
	public MainQuestViewer() {
	}
	void Start ()
	{
		// Creates the quest prefab as a child, so its Start runs questPath matching.
		GameObject obj = Instantiate(mainQuestPrefab) as GameObject;
		obj.transform.parent = transform;
	}
}
