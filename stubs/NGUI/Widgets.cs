// Stand-in for the NGUI UI kit's widgets (UIWidget, UISprite, UISysFontLabel, UIAtlas, UIImageButton, UISlider): plain components holding their state.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	/// <summary>Set by MarkAsChanged: the drawn state awaits a refresh (no renderer does it here).</summary>
	public bool changed { get; internal set; }
	/// <summary>Forces a refresh of the widget's drawn state.</summary>
	public void MarkAsChanged() { changed = true; }
}

public class UISprite : UIWidget {
	public string spriteName;
	public UIAtlas atlas;
	/// <summary>Sizes the widget to its sprite; the stand-in atlas holds no sprite sizes, so only a refresh.</summary>
	public void MakePixelPerfect() { MarkAsChanged(); }
}

/// <summary>A label drawn with a system font ("" = the default font).</summary>
public class UISysFontLabel : UIWidget {
	public string Text = "";
	public string FontName = "";
}

public class UIAtlas : MonoBehaviour { }

public class UIImageButton : MonoBehaviour {
	public string normalSprite;
}

public class UISlider : MonoBehaviour {
	/// <summary>0..1.</summary>
	public float sliderValue;
}
