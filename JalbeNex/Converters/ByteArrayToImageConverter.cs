/*
 * Turns a bound image name into an ImageSource by asking the platform's IApplicationImages service
 * for the image bytes. iOS and Android fetch the bytes at once, while other platforms fetch them
 * on a background task that the stream factory awaits.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;
using System.IO;

using Xamarin.Forms;
using JalbeNex.Interfaces;

namespace JalbeNex.Converters
{
	public class ByteArrayToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The bound value must be a string name, because any other type throws on this cast.
			var ImageName = (string)value;

			if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
			{
				byte[] imageAsBytes = DependencyService.Get<IApplicationImages>().GetLocalImage(ImageName);
				return ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
			}
			else
			{
				var imageAsBytes = new byte[] {};
				// The image's stream waits for the bytes this task reads.
				var loading = Task.Run(async () => imageAsBytes = await DependencyService.Get<IApplicationImages>().GetLocalImage_WindowsPhone(ImageName));
				return ImageSource.FromStream(async cancellationToken => (Stream)new MemoryStream(await loading));
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only one-way binding is supported, so converting back always yields null.
			return null;
		}
	}
}
