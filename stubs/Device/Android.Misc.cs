// Part of the stand-in device: Android.Net.Uri, Android.Provider (Settings, MediaStore),
// Android.Database.ICursor and the framework's own layout ids (Android.Resource).
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Net
{
    public class Uri : IParcelable
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            // The path goes in unencoded, so a space stays a space in ToString. Android's FromFile
            // percent-encodes it, giving %20.
            return new Uri("file://" + file.AbsolutePath);
        }

        public string Scheme
        {
            get
            {
                int colon = text.IndexOf(':');
                return colon > 0 ? text.Substring(0, colon) : null;
            }
        }

        public string Path
        {
            get
            {
                System.Uri parsed;
                return System.Uri.TryCreate(text, UriKind.Absolute, out parsed) ? System.Uri.UnescapeDataString(parsed.AbsolutePath) : text;
            }
        }

        public override string ToString()
        {
            return text;
        }

        public override bool Equals(object obj)
        {
            return obj is Uri other && other.text == text;
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static class InterfaceConsts
                {
                    public const string Data = "_data";
                }
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int GetColumnIndexOrThrow(string columnName);

        bool MoveToFirst();

        string GetString(int columnIndex);
    }

    /// <summary>
    /// Rows of named string columns, as the device's media store answers a query.
    /// </summary>
    sealed class RowsCursor : ICursor
    {
        readonly string[] columns;
        readonly List<string[]> rows;
        int position = -1;

        internal RowsCursor(string[] columns, List<string[]> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = Array.IndexOf(columns, columnName);
            if (index < 0)
            {
                throw new ArgumentException("column '" + columnName + "' does not exist");
            }
            return index;
        }

        public bool MoveToFirst()
        {
            position = 0;
            return rows.Count > 0;
        }

        public string GetString(int columnIndex)
        {
            if (position < 0 || position >= rows.Count)
            {
                throw new InvalidOperationException("Index " + position + " requested, with a size of " + rows.Count);
            }
            return rows[position][columnIndex];
        }

        public void Dispose()
        {
        }
    }
}

namespace Android
{
    /// <summary>
    /// The framework's own resources the app names.
    /// </summary>
    public sealed class Resource
    {
        public sealed class Layout
        {
            public const int SimpleSpinnerDropDownItem = 0x01090009;
            public const int SimpleDropDownItem1Line = 0x0109000a;
        }
    }
}
