/*
 * Shares text or an image through the LINE app by opening its URL schemes, after checking with
 * SysDevice.CanOpenURL that the app can take them.
 */
using UnityEngine;
using System.Text;

public static class Line 
{
	public static void SendText( string text )
	{
		if( SysDevice.CanOpenURL( "line://msg/text/" ) )
		{
			Application.OpenURL( "line://msg/text/" + EscapeURL( text ) );
		}
		else
		{
			// Without the app, text falls back to a web share page, while images are not sent at
			// all.
			Application.OpenURL( "http://line.naver.jp/R/msg/text/?" + EscapeURL( text ) );
		}
	}

	public static void SendImage( string path )
	{
		if( !SysDevice.CanOpenURL( "line://msg/image/" ) )
		{
			return;
		}
		Application.OpenURL( "line://msg/image/" + path );
	}

	/// <summary>
	/// Percent-encodes each UTF-8 byte except digits, letters, '-', '.' and '_' in lowercase hex;
	/// e.g. a space becomes %20 and 'é' becomes %c3%a9.
	/// </summary>
	private static string EscapeURL(string str)
	{
		StringBuilder sb = new StringBuilder();
		byte[] buf = System.Text.Encoding.UTF8.GetBytes( str );
		
		foreach( byte b in buf ){ 
			if( ( b >= 0x30 && b <= 0x39 ) //0-9
			   || ( b >= 0x41 && b <= 0x5a ) //A-Z
			   || ( b >= 0x61 && b <= 0x7a ) //a-z
			   || ( b == 0x2d ) || ( b == 0x2e ) || ( b == 0x5f ) //[-._]
			   ) {
				sb.Append( ( char )b );
			} else {
				sb.Append("%"+b.ToString("x2"));
			}
		}
		return sb.ToString();
	}
}
