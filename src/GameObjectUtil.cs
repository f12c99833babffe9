using UnityEngine;

public static class GameObjectUtil
{
	/// <summary>Edge of the square, in UI units, a shop thumbnail must fit.</summary>
	const float ThumbnailSize = 160f;

	/// <summary>
	/// Shrinks a pixel-perfect thumbnail, keeping its aspect, until its longer side fits the cell;
	/// smaller ones stay as they are.
	/// </summary>
	public static void FixThumbnailAtlasScale( Transform t )
	{
		Vector3 s = t.localScale;
		float longer = System.Math.Max( s.x, s.y );
		if( longer <= ThumbnailSize ) return;
		float k = ThumbnailSize / longer;
		t.localScale = new Vector3( s.x * k, s.y * k, s.z );
	}
}
