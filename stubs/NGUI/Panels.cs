// Stand-in for the NGUI UI kit's panels and input (UIPanel, UIDraggablePanel, UICamera, UIButtonMessage): plain components; a tap is UIButtonMessage.OnClick().
using UnityEngine;
using UnityHost;

public class UIPanel : MonoBehaviour {
	public Vector4 clipRange;
}

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour {
	public delegate void OnDragFinished();
	public OnDragFinished onDragFinished;

	/// <summary>Shifts the panel by the delta and its clip range by minus it, so the view keeps its place on screen.</summary>
	public void MoveRelative(Vector3 relative) {
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(p.x + relative.x, p.y + relative.y, p.z + relative.z);
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) {
			Vector4 c = panel.clipRange;
			panel.clipRange = new Vector4(c.x - relative.x, c.y - relative.y, c.z, c.w);
		}
	}
}

public class UICamera : MonoBehaviour {
	/// <summary>False drops every tap; Engine.Reset sets it back to true.</summary>
	public static bool allowInput = true;
}

public class UIButtonMessage : MonoBehaviour {
	public GameObject target;
	public string functionName;

	/// <summary>A tap: calls functionName on target (or this object) with this object, when input is allowed, this button is enabled and active, and the UICamera above it (if any) is enabled.</summary>
	public void OnClick() {
		if (!UICamera.allowInput || !enabled || !gameObject.activeInHierarchy || string.IsNullOrEmpty(functionName)) return;
		for (Transform t = transform; t != null; t = t.parent) if (t.GetComponent<UICamera>() is UICamera c && !c.enabled) return;
		Engine.SendMessage(target != null ? target : gameObject, functionName, gameObject);
	}
}
