// Stand-in for the photo album Java plugin (jp.co.meldavel.photoalbumplugin): copies the file into a pictures folder.
using System.IO;
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.photoalbumplugin.PhotoAlbumPlugin")]
	public class PhotoAlbumPlugin
	{
		/// <summary>The device's pictures folder, created when needed.</summary>
		public static string PicturesFolder = Path.Combine(Path.GetTempPath(), "talrora-pictures");

		public static void SaveFromPath(string path) {
			Directory.CreateDirectory(PicturesFolder);
			File.Copy(path, Path.Combine(PicturesFolder, Path.GetFileName(path)), true);
		}
	}
}
