/*
 * Sends a file path to a static Java method through a plugin object that is created on first use.
 */
using UnityEngine;

public static class PhotoAlbumPlugin {
    private static AndroidJavaObject _obj;
    private static AndroidJavaObject obj {
        get {
            if( _obj == null ) {
                _obj = new AndroidJavaObject( "jp.co.meldavel.photoalbumplugin.PhotoAlbumPlugin" );
            }
            return _obj;
        }
    }

    public static void SaveFromPath( string path ) {
    	// CallStatic on an instance reaches the static method of that object's class.
    	obj.CallStatic( "SaveFromPath", path );
    }
}
