/*
 * Supplies SQLite connections on Android through the Xamarin.Forms dependency service, seeding the
 * personal folder with a bundled raw-resource database on first use. GetConnection builds the file
 * path, copies the resource only when no file exists there, and then opens a new connection on
 * each call. ReadWriteStream does the copy and closes both streams.
 */
using System;
using SQLite.Net;
using SQLite;
using JalbeNex.Interfaces;
using SQLite.Net.Platform.XamarinAndroid;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(FentaRo.Droid.SQLiteDB.SQLite_Android))]

namespace FentaRo.Droid.SQLiteDB
{
    public class SQLite_Android : ISQLite
    {
        object locker = new object();

        public SQLite_Android()
        {
        }

        public SQLiteConnection GetConnection()
        {
            var sqliteFilename = "norreza.db3";

            string folder_path  = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var path = Path.Combine(folder_path, sqliteFilename);
            Console.WriteLine(path);
            // An existing file is kept as is, so later data stays and the resource is not copied
            // over it.
            if (!File.Exists(path))
            {
                Stream readStream = Xamarin.Forms.Forms.Context.Resources.OpenRawResource(Resource.Raw.norreza);
                FileStream writeStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
                ReadWriteStream(readStream, writeStream);
            }
            var platform = new SQLitePlatformAndroid();
            var conn = new SQLite.Net.SQLiteConnection(platform, path);
            return conn;
        }

        private void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            lock (locker)
            {
                // Copies in 256-byte chunks until Read returns 0 at end of stream.
                int Length = 256;
                Byte[] buffer = new Byte[Length];
                int bytesRead = readStream.Read(buffer, 0, Length);
                while (bytesRead > 0)
                {
                    writeStream.Write(buffer, 0, bytesRead);
                    bytesRead = readStream.Read(buffer, 0, Length);
                }
                readStream.Close();
                writeStream.Close();
            }
        }
    }
}
