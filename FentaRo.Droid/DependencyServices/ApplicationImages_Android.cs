using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using FentaRo.Droid.DependencyServices;
using JalbeNex;
using JalbeNex.Interfaces;
using JalbeNex.Helpers;
using JalbeNex.Resources;

using RestSharp;

[assembly: Xamarin.Forms.Dependency (typeof (ApplicationImages_Android))]

namespace FentaRo.Droid.DependencyServices
{
	public class ApplicationImages_Android : IApplicationImages
	{

		public async Task<bool> SaveLocalImage_WindowsPhone(string ImageUri, string ImageName, string ImageExtension = ".jpg")
		{
			return true;
		}

		/// <summary>
		/// Saves the image under the app's personal folder; returns false on any failure, including
		/// a failed download or write.
		/// </summary>
		public bool SaveLocalImage (string ImageUri, string ImageName, string ImageExtension = ".jpg")
		{
			//Save the file on Android the normal way
			try 
			{
				var folder = Environment.GetFolderPath (Environment.SpecialFolder.Personal);

				string imageFullName = "";

				// Names already containing ".jpg" are kept as they are; any other name gets
				// ImageExtension appended, so "icon" becomes "icon.jpg".
				if (!ImageName.Contains (".jpg"))
				{
					imageFullName = ImageName + ImageExtension;
				}
				else
				{
					imageFullName = ImageName;
				}

				var filename = Path.Combine (folder, imageFullName);

				// ImageUri is resolved relative to the portal base URL, not used as an absolute
				// address.
				var client = new RestClient (ServiceUris.PortalURL);
				var request = new RestRequest (ImageUri, Method.GET);
				request.AddHeader ("Accept", "image/jpeg");

				var bytes = client.DownloadData (request);

				File.WriteAllBytes (filename, bytes);
				return true;
			} 
			catch(System.Exception Ex) // If the save operation failed for whatever reason
			{
				return false;
			}
		}
			
		public async Task<bool> DeleteLocalImage_WindowsPhone(string ImageName)
		{
			return true;
		}

		public bool DeleteLocalImage (string ImageName)
		{
			//Delete the file on Android the normal way
			try 
			{
				var folder = Environment.GetFolderPath (Environment.SpecialFolder.Personal);

				string imageFullName = ImageName;
				
				var filename = Path.Combine (folder, imageFullName);
				File.Delete(filename);

			} 
			catch(System.Exception Ex) // If the delete operation failed for whatever reason
			{
				return false;
			}

			return true;
		}

		public async Task<byte[]> GetLocalImage_WindowsPhone(string ImageName)
		{
			byte[] tempbyte = new byte[1];
			return tempbyte;
		}

		/// <summary>
		/// A missing file yields a one-byte array rather than null, so callers must check the
		/// length; other IO errors are not caught here.
		/// </summary>
		public byte[] GetLocalImage (string ImageName)
		{
			//Get the file on Android the normal way
			try 
			{
				var folder = Environment.GetFolderPath (Environment.SpecialFolder.Personal);

				string imageFullName = ImageName;

				var filename = Path.Combine (folder, imageFullName);

				byte[] bytes = File.ReadAllBytes(filename);

				return bytes;

			} 
			catch(System.IO.FileNotFoundException Ex) // If the file could not be found
			{
				byte[] tempbyte = new byte[1];
				return tempbyte;
			}
		}

		public async Task<bool> DeleteAllLocalImages_WindowsPhone()
		{
			return true;
		}

		/// <summary>
		/// Clears cached images but keeps the SQLite database file and the image named by the
		/// PortraitID setting.
		/// </summary>
		public void DeleteAllLocalImages ()
		{
			//Delete the files on Android the normal way
			try 
			{
				var folder = Environment.GetFolderPath (Environment.SpecialFolder.Personal);

				DirectoryInfo dirInfo = new DirectoryInfo(folder);
				List<FileInfo> files = dirInfo.EnumerateFiles().ToList();

				string tDefPortraitID = App.SQLiteDatabase.GetApplicationSetting ("PortraitID").Description;

				foreach (FileInfo file in files)
				{
					// Any file not matching these two names is deleted, not only images.
					if (file.Name != "norreza.db3" && file.Name != tDefPortraitID)
					{
						DeleteLocalImage (file.Name);
					}
				}
				
			}
			catch(System.Exception Ex) // If the delete operation failed for whatever reason
			{}
		}
	}
}
