/*
 * Exercises the Android photo screen reached from the main page's camera toolbar item. The tests
 * cover opening it as guest and as signed-in user, taking or picking a picture, uploading it to
 * the test portal, and keeping it in the database offline. The screen's picture lives in the
 * static AppImage.path and AppImage.name, which the tests reset before each start and read to see
 * what the screen holds. Test pictures sit beside this source file and are found through TestFile.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.Widget;
using Connectivity.Plugin;
using FentaRo.Droid;
using Handheld;
using JalbeNex.Pages;
using JalbeNex.Resources;
using Xunit;

namespace Tests
{
    public class CameraTests
    {
        /// <summary>
        /// CallerFilePath fills here with this source file's path at compile time, so the pictures
        /// are found next to it whatever the working directory.
        /// </summary>
        static string TestFile(string name, [CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(here), name);
        }

        /// <summary>
        /// Eleni signs in on a fresh start and taps the camera item of the main page.
        /// </summary>
        static void OpenCamera()
        {
            TestApp.Start();
            // The picture a camera screen worked on is kept in static fields: a new process
            // starts without one.
            Handset.OnMain(() => AppImage.path = null);
            TestApp.SignIn();
            Handset.TapToolbarItem("camera.png");
            Assert.IsType<CameraActivity>(Handset.TopActivity);
        }

        static void Pick(string path)
        {
            // Clicks the choose button, then hands the file at path back as the picked image.
            Handset.Click("ChoosePictureButton");
            Handset.PickImage(path);
        }

        static int ShownWidth()
        {
            // Pixel width of the bitmap the image view shows; it tells the two test pictures
            // apart.
            return ((Android.Graphics.Drawables.BitmapDrawable)Handset.View<ImageView>("imageView1").Drawable).Bitmap.Width;
        }

        static void Upload(string title, string description)
        {
            // Both inputs are filled before the click, so each upload carries the given title and
            // description.
            Handset.TypeText("TitleInput", title);
            Handset.TypeText("DescriptionInput", description);
            Handset.Click("UploadDataButton");
        }

        static void Answer(string title, string button)
        {
            // The title is checked before pressing, so a missing or different dialog fails here; a
            // null Dialog gives a null title.
            Assert.Equal(title, Handset.Dialog?.Title);
            Handset.Press(button);
        }

        [Fact]
        public void TheCameraItemOpensTheCameraScreenForASignedInUser()
        {
            TestApp.Start();
            Handset.TapToolbarItem("camera.png");
            // A guest is refused with the anonymous-user alert and stays on the main page.
            Answer(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertOK);
            Assert.IsType<MainPage>(Handset.Page);

            OpenCamera();
            Assert.Equal(AppResources.UploadPhotoText, Handset.View<TextView>("textView1").Text);
            Assert.Equal(AppResources.TakePictureButtonText, Handset.View<Button>("TakePictureButton").Text);
            Assert.Equal(AppResources.ChoosePictureButtonText, Handset.View<Button>("ChoosePictureButton").Text);
            Assert.Equal(AppResources.EditTextPictureTitle, Handset.View<EditText>("TitleInput").Hint);
            Assert.Equal(AppResources.UploadDataButtonText, Handset.View<Button>("UploadDataButton").Text);

            Handset.Back();
            // Back and up both ask to confirm closing: No keeps the screen open, Yes returns to
            // the main page.
            Answer(AppResources.WindowCloseAlertTitle, AppResources.WindowCloseAlertNo);
            Assert.IsType<CameraActivity>(Handset.TopActivity);
            Handset.Up();
            Answer(AppResources.WindowCloseAlertTitle, AppResources.WindowCloseAlertYes);
            Assert.IsType<MainPage>(Handset.Page);

            // Without a camera app the screen has no buttons; back still asks first.
            Handset.HasCamera = false;
            Handset.TapToolbarItem("camera.png");
            Handset.Back();
            Answer(AppResources.WindowCloseAlertTitle, AppResources.WindowCloseAlertYes);
            // With the camera turned off, back still asks first and Yes returns to the main page.
            Assert.IsType<MainPage>(Handset.Page);
        }

        [Fact]
        public void ATakenOrChosenPictureIsShown()
        {
            OpenCamera();
            byte[] photo = File.ReadAllBytes(TestFile("photo.jpg"));
            Handset.Click("TakePictureButton");
            Handset.TakePicture(photo);
            // The taken picture is written, byte for byte, to the file AppImage.path names, and
            // photo.jpg shows 16 pixels wide.
            Assert.Equal(photo, File.ReadAllBytes(AppImage.path));
            Assert.Equal(16, ShownWidth());

            Pick(TestFile("photo.png"));
            // A picked file is used where it lies: path is the original file and name its file
            // name. photo.png shows 3 pixels wide.
            Assert.Equal(TestFile("photo.png"), AppImage.path);
            Assert.Equal("photo.png", AppImage.name);
            Assert.Equal(3, ShownWidth());

            Handset.Click("ChoosePictureButton");
            // A pick answered with a bare content URI, rather than a file, gets the wrong-image
            // alert and the screen stays open.
            Handset.Answer(Result.Ok, new Intent().SetData(Android.Net.Uri.Parse("content://media/external/images/media/99")));
            Answer(AppResources.CameraActivityWrongImageTitle, AppResources.CameraActivityWrongImageOK);
            Assert.IsType<CameraActivity>(Handset.TopActivity);
        }

        [Fact]
        public void AnUploadSendsThePhotoToThePortal()
        {
            OpenCamera();
            Upload("Agia Sofia", "The dome at dawn");
            // With no picture, the upload shows the empty-image alert and keeps the screen.
            Assert.Equal(AppResources.EmptyImageMessage, Handset.Dialog?.Message);
            Answer(AppResources.EmptyImageTitle, AppResources.EmptyImageOK);
            Assert.IsType<CameraActivity>(Handset.TopActivity);

            byte[] photo = File.ReadAllBytes(TestFile("photo.jpg"));
            Handset.Click("TakePictureButton");
            Handset.TakePicture(photo);
            Upload("Agia Sofia", "The dome at dawn");
            Assert.Equal(AppResources.UploadFinishedSuccessfully, Handset.Dialog?.Message);
            // The result alert's button uses the EmptyImageOK text; answering it closes the screen
            // to the main page.
            Answer(AppResources.UploadResultTitle, AppResources.EmptyImageOK);
            Assert.IsType<MainPage>(Handset.Page);
            // The portal stores the photo under the screen's AppImage.name.
            Assert.Equal(photo, TestApp.PortalDocument(AppImage.name));

            // Reopened, the screen has no picture until one is chosen.
            Handset.TapToolbarItem("camera.png");
            Upload("Agia Sofia", "Again");
            Answer(AppResources.EmptyImageTitle, AppResources.EmptyImageOK);

            // The portal's folder already holds a file of that name: it refuses the upload.
            string taken = Path.Combine(TestApp.Home, "portrait-30201.png");
            // The picked copy has the same name as a file the portal already holds.
            File.Copy(TestFile("photo.png"), taken);
            Pick(taken);
            Upload("Eleni", "");
            Assert.Equal(AppResources.UploadFinishedWithError, Handset.Dialog?.Message);
            Answer(AppResources.UploadResultTitle, AppResources.EmptyImageOK);
            Assert.IsType<MainPage>(Handset.Page);
            // The portal's file is left unchanged and differs from the picked bytes.
            Assert.NotEqual(File.ReadAllBytes(taken), TestApp.PortalDocument("portrait-30201.png"));

            // Out of the portal's reach, the upload fails too.
            TestApp.StopPortal();
            Handset.TapToolbarItem("camera.png");
            Pick(TestFile("photo.png"));
            Upload("Panagia", "");
            // With the portal stopped, the upload reports an error.
            Assert.Equal(AppResources.UploadFinishedWithError, Handset.Dialog?.Message);
        }

        [Fact]
        public void OfflineThePhotoIsKeptForLaterIfTheUserSaysSo()
        {
            OpenCamera();
            Pick(TestFile("photo.png"));
            CrossConnectivity.Current.IsConnected = false;
            Upload("Panagia", "The icon");
            // Offline, the upload asks whether to keep the photo; Yes returns to the main page.
            Answer(AppResources.CameraActivityNoNetworkTitle, AppResources.CameraActivityNoNetworkYes);
            Assert.IsType<MainPage>(Handset.Page);
            // Single fails unless exactly one image row was stored.
            var kept = Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetImages().ToList()).Single();
            Assert.Equal(TestFile("photo.png"), kept.ImagePath);
            Assert.Equal("photo.png", kept.ImageName);
            Assert.Equal("Panagia", kept.Title);
            Assert.Equal("The icon", kept.Description);
            // The row carries the signed-in user's id and is marked not uploaded.
            Assert.Equal("30201", kept.UserID);
            Assert.False(kept.Uploaded);

            Handset.TapToolbarItem("camera.png");
            Pick(TestFile("photo.png"));
            Upload("Panagia", "Again");
            // No also closes the screen but stores nothing, so the table still holds only the
            // first row.
            Answer(AppResources.CameraActivityNoNetworkTitle, AppResources.CameraActivityNoNetworkNo);
            Assert.IsType<MainPage>(Handset.Page);
            Assert.Single(Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetImages().ToList()));
        }
    }
}
