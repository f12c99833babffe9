/*
 * Draws a full-screen quad and animates its vertex alpha to fade the view in or out. Awake builds
 * the mesh and material, publishes the component as SharedInstance and starts in Mode.In with the
 * renderer hidden. In and Out reset the timer, cancel any running fade and start Exec. Exec calls
 * SetColor once per frame and then invokes the caller's callback.
 */
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( MeshRenderer ) )]
[RequireComponent( typeof( MeshFilter ) )]
public class Fade : MonoBehaviour {
	public Color	color;
	public Texture2D tex;
	public static Fade				SharedInstance		{ private set; get; }
	public enum		Mode{
		None,
		In,
		Out
	};

	private MeshRenderer	m_renderer;
	private float			duration;
	private float			currentTime;
	private Mode			mode;
	private Mesh 			mesh;

	void Awake () {
		color = new Color(0f, 0f, 0f, 0f);
		Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
		m.mainTexture = tex;
		mesh = new Mesh();
		// The four corners span -1 to 1, and the localScale set in Awake stretches them to screen
		// size.
		mesh.vertices = new Vector3[] {
			new Vector3(-1.0f, -1.0f, 1f),
			new Vector3( 1.0f, -1.0f, 1f),
			new Vector3(-1.0f,  1.0f, 1f),
			new Vector3( 1.0f,  1.0f, 1f),
		};
		mesh.triangles = new int[] {
			0, 1, 2,
			2, 1, 3
		};
		mesh.uv = new Vector2[] {
			new Vector2(0f, 0f),
			new Vector2(0f, 0f),
			new Vector2(0f, 0f),
			new Vector2(0f, 0f)
		};
		mesh.colors32 = new Color32[]{
			color,
			color,
			color,
			color
		};

		GetComponent< MeshFilter > ().mesh	=	mesh;

		MeshRenderer	r	=	GetComponent< MeshRenderer >();
		r.sharedMaterial	=	m;
		r.castShadows 		= 	false; 
		r.receiveShadows 	= 	false;
		// The quad stays hidden until Exec enables it.
		r.enabled			= 	false;

		SharedInstance		=	this;

		gameObject.transform.localScale = new Vector3(Screen.width, Screen.height, -800f);

		// A fresh instance already counts as faded in, so a first call to In only fires its
		// callback.
		mode = Mode.In;
	}

	void OnDestroy() {
		SharedInstance		=	null;
	}
	
	public void In( float _duration, System.Action didEnd = null ) {
		// Asking for the mode that is already set skips the animation and reports completion at
		// once.
		if( mode == Mode.In ) {
			if( didEnd != null ) {
				didEnd();
			}
			return;
		}

		currentTime			=	0f;
		duration			=	_duration;
		mode				=	Mode.In;

		// This keeps two Exec loops from writing the alpha at the same time; the stopped fade's
		// callback is never called.
		StopAllCoroutines();
		StartCoroutine( Exec( didEnd ) );
	}

	public void Out( float _duration, System.Action didEnd = null ) {
		if( mode == Mode.Out ) {
			if( didEnd != null ) {
				didEnd();
			}
			return;
		}

		currentTime			=	0f;
		duration			=	_duration;
		mode				=	Mode.Out;

		StopAllCoroutines();
		StartCoroutine( Exec( didEnd ) );
	}

	private void	SetColor( float delta ) {
		// delta runs from 0 to 1. Out raises alpha with it and In lowers it. Example: Out over 2 s
		// at 0.5 s gives alpha 0.25.
		color.a				=	( mode == Mode.In ? 1f - delta : delta );
		mesh.colors32 = new Color32[]{color, color, color, color};
	}

	private IEnumerator	Exec( System.Action didEnd ) {
		renderer.enabled	=	true;
		
		// A duration of zero or less skips the loop and goes straight to the end state.
		if( duration > 0f ) {
			while( currentTime < duration ) {
				SetColor( currentTime / duration );
				yield return 0;
				currentTime	+=	Time.deltaTime;
			}
		}

		// The loop stops before delta reaches 1, so this sets the exact end alpha: 0 after In, 1
		// after Out.
		SetColor(1f);

		if( didEnd != null ) {
			didEnd();
		}

		// Only a fully cleared overlay is hidden; after Out the quad stays drawn.
		if( color.a <= 0f ) {
			renderer.enabled	=	false;
		}
	}
}
