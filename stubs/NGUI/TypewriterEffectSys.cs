// Stand-in for the NGUI add-on TypewriterEffectSys: reveals text over frames into the UISysFontLabel beside it.
using UnityEngine;

public class TypewriterEffectSys : MonoBehaviour {
	const int charsPerSecond = 30;
	string full = "";
	float shown;
	bool playing;

	public bool isPlaying { get { return playing; } }

	/// <summary>Clears the label and starts revealing text.</summary>
	public void SetText(string text) {
		full = text ?? "";
		shown = 0f;
		playing = true;
		Label().Text = "";
	}
	/// <summary>Shows the whole text at once; harmless when done.</summary>
	public void EndText() {
		if (!playing) return;
		playing = false;
		Label().Text = full;
	}
	void Update() {
		if (!playing) return;
		shown += charsPerSecond * Time.deltaTime;
		int n = System.Math.Min((int)shown, full.Length);
		Label().Text = full.Substring(0, n);
		if (n >= full.Length) playing = false;
	}
	UISysFontLabel Label() { return GetComponent<UISysFontLabel>(); }
}
