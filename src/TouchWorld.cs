using UnityEngine;

/// <summary>
/// Touch handling of the town map; screens over the town turn it off while they are up.
/// </summary>
public class TouchWorld : MonoBehaviour
{
	/// <summary>Null while no town is loaded.</summary>
	public static TouchWorld SharedInstance { private set; get; }
	public bool IsTouchEnabled { set; get; }

	void Awake() {
		SharedInstance = this;
		IsTouchEnabled = true;
	}

	void OnDestroy() {
		if( SharedInstance == this ) SharedInstance = null;
	}
}
