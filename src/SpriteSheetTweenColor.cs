/*
 * Blends a SpriteSheet's colour from start to end over a duration, pushing each step through
 * SetColor; at the duration it sets the end colour and disables itself until Begin restarts.
 */
using UnityEngine;

public class SpriteSheetTweenColor : MonoBehaviour {
	private Color stColor, endColor;
	private float duration, currentTime;
	private SpriteSheet sheet;

	public void Begin( Color st, Color end, float d, SpriteSheet ss )
	{
		stColor = st;
		endColor = end;
		duration = d;
		sheet = ss;
		currentTime = 0.0f;
		enabled = true;
	}
	/// <summary>
	/// 色を変える
	/// </summary>
	void Update()
	{
		currentTime += Time.deltaTime;
		if( currentTime >= duration )
		{
			sheet.SetColor( endColor );
			enabled = false;
			return;
		}
		Color col = Color.Lerp( stColor, endColor, currentTime / duration );
		sheet.SetColor( col );
	}
}
