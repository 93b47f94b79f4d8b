/*
 * Dependency service that opens the camera screen by starting CameraActivity from the current
 * Forms context. Its static ImagePath property is shared by every user of the class, and
 * ReturnData hands back its argument unchanged.
 */
using Xamarin.Forms;

using Android.Content;
using Android.App;
using Android.OS;
using Android.Net;
using Android.Provider;
using Android.Graphics;

using JalbeNex.Interfaces;
using JalbeNex.Models;
using JalbeNex.Helpers;

[assembly: Xamarin.Forms.Dependency (typeof (FentaRo.Droid.DependencyServices.MediaCamera))]

namespace FentaRo.Droid.DependencyServices
{
    public class MediaCamera : IMediaCamera
    {
		public static string ImagePath { get; set; }

        public void GetCameraImage()
        {
			Xamarin.Forms.Forms.Context.StartActivity(new Intent(Xamarin.Forms.Forms.Context.ApplicationContext, typeof(CameraActivity)));
        }

        public static string ReturnData(string imagePath)
        {
            return imagePath;
        }
    }
}
