using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using Android.Net;
using Android.App;
using Android.OS;
using Android.Provider;
using Android.Graphics;
using System.Linq.Expressions;

using LocationManager = Android.Locations.LocationManager;




namespace FentaRo.Droid.Helpers
{
	public static class BitmapHelpers
	{
		/// <summary>
		/// Doubles the sample size while both half-dimensions still exceed the request; e.g. a
		/// 4000x3000 image for 500x500 gives 4.
		/// </summary>
		public static int CalculateInSampleSize (BitmapFactory.Options options, int reqWidth, int reqHeight) {
			// Raw height and width of image
			float height = options.OutHeight;
			float width = options.OutWidth;
			double inSampleSize = 1D;

			if (height > reqHeight || width > reqWidth) {
				int halfHeight = (int) (height / 2);
				int halfWidth = (int) (width / 2);

				// Calculate a inSampleSize that is a power of 2 - the decoder will use a value that is a power of two anyway.
				while ((halfHeight / inSampleSize) > reqHeight && (halfWidth / inSampleSize) > reqWidth) {
					inSampleSize *= 2;
				}
			}

			return (int) inSampleSize;
		}

		public static async Task<Bitmap> LoadScaledDownBitmapForDisplayAsync (byte[] res, BitmapFactory.Options options, int reqWidth, int reqHeight) {
			// Calculate inSampleSize
			options.InSampleSize = CalculateInSampleSize (options, reqWidth, reqHeight);

			// Decode bitmap with inSampleSize set
			options.InJustDecodeBounds = false;
			// The caller must already have filled OutWidth and OutHeight through a bounds-only
			// decode, e.g. GetBitmapOptionsOfImage.
			return await BitmapFactory.DecodeByteArrayAsync (res, 0, res.Length, options);
		}

		public static Bitmap LoadAndResizeBitmap(this string fileName, int width, int height)
		{
			// First we get the the dimensions of the file on disk
			BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
			BitmapFactory.DecodeFile(fileName, options);

			// Next we calculate the ratio that we need to resize the image by
			// in order to fit the requested dimensions.
			int outHeight = options.OutHeight;
			int outWidth = options.OutWidth;
			int inSampleSize = 1;

			if (outHeight > height || outWidth > width)
			{
				// The ratio is taken from the shorter side; integer division can yield 0 when that
				// side is below the request, and the decoder treats that as 1.
				inSampleSize = outWidth > outHeight
					? outHeight / height
					: outWidth / width;
			}

			// Now we will load the image and have BitmapFactory resize it for us.
			options.InSampleSize = inSampleSize;
			options.InJustDecodeBounds = false;
			Bitmap resizedBitmap = BitmapFactory.DecodeFile(fileName, options);

			return resizedBitmap;
		}

		/// <summary>
		/// Reads only the dimensions; the returned options still have InJustDecodeBounds set to
		/// true.
		/// </summary>
		public static async Task<BitmapFactory.Options> GetBitmapOptionsOfImage (byte[] imagearray)
		{
			// raw height and width of image
			BitmapFactory.Options options = new BitmapFactory.Options () { InJustDecodeBounds = true };

			// The result will be null because InJustDecodeBounds == true.
			Bitmap result = await BitmapFactory.DecodeByteArrayAsync(imagearray, 0, imagearray.Length, options);

			int height = options.OutHeight;
			int width = options.OutWidth;

			return options;
		}
	}
}
