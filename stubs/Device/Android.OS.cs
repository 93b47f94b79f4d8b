// Part of the stand-in device: Android.OS (Bundle, the parcelable mark, the external storage).
using System.IO;

namespace Android.OS
{
    /// <summary>
    /// Saved state; the device never saves or restores any, so activities get null.
    /// </summary>
    public class Bundle
    {
    }

    public interface IParcelable
    {
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        /// <summary>
        /// The device's shared storage is the folder "sdcard" in the user's home folder.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            string home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            return new Java.IO.File(Path.Combine(home, "sdcard", type));
        }
    }
}

namespace Android.Runtime
{
    [System.AttributeUsage(System.AttributeTargets.Parameter | System.AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : System.Attribute
    {
    }
}
