/*
 * Plays a flipbook on a single quad by swapping its UVs at a fixed interval. Awake first builds
 * the frame table with InitUvs, which walks the grid of each material's texture in turn. It then
 * builds the quad, and SetUV gives the quad each frame's UVs and material from that table.
 * LateUpdate advances the frame, and SetColor or the tween component rewrites the vertex colours.
 */
using UnityEngine;

public class SpriteSheet : MonoBehaviour {

	public Material[] materials;
	/// <summary>
	/// This is the pixel size of one frame in the texture, and it is also used as the quad's width
	/// and height in local units.
	/// </summary>
	public Vector2 size;
	/// <summary>
	/// Pivot offset subtracted from every quad corner.
	/// </summary>
	public Vector2 center;
	public Color color = Color.white;
	public int num;
	public float interval;

	private MeshRenderer m_renderer;
	private MeshFilter filter;
	private Mesh mesh;

	private float currentTime;
	private int currentIndex;

	private Rect[] uvs;
	private int[] matNos;

	private Material currMat;

	void Awake () {
		m_renderer = gameObject.GetComponent<MeshRenderer>();
		if( m_renderer == null )
		{
			m_renderer = gameObject.AddComponent<MeshRenderer>();
		}
		filter = gameObject.GetComponent<MeshFilter>();
		if( filter == null )
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}

		// Must come before InitMesh, whose SetUV(0) reads uvs and matNos.
		InitUvs();
		mesh = new Mesh();
		InitMesh();
		filter.mesh = mesh;
		m_renderer.castShadows = false;
		m_renderer.receiveShadows = false;
		currentTime = 0.0f;
		currentIndex = 0;
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void LateUpdate () {
		currentTime += Time.deltaTime;
		if( currentTime >= interval )
		{
			// Subtracting keeps the overshoot, and at most one frame advances per call even after
			// a long pause.
			currentTime -= interval;
			currentIndex += 1;
			currentIndex %= num;
			SetUV( currentIndex );
		}
	}

	/// <summary>
	/// UVを指定する
	/// </summary>
	/// <param name="index"></param>
	void SetUV( int index ){
		Rect uv_rect = uvs[ index ];
		mesh.uv = new Vector2[] { 
			new Vector3( uv_rect.xMin, uv_rect.yMax ), 
			new Vector3( uv_rect.xMax, uv_rect.yMax ), 
			new Vector3( uv_rect.xMin, uv_rect.yMin ), 
			new Vector3( uv_rect.xMax, uv_rect.yMin ), 	
		};
		// The renderer is touched only when this frame's material differs from the last one set.
		if( currMat != materials[ matNos[ index ] ] ){
			m_renderer.sharedMaterial = materials[ matNos[ index ] ];
			currMat = materials[ matNos[ index ] ];
		}
	}

	/// <summary>
	/// メッシュを初期化する
	/// </summary>
	void InitMesh(){
		mesh.vertices = new Vector3[] { 
			new Vector3( -center.x, -center.y, 0.0f), 
			new Vector3( size.x - center.x, -center.y, 0.0f), 
			new Vector3( -center.x, size.y - center.y, 0.0f), 
			new Vector3( size.x - center.x, size.y - center.y, 0.0f),
		};
		SetUV( 0 );
		// Two triangles over corners bottom-left 0, bottom-right 1, top-left 2 and top-right 3.
		mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
		mesh.colors = new Color[] { color, color, color, color };
		mesh.Optimize();
	}

	/// <summary>
	/// UVの情報を初期化する
	/// </summary>
	void InitUvs(){
		uvs = new Rect[ num ];
		matNos = new int[ num ];

		int currentMatNo = 0;
		int fixerNo = 0;
		for( int i = 0;i < num;i ++ )
		{
			float textureWidth = materials[ currentMatNo ].mainTexture.width;
			float textureHeight = materials[ currentMatNo ].mainTexture.height;
			int splitWidth = ( int )( textureWidth / size.x);
			int splitHeight = ( int )( textureHeight / size.y );
			// fixerNo is the first frame index of the current material, so each sheet's cells
			// restart at 0.
			int xNo = ( i - fixerNo ) % splitWidth;
			int yNo = ( i - fixerNo  ) / splitWidth;
			float uvXMin = xNo * size.x / textureWidth;
			float uvYMax = ( textureHeight - yNo * size.y ) / textureHeight;
			float uvXMax = ( xNo + 1) * size.x / textureWidth;
			float uvYMin = ( textureHeight - ( yNo + 1 ) * size.y ) / textureHeight;
			// The height is negative, so yMin reads back the top edge; e.g. a 256 pixel texture
			// with 64 pixel frames gives frame 5 an x range of 0.25 to 0.5 and a y range of 0.75
			// down to 0.5.
			uvs[ i ] = new Rect( uvXMin, uvYMax, uvXMax - uvXMin, uvYMin - uvYMax );
			matNos[ i ] = currentMatNo;
			// After the last cell, e.g. frame 15 of a 4 by 4 grid, the next frame starts the next
			// material at cell 0.
			if( xNo + 1 == splitWidth && yNo + 1 == splitHeight )
			{
				currentMatNo += 1;
				fixerNo = i + 1;
			}
		}
	}

	public void SetColor( Color col )
	{
		color = col;
		mesh.colors = new Color[] { color, color, color, color };
		mesh.Optimize();
	}
	public void BeginTweenColor( Color st, Color end, float duration )
	{
		SpriteSheetTweenColor cmp = gameObject.GetComponent<SpriteSheetTweenColor>();
		if( cmp == null )
		{
			cmp = gameObject.AddComponent<SpriteSheetTweenColor>();
		}
		cmp.Begin( st, end, duration, this );
	}
}
