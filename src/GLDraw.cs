/*
 * Draws lines in immediate mode with Unity's GL API. Both draw methods first make sure a shared
 * alpha-blended vertex-color material exists. They then bind its first pass and emit line vertices
 * in a single color between GL.Begin and GL.End.
 */
using UnityEngine;
using System.Collections.Generic;
using Color = UnityEngine.Color;

public static class GLDraw {
	private static Material lineMaterial;

	static void CreateLineMaterial() {
		// Unity's bool conversion also treats a destroyed material as missing, so the material is
		// rebuilt in that case.
		if( !lineMaterial ) {
			// Unity has a built-in shader that is useful for drawing
			// simple colored things.
			lineMaterial = new Material( "Shader \"Lines/Colored Blended\" {" +
			                            "SubShader { Pass { " +
			                            "    Blend SrcAlpha OneMinusSrcAlpha " +
			                            "    ZWrite Off Cull Off Fog { Mode Off } " +
			                            "    BindChannels {" +
			                            "      Bind \"vertex\", vertex Bind \"color\", color }" +
			                            "} } }" );
			// HideAndDontSave keeps the material and its shader out of the hierarchy and out of
			// saved scenes.
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}
	
	public static void DrawLine( Vector3 v0, Vector3 v1, Color color ) {
		CreateLineMaterial();
		// The pass must be bound before GL.Begin, or the vertices are drawn with whatever material
		// was active last.
		lineMaterial.SetPass( 0 );
		
		GL.Begin( GL.LINES );
		GL.Color( color );
		GL.Vertex3( v0.x, v0.y, v0.z );
		GL.Vertex3( v1.x, v1.y, v1.z );
		GL.End();
	}

	public static void DrawLines( List< Vector3 > lines, Color color ) {
		CreateLineMaterial();
		lineMaterial.SetPass( 0 );

		GL.Begin( GL.LINES );
		GL.Color( color );
		// GL.LINES pairs the vertices in order, so the points a, b, c, d draw a to b and c to d,
		// but not b to c.
		foreach( Vector3 v in lines ) {
			GL.Vertex3( v.x, v.y, v.z );
		}
		GL.End();
	}
}
