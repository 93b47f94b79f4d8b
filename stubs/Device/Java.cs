// Part of the stand-in device: Java.IO.File over the machine's files and Java.Util.Locale from
// the device's language setting.
using System.IO;

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            Path = path;
        }

        public File(File parent, string child)
        {
            Path = System.IO.Path.Combine(parent.Path, child);
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Name => System.IO.Path.GetFileName(Path);

        public bool Exists()
        {
            return System.IO.File.Exists(Path) || Directory.Exists(Path);
        }

        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            Directory.CreateDirectory(Path);
            return true;
        }

        public override string ToString()
        {
            return Path;
        }
    }
}

namespace Java.Util
{
    public class Locale
    {
        readonly string tag;

        Locale(string tag)
        {
            this.tag = tag;
        }

        /// <summary>
        /// The device's language, as Handset.Language sets it (e.g. "en_US").
        /// </summary>
        public static Locale Default => new Locale(Handheld.Handset.Language);

        public override string ToString()
        {
            return tag;
        }
    }
}
