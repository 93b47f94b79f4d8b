using Android.Graphics;

namespace FentaRo.Droid
{
	/// <summary>
	/// The picture CameraActivity is working on. Static, so it outlasts the activity: the file a
	/// capture is written to and its folder, the chosen picture's path and name, and the resized
	/// bitmap shown again when the activity is created anew.
	/// </summary>
	public static class AppImage
	{
		public static Java.IO.File _file;
		public static Java.IO.File _dir;
		public static string path;
		public static string name;
		public static Bitmap bitmap;
	}
}
